/*
 * Acts as the single service object behind the management and field-data contracts, and forwards
 * nearly every call to a plant worker, a Modbus worker, an OPC worker or an uploader. Initialize
 * fills Workers, mapping SubscriptionProject to the OPC worker and DeviceDescription to the Modbus
 * worker, and then hands the server to the plant worker as its workers provider. Read is the one
 * call that turns plant exceptions into WCF faults. Save only raises SaveRequested, leaving
 * persistence to a subscriber. Clear disposes the OPC and Modbus workers and rebuilds all three
 * workers from an empty configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ModbusWorking;
using OpcWorking;
using PlantWorking;
using UpLoadingModule;
using Utils;

namespace FieldDataServer
{
    /// <summary>
    /// With InstanceContextMode.Single, one instance serves every client call, so the worker fields
    /// and the Workers map are shared across all requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class FieldDataServer :
        IFieldDataServerManagement, IFieldDataServer, IDisposable, 
        IWorkersProvider, IModbusManagement, IPlantManagement, IOpcManagement
    {
        IModbusWorker _modbusWorker;
        IOpcWorker _opcWorker;
        IPlantWorker _plantWorker;
        private IUploader _uploader;
        /// <summary>
        /// Keyed by the runtime type of a tag source. Initialize overwrites the two entries, which
        /// is how Clear swaps in new workers.
        /// </summary>
        private readonly Dictionary<Type, IWorker> _workers = new Dictionary<Type, IWorker>();
        public Dictionary<Type, IWorker> Workers { get { return _workers; } }
        /// <summary>
        /// This is the same object as _plantWorker, exposed as IPlantManagement; the plant
        /// management methods below go through it.
        /// </summary>
        public IPlantManagement PlantManagement { get { return _plantWorker; } }

        public FieldDataServer(IPlantWorker plantWorker, IModbusWorker modbusWorker, IOpcWorker opcWorker,
            IUploader uploader, bool autorun = false)
        {
            // _uploader is set only after Initialize returns, so it is still null while the plant
            // worker initializes, even with autorun.
            Initialize(plantWorker, modbusWorker, opcWorker, autorun);
            _uploader = uploader;
        }

        public void Initialize(IPlantWorker plantWorker, IModbusWorker modbusWorker, IOpcWorker opcWorker, bool autorun = false)
        {
            _modbusWorker = modbusWorker;
            _opcWorker = opcWorker;
            // The map must be filled before _plantWorker.Initialize receives this server as its
            // provider, so the plant worker can find a worker for each tag source type.
            Workers[typeof(SubscriptionProject)] = opcWorker;
            Workers[typeof(DeviceDescription)] = modbusWorker;
            _plantWorker = plantWorker;
            _plantWorker.Initialize(this, autorun);
        }

        public void Dispose()
        {
            // Only the OPC and Modbus workers are disposed here; the plant worker and the uploader
            // are left as they are.
            _opcWorker.Dispose();
            _modbusWorker.Dispose();
        }

        public Config GetConfig()
        {
            // Builds a fresh Config from the workers' live state each time. The factory's save
            // handler persists exactly this snapshot.
            return new Config
            {
                SubscriptionProjects = _opcWorker.GetOpcSubscriptions(null),
                PlantDescriptions = _plantWorker.GetPlantDescriptions(),
                MNodes = _modbusWorker.GetModbus().Nodes
            };
        }
        /// <summary>
        /// Only PlantNotFoundException and PlantNotStartedException become
        /// FaultException&lt;OperationFault&gt;, both with OperationName "ReadForPlant". Any other
        /// exception propagates unchanged.
        /// </summary>
        public SvTagValueBase[] Read(Guid plantId)
        {
            try
            {
                return _plantWorker.Read(plantId);
            }
            catch (PlantNotFoundException ex)
            {
                throw new FaultException<OperationFault>(new OperationFault
                {
                    OperationName = "ReadForPlant",
                    Message = "Не найдена вентустановка с Id=" + ex.PlantId
                });
            }
            catch (PlantNotStartedException ex)
            {
                var fault = new OperationFault();
                fault.OperationName = "ReadForPlant";
                fault.Message = "Установка " + ex.PlantName + "(Id=" + ex.PlantId + ") не запущена";
                throw new FaultException<OperationFault>(fault);
            }
        }
        public void Write(SvTagValueBase tagValue)
        {
            _plantWorker.Write(tagValue);
        }

        public void Write(Guid plantId, SvTagValueBase tagValue)
        {
            _plantWorker.Write(plantId, tagValue);
        }
        public void Pulse(Guid plantId, SvTagValue<bool> tagValue)
        {
            _plantWorker.Pulse(plantId, tagValue);
        }

        /// <summary>
        /// Unlike Read, the string and command methods have no try block, so plant exceptions reach
        /// the caller as raised.
        /// </summary>
        public SvTagStringValue[] ReadStr(Guid plantId)
        {

            return _plantWorker.ReadStr(plantId);
        }
        public void WriteStr(Guid plantId, SvTagStringValue tagValue)
        {
            _plantWorker.WriteStr(plantId, tagValue);
        }

        public void PulseStr(Guid plantId, SvTagStringValue tagValue)
        {
            _plantWorker.PulseStr(plantId, tagValue);
        }

        public void ExecuteComplexCommand(Guid plantId, ComplexCommand complexCommand)
        {
            _plantWorker.ExecuteComplexCommand(plantId, complexCommand);
        }
        public void CreatePlant(AddPlantDescriptionForm plantTemplateDescription)
        {
            PlantManagement.CreatePlant(plantTemplateDescription);
        }

        public PlantDescription[] GetPlantDescriptions()
        {
            return PlantManagement.GetPlantDescriptions();
        }

        public PlantDescription GetPlantDescription(string plantName)
        {
            return PlantManagement.GetPlantDescription(plantName);
        }

        public SvTagDescription[] GetTagDescriptions(PlantDescription plantDescriptor)
        {
            return PlantManagement.GetTagDescriptions(plantDescriptor);
        }

        public PlantDescription Bind(PlantDescription plantDescription, TagSource tagSource)
        {
            return PlantManagement.Bind(plantDescription, tagSource);
        }

        public PlantDescription Bind(PlantDescription plantDescription, ParameterBinding[] binds)
        {
            return PlantManagement.Bind(plantDescription, binds);
        }

        public PlantDescription Start(PlantDescription plantDescription)
        {
            return PlantManagement.Start(plantDescription);
        }

        public void StopStartedPlants()
        {
            PlantManagement.StopStartedPlants();
        }

        public PlantDescription Stop(PlantDescription plantDescription)
        {
            return PlantManagement.Stop(plantDescription);
        }

        /// <summary>
        /// Goes to _plantWorker directly, not through PlantManagement, but both refer to the same
        /// worker.
        /// </summary>
        public TagSourceExpandedInfo[] GetTagSources()
        {
            return _plantWorker.GetTagSources();
        }

        public string[] GetOpcServers()
        {
            return _opcWorker.GetOpcServers();
        }

        public OpcTagId[] BrowseHierarchy(string serverName)
        {
            return _opcWorker.BrowseHierarchy(serverName);
        }

        public SubscriptionProject[] GetOpcSubscriptions(string serverName)
        {
            return _opcWorker.GetOpcSubscriptions(serverName);
        }

        public SubscriptionProject CreateOpcSubscription(string serverName, string subscriptionName)
        {
            return _opcWorker.CreateOpcSubscription(serverName, subscriptionName);
        }

        public SubscriptionProject UpdateSubscription(SubscriptionProject subscription)
        {
            return _opcWorker.UpdateSubscription(subscription);
        }

        public OpcTagValueBase[] Read(SubscriptionProject subscriptionProject)
        {
            return _opcWorker.Read(subscriptionProject);
        }


        /// <summary>
        /// The uploader's own PlantManagement is assigned by the factory after this server is
        /// constructed.
        /// </summary>
        public void UploadConfig(UploadData result)
        {
            _uploader.UploadAllData(result);
        }

        /// <summary>
        /// The server does not persist anything itself. Saving happens only if a handler is
        /// attached, as the factory does.
        /// </summary>
        public event SaveRequestedHandler SaveRequested;
        public delegate void SaveRequestedHandler(object sender, EventArgs e);

        protected virtual void OnSaveRequested()
        {
            // The null check avoids a NullReferenceException when no handler is subscribed; in
            // that case Save does nothing.
            if (SaveRequested != null)
            {
                SaveRequested(this, new EventArgs());
            }
        }

        public void Save()
        {
            OnSaveRequested();
        }

        public void Clear()
        {
            // The default config and connection factory are created before disposing, so only the
            // worker swap happens between Dispose and Initialize.
            var config = Config.GetDefaultConfig();
            var opcConnectionFactory = OpcConnectionFactory.GetDefaultOpcConnectionFactory();
            Dispose();
            // The new workers start empty and autorun defaults to false. The uploader and
            // SaveRequested handlers stay attached, so a later Save writes the empty
            // configuration.
            Initialize(
                new PlantWorker(config.PlantDescriptions.Select(Plant.FromDescription).ToArray()),
                new ModbusWorker(config.MNodes),
                new OpcWorker(config.SubscriptionProjects, opcConnectionFactory));
        }

        public string[] GetSystemComPorts()
        {
            return _modbusWorker.GetSystemComPorts();
        }
        public ModbusDescription GetModbus()
        {
            return _modbusWorker.GetModbus();
        }
        public void AddPort(ComPortDescription portDescription)
        {
            // Ports are added as ordinary nodes, and the Guid that AddNode returns is discarded.
            _modbusWorker.AddNode(portDescription);
        }

        public Guid AddNode(NodeBase node)
        {
            return _modbusWorker.AddNode(node);
        }

        public Guid IfNodeExistGetId(NodeBase node)
        {
            return _modbusWorker.IfNodeExistGetId(node);
        }

        public void DeleteNode(Guid nodeId)
        {
            _modbusWorker.DeleteNode(nodeId);
        }
        public void AddDevice(Guid nodeId, DeviceDescription device)
        {
            _modbusWorker.AddDevice(nodeId, device);
        }
        public void AddDevice(Guid nodeId, DeviceDescription device, bool defaultConfiguration)
        {
            _modbusWorker.AddDevice(nodeId, device, defaultConfiguration);
        }
        public void AddDevice(Guid nodeId, DeviceDescription device, Guid standartTagList)
        {
            _modbusWorker.AddDevice(nodeId, device, standartTagList);
        }

        public bool IsDeviceAlreadyAdded(Guid nodeId, DeviceDescription device)
        {
            return _modbusWorker.IsDeviceAlreadyAdded(nodeId, device);
        }
        public void AddTag(Guid deviceId, ModbusTagDescription tag)
        {
            _modbusWorker.AddTag(deviceId, tag);
        }
        public void AddStandartTagMap(Guid deviceId, Guid tagListId)
        {
            _modbusWorker.AddStandartTagMap(deviceId, tagListId);
        }
        public TagValueBase[] ReadDevice(Guid deviceId)
        {
            return _modbusWorker.ReadDevice(deviceId);
        }

        public ModbusTagStringValue[] ReadDeviceStr(Guid deviceId)
        {
            return _modbusWorker.ReadDeviceStr(deviceId);
        }

        public bool CheckDeviceExistence(NodeBase nodeDescription, byte address, Guid tagListId)
        {
            return _modbusWorker.CheckDeviceExistence(nodeDescription, address, tagListId);
        }

        public bool CheckDeviceExistence(ComPortDescription comPortDescription, byte address)
        {
            return _modbusWorker.CheckDeviceExistence(comPortDescription, address);
        }

        public DeviceDescription[] GetAllDevices()
        {
            return _modbusWorker.GetAllDevices();
        }

        /// <summary>
        /// Always targets the Modbus worker through its IWorker interface; the tag source is not
        /// used to pick an entry from Workers.
        /// </summary>
        public void Write(TagValueBase tagValue, TagSource tagSource)
        {
            ((IWorker)_modbusWorker).Write(tagValue, tagSource);
        }

        public TagListDescription[] GetStandartTagLists()
        {
            return _modbusWorker.GetStandartTagLists();
        }

        public TagListDescription GetStandartTagListForPlantType(PlantTemplateType plantType)
        {
            return _modbusWorker.GetStandartTagListForPlantType(plantType);
        }
    }
}
