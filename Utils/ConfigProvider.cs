/*
 * Loads and saves one configuration object of type T as DataContract XML at a path under local
 * application data, fixed in the constructor.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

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
            // File.OpenRead throws if the file does not exist yet, so a first run must be handled
            // before any SaveConfig.
            using (var stream = File.OpenRead(FilePath))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }

        public void SaveConfig(T config)
        {
            // Creates the application folder if it is missing so that the first save succeeds.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                new DataContractSerializer(typeof(T)).WriteObject(stream, config);
        }
    }
}
