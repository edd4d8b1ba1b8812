using System;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace FieldDataServer
{   
    /// <summary>
    /// Поставщик значаний тэгов
    /// </summary>
    public interface ITagProvider : IDisposable
    {
        /// <summary>
        /// Вернуть полную информацию о тегах
        /// </summary>
        /// <returns></returns>
        SvTagValueBase [] GetTags();

        /// <summary>
        /// Имя поставщика значений тегов(тип)
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Вернуть информацию об объекте
        /// </summary>
        /// <returns></returns>
        PlantDescription GetDescription();
    }
}
