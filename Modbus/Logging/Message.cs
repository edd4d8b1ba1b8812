using System;

namespace Modbus.Logging
{
    /// <summary>
    /// Сообщеие журнала
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Время фиксации сообщения
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Номер сообщения
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Текст сообщения
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Данные, связанные с сообщением
        /// </summary>
        public object Data { get; set; }
    }
}
