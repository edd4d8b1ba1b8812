using FieldDataServer.ManagementContract;
using System;
using System.Collections.Generic;
namespace FieldDataServer
{
/// <summary>
/// Кэш данных
/// </summary>
public class CacheSet
{
    public CacheSet()
    {
        // TagValues starts empty, so readers need no null check unless a caller assigns null
        // through the setter.
        TagValues = new Dictionary<Guid, TagValueBase>();
    }
    /// <summary>
    /// Идентификатор подписки
    /// </summary>
    public Guid SubscriptionId { get; set; }
    /// <summary>
    /// Значения тегов(ключ Id, значение TagValueBase)
    /// </summary>
    public Dictionary<Guid, TagValueBase> TagValues { get; set; }
    /// <summary>
    /// Время обновления кэша
    /// </summary>
    public DateTime UpdateTime { get; set; }
    /// <summary>
    /// Время последнего обращения к кэшу
    /// </summary>
    public DateTime LastRequestTime { get; set; }
}
}
