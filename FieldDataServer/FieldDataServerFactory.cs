/*
 * Builds a ready FieldDataServer from the saved configuration. If loading throws or Validate
 * fails, an empty default config is used instead. The three workers are built from that config,
 * and an uploader is given WCF channels from the "Cetus" and "Authentication" endpoint
 * configurations. The server is created with autorun enabled, the uploader is linked back to it,
 * and a handler is subscribed that saves the server's live config through the same provider.
 * Create and CreateWithLogger differ only in how the Modbus worker is constructed.
 */
using UpLoadingModule;
using System;
using System.ServiceModel;
using System.Linq;
using Cetus.UserSide.Contract;
using Orion.UserSideContract;
using ModbusWorking;
using OpcWorking;
using PlantWorking;
using Utils;

namespace FieldDataServer
{
    public class FieldDataServerFactory
    {
        public static FieldDataServer Create()
        {
            var config = GetConfig();
            var plantWorker = new PlantWorker(config.PlantDescriptions.Select(Plant.FromDescription).ToArray());
            var modbusWorker = new ModbusWorker(config.MNodes);
            IOpcConnectionFactory opcConnectionFactory = OpcConnectionFactory.GetDefaultOpcConnectionFactory();
            var opcWorker = new OpcWorker(config.SubscriptionProjects, opcConnectionFactory);
            var uploader = CreateUpLoader();
            var fieldDataServer = new FieldDataServer(plantWorker, modbusWorker, opcWorker, uploader, true);
            // This must follow construction because the server itself is the IPlantManagement the
            // uploader uses.
            uploader.PlantManagement = fieldDataServer;
            AssignSaveProcessor(fieldDataServer);
            return fieldDataServer;
        }

        private static UpLoader CreateUpLoader()
        {
            // The strings are endpoint configuration names that ChannelFactory looks up in the
            // application's configuration.
            var cetusChannelFactory = new ChannelFactory<ICetus>("Cetus");
            var authenticationChannelFactory = new ChannelFactory<IUserSideAuthentication>("Authentication");
            return new UpLoader
            {
                Cetus = cetusChannelFactory.CreateChannel(),
                Authentication = authenticationChannelFactory.CreateChannel()
            };
        }

        public static ConfigProvider<Config> GetConfigProvider()
        {
            // Loading and saving each build a provider with these same arguments, so both work on
            // the same stored configuration.
            return new ConfigProvider<Config>("default.fdsconfig.xml", typeof(FieldDataServer).Name);
        }
        private static Config GetConfig()
        {
            var configProvider = GetConfigProvider();
            Config config;
            try
            {
                config = configProvider.GetConfig();
                // A plain exception sends validation failures into the same fallback as load
                // errors. Any failure, including Validate throwing on null arrays, silently yields
                // an empty configuration.
                if (!config.Validate()) throw new Exception();
            }
            catch (Exception)
            {
                config = Config.GetDefaultConfig();
            }
            return config;
        }
        public static FieldDataServer CreateWithLogger()
        {
            var config = GetConfig();
            var plantWorker = new PlantWorker(config.PlantDescriptions.Select(Plant.FromDescription).ToArray());
            // This is the only difference from Create: the Modbus worker gets an explicit guid
            // provider and a logging agent provider.
            var modbusWorker = new ModbusWorker(config.MNodes, new DefaultGuidProvider(), new AgentWithLoggerProvider());

            IOpcConnectionFactory opcConnectionFactory = OpcConnectionFactory.GetDefaultOpcConnectionFactory();
            var opcWorker = new OpcWorker(config.SubscriptionProjects, opcConnectionFactory);
            var uploader = CreateUpLoader();
            var fieldDataServer = new FieldDataServer(plantWorker, modbusWorker, opcWorker, uploader, true);
            uploader.PlantManagement = fieldDataServer;
            AssignSaveProcessor(fieldDataServer);

            return fieldDataServer;
        }

        private static void AssignSaveProcessor(FieldDataServer fieldDataServer)
        {
            // The config is fetched when Save is raised, not captured here, so it reflects every
            // change made since startup, including a Clear.
            fieldDataServer.SaveRequested += (sender, eventArgs) =>
            {
                var configProvider = GetConfigProvider();
                var config = fieldDataServer.GetConfig();
                configProvider.SaveConfig(config);
            };
        }
    }
}
