/*
 * Keeps an in-memory Modbus configuration of nodes, their devices and each device's tag
 * descriptions, and runs polling and reads against that hardware. Management calls add nodes,
 * devices and tags, check for conflicts and assign fresh Guids; _devices is a flat index that must
 * stay in step with each node's DeviceDescriptions array. Start looks up a device's node, gets or
 * creates one dispatcher per node, primes the cache with a first read and registers the device so
 * later ValuesUpdated events refresh its cache entry. Stop and failed starts unregister devices,
 * and a dispatcher left with no devices is removed and disposed. One-off probes and reads use the
 * same lookup path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using FieldDataServer;
using FieldDataServer.Common;
using FieldDataServer.ManagementContract;
using ModbusWorking;
using Utils;
using System.IO.Ports;


namespace ModbusWorking
{
    /// <summary>
    /// Implements both the runtime worker interface and the management interface over one shared
    /// set of dictionaries, so configuration edits are seen at once by reads and writes.
    /// </summary>
    public class ModbusWorker : IModbusWorker, IModbusManagement
    {
        //mutable
        readonly Dictionary<Guid, NodeBase> _nodes;
        //mutable
        readonly Dictionary<Guid, DeviceDescription> _devices;

        /// <summary>
        /// Source of every Id handed out to nodes, devices and tags, including nodes passed in
        /// without an Id.
        /// </summary>
        readonly IGuidProvider _guidProvider;
        readonly IAgentFactory _agentFactory;
        /// <summary>
        /// Builds the dispatcher for a node the first time a device on that node is started, read
        /// or written.
        /// </summary>
        readonly IPortDispatcherFactory _portDispatcherFactory;

        //mutable
        readonly Dictionary<Guid, CacheSet> _cache;

        /// <summary>
        /// Holds at most one dispatcher per node, keyed by node Id, for as long as that dispatcher
        /// has registered devices or until Dispose.
        /// </summary>
        readonly Dictionary<Guid, INodeDispatcher> _portDispatchers;

        //mutable
        IModbusHlp _modbusHlp;

        /// <summary>
        /// Filled lazily by StandartTagMapDictionary; stays null until the first lookup.
        /// </summary>
        Dictionary<TagListDescription, Func<ModbusTagDescription[]>> _standartTagMapDictionary;

        /// <summary>
        /// The cache dictionary is stored by reference, so the caller sees entries added by Start,
        /// refreshed by dispatcher events and removed by Stop.
        /// </summary>
        public ModbusWorker(NodeBase[] mNodes, IGuidProvider guidProvider, IAgentFactory agentFactory,
            Dictionary<Guid, CacheSet> cache, IPortDispatcherFactory portDispatcherFactory)
        {
            _guidProvider = guidProvider;

            // Nodes without an Id get a new one before keying; ToDictionary throws if two nodes
            // end up with the same Id.
            _nodes = mNodes.ToDictionary(port =>
            {
                if (port.Id == default(Guid))
                    port.Id = _guidProvider.Next();
                return port.Id;
            });

            // Devices keep the Ids they arrive with, so two devices sharing an Id anywhere in the
            // input make ToDictionary throw.
            _devices = mNodes.SelectMany(port => port.DeviceDescriptions)
                .ToDictionary(device => device.Id);

            _modbusHlp = new ModbusHlp(guidProvider);
            _agentFactory = agentFactory;

            _cache = cache;
            _portDispatcherFactory = portDispatcherFactory;

            _portDispatchers = new Dictionary<Guid, INodeDispatcher>();
        }


        /// <summary>
        /// Uses an empty cache and a default dispatcher factory; the factory gets its own
        /// ModbusHlp, separate from the one stored in _modbusHlp.
        /// </summary>
        public ModbusWorker(NodeBase[] mNodes, IGuidProvider guidProvider, IAgentFactory agentFactory)
            : this(mNodes, guidProvider, agentFactory,
            new Dictionary<Guid, CacheSet>(),
            new DefaultPortDispatcherFactory(agentFactory, new ModbusHlp(guidProvider)))
        { }

        public ModbusWorker(NodeBase[] mNodes, IGuidProvider guidProvider)
            : this(mNodes, guidProvider, new DefaultAgentProvider())
        { }

        public ModbusWorker(NodeBase[] mNodes)
            : this(mNodes, new DefaultGuidProvider(), new DefaultAgentProvider())
        { }

        #region IModbusManagement

        public string[] GetSystemComPorts()
        {
            // Returns the serial port names the operating system reports, whether or not a node is
            // configured for them.
            return System.IO.Ports.SerialPort.GetPortNames();
        }

        public ModbusDescription GetModbus()
        {
            return new ModbusDescription()
            {
                Nodes = _nodes.Values.ToArray()
            };
        }

        /// <summary>
        /// The node must arrive without an Id, and it is rejected if it conflicts with an existing
        /// node of the same type; only then is it given a new Id and stored.
        /// </summary>
        public Guid AddNode(NodeBase node)
        {
            if (node.Id != default(Guid))
                throw (ExcptnHlp.IdNotNullException(node.Id));
            CheckConflicts(node);
            node.Id = _guidProvider.Next();
            _nodes[node.Id] = node;
            return node.Id;
        }

        /// <summary>
        /// Only nodes of the exact same runtime type are compared, and node.HasConflict decides the
        /// clash; Guid.Empty means no conflict was found.
        /// </summary>
        public Guid IfNodeExistGetId(NodeBase node)
        {
            var nodeType = node.GetType();
            var sameType = _nodes.Values.Where(nd => nd.GetType() == nodeType).ToArray();

            var confNode = sameType.FirstOrDefault(nd => node.HasConflict(nd));

            return confNode?.Id ?? default(Guid);
        }
        bool IsNodeExisted(NodeBase node)
        {                       
           var nodeId = IfNodeExistGetId(node);
            return nodeId != default(Guid);
        }

        void CheckConflicts(NodeBase node)
        {
            if (IsNodeExisted(node))
                throw (ExcptnHlp.OperationFaultException("AddNode", "Имеется конфликтующих узел"));
        }

        /// <summary>
        /// The device's address must be unused within the node. Its Id is always overwritten. The
        /// node's device array is replaced with a new, longer array instead of being changed in
        /// place.
        /// </summary>
        public void AddDevice(Guid nodeId, DeviceDescription device)
        {
            NodeBase node = GetNodeById(nodeId);
            
            CheckDeviceConflict(node, device);
            device.Id = _guidProvider.Next();
            _devices[device.Id] = device;
            node.DeviceDescriptions = node.DeviceDescriptions.Concat(new[] { device }).ToArray();
        }

        /// <summary>
        /// After adding, the device is found again by name, and the first standard tag list (index
        /// 0 of GetStandartTagLists) is applied to it.
        /// </summary>
        public void AddDevice(Guid nodeId, DeviceDescription device, bool defaultConfiguration)
        {
            AddDevice(nodeId, device);
            if (defaultConfiguration)
            {
                var newDevice = _nodes[nodeId].DeviceDescriptions.First(p => p.Name == device.Name);
                AddStandartTagMap(newDevice.Id, GetStandartTagLists().First().Id);                               
            }
            
        }

        /// <summary>
        /// GetStandartTagList throws if the Guid is not one of the standard lists, and by then the
        /// device has already been added.
        /// </summary>
        public void AddDevice(Guid nodeId, DeviceDescription device, Guid standartTagList)
        {
            AddDevice(nodeId, device);
            var newDevice = _nodes[nodeId].DeviceDescriptions.First(p => p.Name == device.Name);
            AddStandartTagMap(newDevice.Id, GetStandartTagList(standartTagList).Id);
        }

        public bool IsDeviceAlreadyAdded(Guid nodeId, DeviceDescription device)
        {
            NodeBase node = GetNodeById(nodeId);

            return IsDeviceAlreadyAdded(node, device);
        }

        /// <summary>
        /// Its error text is tagged with the AddDevice operation even when it is reached through
        /// IsDeviceAlreadyAdded.
        /// </summary>
        NodeBase GetNodeById(Guid nodeId)
        {
            if (!_nodes.ContainsKey(nodeId))
                throw (ExcptnHlp.OperationFaultException("AddDevice", string.Format("COM-порт с Id {0} не найден", nodeId)));
            return _nodes[nodeId];
        }

        void CheckDeviceConflict(NodeBase node, DeviceDescription device)
        {
            if (IsDeviceAlreadyAdded(node, device))
            {
                throw (ExcptnHlp.OperationFaultException("AddDevice",
                    string.Format("В узле {0} уже имеется устройство с адресом {1}", node.Name, device.Address)));
            }
        }

        /// <summary>
        /// Devices count as duplicates when their addresses match; names are not compared.
        /// </summary>
        bool IsDeviceAlreadyAdded(NodeBase node, DeviceDescription device)
        {
            return node.DeviceDescriptions.Any(dev => dev.Address == device.Address);
        }

        public ComPortDescription[] GetComPortDescriptions()
        {
            return _nodes.Values.OfType<ComPortDescription>().ToArray();
        }

        /// <summary>
        /// Tag names must be unique within the device; the tag gets a new Id and is appended as a
        /// new array.
        /// </summary>
        public void AddTag(Guid deviceId, ModbusTagDescription tag)
        {
            if (!_devices.ContainsKey(deviceId))
                throw (ExcptnHlp.OperationFaultException("AddTag", string.Format("Устройство с Id {0} не найдено", deviceId)));

            DeviceDescription device = _devices[deviceId];
            CheckTagConflicts(device, tag);

            tag.Id = _guidProvider.Next();
            device.TagDescriptions = device.TagDescriptions.Concat(new[] { tag }).ToArray();
        }

        /// <summary>
        /// Replaces the device's whole tag array with a freshly generated standard set, dropping
        /// any tags added before.
        /// </summary>
        public void AddStandartTagMap(Guid deviceId, Guid tagListId)
        {
            if (!_devices.ContainsKey(deviceId))
                throw (ExcptnHlp.OperationFaultException("AddStandartTagMap", string.Format("Устройство с Id {0} не найдено", deviceId)));
                   
            DeviceDescription device = _devices[deviceId];
            var tagList = GetStandartTagList(tagListId);
            device.TagDescriptions = GetStandartTagMap(tagList);
        }

        /// <summary>
        /// Keys are the list instances from the first call to GetStandartTagLists, matched by
        /// position: index 0, 1 and 2 map to the three ModbusTagsMaster generators in that order.
        /// </summary>
        public Dictionary<TagListDescription, Func<ModbusTagDescription[]>> StandartTagMapDictionary
        {
            get
            {
                if (_standartTagMapDictionary == null)
                {
                    _standartTagMapDictionary = new Dictionary<TagListDescription, Func<ModbusTagDescription[]>>();

                    var standartTagLists = GetStandartTagLists();

                    
                    var modbusTagsMaster = new ModbusTagsMaster(_guidProvider);

                    _standartTagMapDictionary[standartTagLists[0]] = modbusTagsMaster.DefaultSegneticsTags;
                    _standartTagMapDictionary[standartTagLists[1]] = modbusTagsMaster.DefaultOwenTrm133M2Tags;
                    _standartTagMapDictionary[standartTagLists[2]] = modbusTagsMaster.DefaultOwenTrm133M4Tags;
                }

                return _standartTagMapDictionary;
            }
        }

        /// <summary>
        /// Returns an empty array for a list with no generator; otherwise the generator is invoked
        /// on each call, so each caller gets a new array.
        /// </summary>
        public ModbusTagDescription[] GetStandartTagMap(TagListDescription tagList)
        {
            if (!StandartTagMapDictionary.ContainsKey(tagList))
                return new ModbusTagDescription[] { };

            return StandartTagMapDictionary[tagList].Invoke();

        }

        void CheckTagConflicts(DeviceDescription device, ModbusTagDescription tag)
        {
            if (device.TagDescriptions.Any(tg => tg.Name == tag.Name))
            {
                throw (ExcptnHlp.OperationFaultException("AddTag",
                    string.Format("В узле {0} уже имеется тэг с именем {1}", device.Name, tag.Name)));
            }
        }

        #endregion IModbusManagement

        #region IModbusWorker

        /// <summary>
        /// Any failure is swallowed and reported as false. If a dispatcher was reached, it is
        /// disposed when no devices remain on it, so a dispatcher created only for this failed
        /// start does not linger.
        /// </summary>
        public bool Start(TagSource tagPackage)
        {
            INodeDispatcher dispatcher = null;
            try
            {
                var device = _devices[tagPackage.Id];
                var node = GetNodeByDevice(device);
                dispatcher = GetPortDispatcher(node);

                // The cache entry exists before the device is registered with the dispatcher, so
                // the first ValuesUpdated event for it finds an entry to merge into.
                _cache[device.Id] = new CacheSet() { TagValues = dispatcher.ReadDevice(device) };
                dispatcher.Devices[device.Id] = device;

                return true;
            }
            catch (Exception)
            {
                if (dispatcher != null)
                    CheckDispatcherActuality(dispatcher);
                return false;
            }
        }

        /// <summary>
        /// The new dispatcher is stored under its own Id but fetched under the node's Id, so the
        /// factory must give the dispatcher the node's Id or the final lookup throws.
        /// </summary>
        INodeDispatcher GetPortDispatcher(NodeBase mNode)
        {
            if (!_portDispatchers.ContainsKey(mNode.Id))
            {
                var dispatcher = _portDispatcherFactory.GetDispatcher(mNode);

                // The handler is attached before Start so that no update raised at start-up is
                // missed.
                dispatcher.ValuesUpdated += DispatcherOnValuesUpdated;
                dispatcher.Start();
                _portDispatchers[dispatcher.Id] = dispatcher;
            }
            return _portDispatchers[mNode.Id];
        }

        /// <summary>
        /// Updates for devices with no cache entry, such as ones already stopped, are skipped.
        /// Otherwise values are merged tag by tag, so tags missing from this batch keep their last
        /// value.
        /// </summary>
        void DispatcherOnValuesUpdated(Dictionary<Guid, Dictionary<Guid, TagValueBase>> freshValues)
        {
            foreach (var devValue in freshValues)
            {
                if (!_cache.ContainsKey(devValue.Key)) continue;

                var cache = _cache[devValue.Key];
                foreach (var tagValue in devValue.Value)
                    cache.TagValues[tagValue.Key] = tagValue.Value;
                cache.UpdateTime = DateTime.Now;
            }

        }

        /// <summary>
        /// Unregisters the device from its node's dispatcher and drops its cache entry; the
        /// dispatcher is disposed when it was the last device.
        /// </summary>
        public void Stop(TagSource tagPackage)
        {

            var device = _devices[tagPackage.Id];
            var node = GetNodeByDevice(device);

            if (_portDispatchers.ContainsKey(node.Id))
            {
                var dispatcher = _portDispatchers[node.Id];

                if (dispatcher.Devices.ContainsKey(device.Id))
                    dispatcher.Devices.Remove(device.Id);

                CheckDispatcherActuality(dispatcher);
            }

            if (_cache.ContainsKey(device.Id))
                _cache.Remove(device.Id);

        }

        /// <summary>
        /// Does nothing while any device is still registered. For example, after Stop removes the
        /// last of two devices the count is zero, so the dispatcher is removed from
        /// _portDispatchers and disposed.
        /// </summary>
        void CheckDispatcherActuality(INodeDispatcher nodeDispatcher)
        {
            if (nodeDispatcher.Devices.Count != 0) return;

            _portDispatchers.Remove(nodeDispatcher.Id);
            nodeDispatcher.Dispose();
        }

        /// <summary>
        /// Hands out the cached dictionary itself, not a copy, so later dispatcher updates show
        /// through in the returned object.
        /// </summary>
        public bool TryReadFromCache(TagSource tagPackage, out Dictionary<Guid, TagValueBase> readedValues)
        {
            readedValues = null;
            CacheSet cacheSet;
            if (!_cache.TryGetValue(tagPackage.Id, out cacheSet))
                return false;

            readedValues = cacheSet.TagValues;
            return true;
        }

        public TagValueBase[] Read(TagSource tagPackage)
        {
            return ReadDevice(tagPackage.Id);
        }

        /// <summary>
        /// A one-off read on a node with no started devices creates a dispatcher, reads, then
        /// disposes it straight away through the actuality check.
        /// </summary>
        public TagValueBase[] ReadDevice(Guid deviceId)
        {
            var device = _devices[deviceId];
            var node = GetNodeByDevice(device);
            var dispatcher = GetPortDispatcher(node);
            var values = dispatcher.ReadDevice(device);

            CheckDispatcherActuality(dispatcher);

            return values.Values.ToArray();
        }

        /// <summary>
        /// Each value must be a ModbusTagValueBase, or Cast throws while the array is built.
        /// </summary>
        public ModbusTagStringValue[] ReadDeviceStr(Guid deviceId)
        {
            var tagValues = ReadDevice(deviceId);

            return tagValues.Cast<ModbusTagValueBase>().Select(tag => tag.AsString()).ToArray();
        }


        #endregion IModbusWorker

        #region IModbusManagement

        /// <summary>
        /// Probes one address with the first tag of a standard list, using a temporary device with
        /// group requests off and its own agent disposed after the read. An unknown list Id, a list
        /// with no tags or any exception all give false.
        /// </summary>
        public bool CheckDeviceExistence(NodeBase nodeDescription, byte address, Guid tagListId)
        {
            try
            {
                var tagList = GetStandartTagList(tagListId);
                var tag = GetStandartTagMap(tagList).FirstOrDefault();
                if (tag == null)
                    return false;
                var device = new DeviceDescription
                {
                    Address = address,
                    SupportGroupRequest = false,
                    TagDescriptions = new ModbusTagDescription[] { tag},
                };
                Map map = _modbusHlp.GetModbusMap(device);
                Map mapValues;
                using (var agent = _agentFactory.GetAgent(nodeDescription))
                {
                    mapValues = agent.Read(map);
                }
                var tagValues = _modbusHlp.GetTagValues(device.TagDescriptions, mapValues);
                // A single Bad quality value marks the device as absent.
                return tagValues.All(tagValue => tagValue.Quality != QualityEnum.Bad);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same probe as the overload above, but with a fixed single input-register tag and group
        /// requests enabled.
        /// </summary>
        public bool CheckDeviceExistence(ComPortDescription comPortDescription, byte address)
        {
            try
            {
                var device = new DeviceDescription()
                {
                    Address = address,
                    SupportGroupRequest = true,
                    TagDescriptions = new[]
                        {
                            new ModbusTagDescription()
                            {
                                StartAddress = 0xA004,
                                Name = "SCo_Код (SCADA)",
                                ValueType = "Int32",
                                ModbusRegion = FieldDataServer.ManagementContract.ModbusRegionEnum.InputRegisters
                            }
                        }
                };
                Map map = _modbusHlp.GetModbusMap(device);
                Map mapValues;
                using (var agent = _agentFactory.GetAgent(comPortDescription))
                {
                    mapValues = agent.Read(map);
                }
                var tagValues = _modbusHlp.GetTagValues(device.TagDescriptions, mapValues);
                return tagValues.All(tagValue => tagValue.Quality != QualityEnum.Bad);
            }
            catch (Exception)
            {
                return false;
            } 
        }


        #endregion IModbusManagement

        #region private

        /// <summary>
        /// First throws when no node lists a device with this Id, so callers fail for a device
        /// present in _devices but missing from every node's array.
        /// </summary>
        NodeBase GetNodeByDevice(DeviceDescription device)
        {
            return _nodes.Values.First(node => node.DeviceDescriptions.Any(dev => dev.Id == device.Id));
        }

        /// <summary>
        /// Disposes every live dispatcher and empties the map; configuration and cache are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            if (_portDispatchers != null)
            {
                foreach (var dispatcher in _portDispatchers.Values)
                    dispatcher.Dispose();

                _portDispatchers.Clear();
            }
        }

        public DeviceDescription[] GetAllDevices()
        {
            return _devices.Values.ToArray();
        }

        #endregion private

        /// <summary>
        /// The tag is found by the value's DescriptionId and First throws if the device has no such
        /// tag. Unlike ReadDevice, no actuality check follows, so a dispatcher created here stays
        /// registered.
        /// </summary>
        public void Write(TagValueBase tagValue, TagSource tagSource)
        {
            var device = _devices[tagSource.Id];
            var node = GetNodeByDevice(device);

            var dispatcher = GetPortDispatcher(node);
            var tagDesc = device.TagDescriptions.First(td => td.Id == tagValue.DescriptionId);
            dispatcher.Write(device.Address, tagDesc, tagValue.ValueBase);
        }

        /// <summary>
        /// Builds new instances on every call, in a fixed order that StandartTagMapDictionary
        /// relies on.
        /// </summary>
        public TagListDescription[] GetStandartTagLists()
        {
            return new[]
            {
                new TagListDescription() { DisplayName = "Segnetics", Id = Guid.Parse("{C93BE425-0C6F-4EEA-8704-CB6EA624308E}"), Description = "Стандартная карта переменных для подключения контроллеров производства фирмы Segnetics (Pixel, SMH2010, SMH2Gi и др.)" },
                new TagListDescription() { DisplayName = "Овен ТРМ133М-02", Id = Guid.Parse("{D3305F27-9645-4096-8FDE-7E95B561B59D}"), Description = "Стандартная карта переменных для подключения контроллеров Овен ТРМ133М-02"},
                new TagListDescription() { DisplayName = "Овен ТРМ133М-04", Id = Guid.Parse("{34F58A38-8771-4F59-ABB6-3F8A038662BF}"), Description = "Стандартная карта переменных для подключения контроллеров Овен ТРМ133М-04" }
            };
        }

        /// <summary>
        /// Single throws when the Id matches none of the standard lists.
        /// </summary>
        public TagListDescription GetStandartTagList(Guid tagListId)
        {
            return GetStandartTagLists().Single(tL => tL.Id == tagListId);
        }

        /// <summary>
        /// Returns null for any plant type other than the three mapped ones.
        /// </summary>
        public TagListDescription GetStandartTagListForPlantType(PlantTemplateType plantType)
        {
            switch (plantType)
            {
                case PlantTemplateType.Segnetics:
                    return GetStandartTagList(Guid.Parse("{C93BE425-0C6F-4EEA-8704-CB6EA624308E}"));
                case PlantTemplateType.Owen02:
                    return GetStandartTagList(Guid.Parse("{D3305F27-9645-4096-8FDE-7E95B561B59D}"));
                case PlantTemplateType.Owen04:
                    return GetStandartTagList(Guid.Parse("{34F58A38-8771-4F59-ABB6-3F8A038662BF}"));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives one entry per device across all nodes, each paired with its parent node's name.
        /// </summary>
        public TagSourceExpandedInfo[] GetTagSources()
        {
            return _nodes.Select(np => np.Value).SelectMany(node => node.DeviceDescriptions.Select(device => new TagSourceExpandedInfo()
            {
                ParentName = node.Name,
                TagSource = device
            })).ToArray();
        }

        public TagSource GetTagSource(Guid id)
        {
            return _devices[id];
        }

        /// <summary>
        /// An unknown Id is ignored. The node is refused while any of its devices is in RunTime
        /// state; otherwise its devices leave the flat index before the node itself is removed.
        /// </summary>
        public void DeleteNode(Guid nodeId)
        {
            if (_nodes.ContainsKey(nodeId) == false) return;

            var node = _nodes[nodeId];
            
            if (CheckAnyDeviceInWork(node))
                throw (ExcptnHlp.OperationFaultException("DeleteNode", "Некоторые устройства в работе и не могут быть удалены"));

            foreach (var device in node.DeviceDescriptions)
                _devices.Remove(device.Id);
            _nodes.Remove(nodeId);
        }

        bool CheckAnyDeviceInWork(NodeBase nodeBase)
        {
            return nodeBase.DeviceDescriptions.Any(deviceDescription => deviceDescription.State == SubscriptionStateEnum.RunTime);
        }
    }
}
