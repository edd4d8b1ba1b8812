/*
 * WCF contract for building a Modbus setup from the top down. AddNode returns a Guid, and that
 * Guid is the nodeId passed to DeleteNode, AddDevice and IsDeviceAlreadyAdded. Tags and standard
 * tag maps are then attached by deviceId, and ReadDevice or ReadDeviceStr read a device back by
 * the same id. Because the contract derives from IDisposable, a client proxy or implementation can
 * be disposed when the session ends.
 */
using System;
using System.ServiceModel;
using FieldDataServiceContract;

namespace FieldDataServer.ManagementContract
{
    [ServiceContract]
    public interface IModbusManagement : IDisposable
    {
        [OperationContract, FaultContract(typeof (OperationFault))]
        string[] GetSystemComPorts();

        [OperationContract]
        ModbusDescription GetModbus();

        [OperationContract, FaultContract(typeof (OperationFault))]
        Guid AddNode(NodeBase node);

        [OperationContract, FaultContract(typeof (OperationFault))]
        Guid IfNodeExistGetId(NodeBase node);

        [OperationContract, FaultContract(typeof(OperationFault))]
        void DeleteNode(Guid nodeId);

        [OperationContract, FaultContract(typeof (OperationFault))]
        void AddDevice(Guid nodeId, DeviceDescription device);

        /// <summary>
        /// WCF does not allow two operations with one name, so each AddDevice overload carries its
        /// own Name, and clients call it by that name.
        /// </summary>
        [OperationContract(Name = "AddDeviceWithDefaultConfiguration"), FaultContract(typeof(OperationFault))]
        void AddDevice(Guid nodeId, DeviceDescription device, bool defaultConfiguration);

        [OperationContract(Name = "AddDeviceWithStandartConfiguration"), FaultContract(typeof(OperationFault))]
        void AddDevice(Guid nodeId, DeviceDescription device, Guid standartTagList);

        [OperationContract, FaultContract(typeof (OperationFault))]
        bool IsDeviceAlreadyAdded(Guid nodeId, DeviceDescription device);

        [OperationContract, FaultContract(typeof (OperationFault))]
        void AddTag(Guid deviceId, ModbusTagDescription tag);
        
        [OperationContract, FaultContract(typeof (OperationFault))]
        void AddStandartTagMap(Guid deviceId, Guid tagListId);

        /// <summary>
        /// The result is typed as the abstract TagValueBase. Its KnownType list lets
        /// ModbusTagValueBase instances cross the wire.
        /// </summary>
        [OperationContract, FaultContract(typeof (OperationFault))]
        TagValueBase[] ReadDevice(Guid deviceId);

        [OperationContract, FaultContract(typeof(OperationFault))]
        ModbusTagStringValue[] ReadDeviceStr(Guid deviceId);

        /// <summary>
        /// This overload is exposed as CommonCheckDeviceExistence so that it does not clash with
        /// the ComPortDescription overload below.
        /// </summary>
        [OperationContract(Name = "CommonCheckDeviceExistence"), FaultContract(typeof (OperationFault))]
        bool CheckDeviceExistence(NodeBase nodeDescription, byte address, Guid tagListId);

        [OperationContract, FaultContract(typeof (OperationFault))]
        bool CheckDeviceExistence(ComPortDescription comPortDescription, byte address);

        [OperationContract, FaultContract(typeof(OperationFault))]
        DeviceDescription[] GetAllDevices();

        /// <summary>
        /// This member has no OperationContract, so it is not part of the WCF contract. It can be
        /// reached only through a direct reference to an implementation.
        /// </summary>
        void Write(TagValueBase tagValue, TagSource tagSource);

        [OperationContract]
        TagListDescription[] GetStandartTagLists();

        [OperationContract]
        TagListDescription GetStandartTagListForPlantType(PlantTemplateType plantType);
    }
}
