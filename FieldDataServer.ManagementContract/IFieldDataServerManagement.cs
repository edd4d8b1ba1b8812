/*
 * WCF service contract that joins the Modbus, OPC and plant contracts with operations that upload,
 * save and clear the server configuration.
 */
using System.ServiceModel;
using FieldDataServiceContract;

namespace FieldDataServer.ManagementContract
{
    [ServiceContract]
    public interface IFieldDataServerManagement : IModbusManagement, IOpcManagement, IPlantManagement, IFieldDataServer
    {
        [OperationContract]
        void UploadConfig(UploadData result);

        /// <summary>
        /// WCF clients see this operation as SaveConfig, so changing Name changes the wire
        /// contract.
        /// </summary>
        [OperationContract(Name = "SaveConfig"), FaultContract(typeof(OperationFault))]
        void Save();

        [OperationContract(Name = "ClearConfig"), FaultContract(typeof(OperationFault))]
        void Clear();
    }
}
