using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Utils
{
    /// <summary>
    /// Конфигурация приложения в XML-файле (DataContract) в его папке в LocalApplicationData.
    /// </summary>
    public class ConfigProvider<T>
    {
        public ConfigProvider(string fileName, string appFolderName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appFolderName);
            FilePath = Path.Combine(folder, fileName);
        }

        public string FilePath { get; private set; }

        public T GetConfig()
        {
            using (var stream = File.OpenRead(FilePath))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }

        public void SaveConfig(T config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                new DataContractSerializer(typeof(T)).WriteObject(stream, config);
        }
    }

    /// <summary>
    /// Словарь, который может храниться в файле конфигурации.
    /// </summary>
    [CollectionDataContract]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary() { }

        public SerializableDictionary(IDictionary<TKey, TValue> source) : base(source) { }
    }

    public static class ChannelCleaner
    {
        /// <summary>
        /// Закрывает канал клиента WCF, при ошибке - прерывает.
        /// </summary>
        public static void CloseChannel(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            if (communicationObject == null) return;
            try
            {
                communicationObject.Close();
            }
            catch (Exception)
            {
                communicationObject.Abort();
            }
        }
    }
}
