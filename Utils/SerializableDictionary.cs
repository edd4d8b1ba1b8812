using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utils
{
    /// <summary>
    /// Словарь, который может храниться в файле конфигурации.
    /// </summary>
    [CollectionDataContract]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary() { }

        public SerializableDictionary(IDictionary<TKey, TValue> source) : base(source) { }
    }
}
