using System;
using System.Collections.Generic;
using FieldDataServer.ManagementContract;
using FieldDataServer.Common;


namespace FieldDataServer
{
    /// <summary>
    /// Рабочий (управление и получением значений тегов)
    /// </summary>
    public interface IWorker
    {
        /// <summary>
        /// Вернуть список зарегистрированных источников тегов и расширенную информацию о них
        /// </summary>
        TagSourceExpandedInfo[] GetTagSources();

        /// <summary>
        /// Взять источник тегов по идентификатору
        /// </summary>
        TagSource GetTagSource(Guid id);

        /// <summary>
        /// Войти в активное состояние и начать синхронизироать значения тегов с источником
        /// </summary>
        /// <returns>
        /// True - старт прошел успешно без ошибок
        /// </returns>
        bool Start(TagSource tagPackage);

        /// <summary>
        /// Войти в пассивное состояние
        /// </summary>
        void Stop(TagSource tagPackage);

        /// <summary>
        /// Получить значения
        /// </summary>
        /// <param name="tagPackage">Группа тегов</param>
        /// <returns>Вернуть значения тегов</returns>
        TagValueBase[] Read(TagSource tagPackage);

        /// <summary>
        /// Записать значения
        /// </summary>
        /// <param name="tagValue">Значения тегов</param>
        void Write(TagValueBase tagValue, TagSource tagSource);


        /// <summary>
        /// Инвалидировать кэш, принудительно перечитать теги от поставщиков 
        /// и сохранить их в кэш
        /// </summary>
        /// <param name="tagPackage"></param>
        /// <returns>false - невозможно прочитать теги, так как подписка с таким Id не активна,
        /// true - во всех остальных случаях</returns>
        bool TryReadFromCache(TagSource tagPackage, out Dictionary<Guid, TagValueBase> readedValues);
    }
}
