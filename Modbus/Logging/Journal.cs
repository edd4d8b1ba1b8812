using System;
using System.Collections.Generic;
using System.Linq;

namespace Modbus.Logging
{
    /// <summary>
    /// Журнал ошибок
    /// </summary>
    public class Journal
    {
        #region Поля

        //Идентификатор последней фиксации
        private long _lastId = 1;

        /// <summary>
        /// Журнал записей
        /// </summary>
        private readonly Dictionary<long, Message> _store = new Dictionary<long, Message>();


        #endregion


        #region Реализация шаблона Singleton

        /// <summary>
        /// Сам объект. Паттерн Singleton        
        /// </summary>
        protected static Journal _instance;

        /// <summary>
        /// Экземпляр журнала        
        /// </summary>
        public static Journal Instance { get { return _instance ?? (_instance = new Journal()); } }

        #endregion


        /// <summary>
        /// Возвращает идентификатор фиксации для текущего журнала
        /// </summary>
        /// <returns>Идент.фиксации</returns>
        public virtual long GetId()
        {
            // Returns the current value and then advances it, so the first id is 1 and each later
            // call gives the next number.
            return _lastId++;
        }

        #region Реализация методов фиксации



        /// <summary>
        /// Фиксирует в журнале сообщение с заданным текстом и данными
        /// </summary>
        /// <param name="text">текст сообщения</param>
        /// <param name="data">данные отладке</param>
        /// <returns>идентификатор фиксации</returns>
        public static long Trace(string text, object data)
        {
            // Instance creates the shared journal on first use, so the first Trace call starts the
            // numbering.
            var message = new Message
                              {
                                  Id = Instance.GetId(),
                                  Text = text,
                                  Time = DateTime.Now,
                                  Data = data
                              };
            // The indexer replaces any entry already stored under this id instead of throwing, as
            // Add would.
            Instance._store[message.Id] = message;
            return message.Id;
        }

        /// <summary>
        /// Фиксирует в журнале сообщение с заданным текстом и данными
        /// </summary>
        /// <param name="text">текст сообщения</param>        
        /// <returns>идентификатор фиксации</returns>
        public static long Trace(string text)
        {
            // Stores the message with Data set to null.
            return Trace(text, null);
        }
        #endregion

        /// <summary>
        /// Возвращает сообщения журнала
        /// </summary>
        /// <param name="count">Количество сообщений или =0 для всех</param>
        /// <returns>Сообщения</returns>
        public Message[] GetMessages(int count = 0)
        {
            // A count of 0 or below returns every message. Take follows the dictionary's
            // enumeration order, which Dictionary does not promise to match insertion order.
            return count > 0 ? _store.Values.Take(count).ToArray() :
                               _store.Values.ToArray();
        }


    }
}
