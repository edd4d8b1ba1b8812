/*
 * WCF contract for plants. It creates plants from an AddPlantDescriptionForm, lists them and their
 * tag descriptions, binds them to tag sources and starts or stops them. Bind, Start and Stop each
 * take a PlantDescription and return one.
 */
using FieldDataServiceContract;
using System.ServiceModel;

namespace FieldDataServer.ManagementContract
{
    [ServiceContract]
    [ServiceKnownType(typeof(SubscriptionProject))]
    [ServiceKnownType(typeof(DeviceDescription))]
    public interface IPlantManagement : IFieldDataServer
    {
        [OperationContract, FaultContract(typeof (OperationFault))]
        void CreatePlant(AddPlantDescriptionForm plantTemplateDescription);

        [OperationContract, FaultContract(typeof (OperationFault))]
        PlantDescription[] GetPlantDescriptions();

        [OperationContract, FaultContract(typeof (OperationFault))]
        PlantDescription GetPlantDescription(string plantName);

        [OperationContract, FaultContract(typeof (OperationFault))]
        SvTagDescription[] GetTagDescriptions(PlantDescription plantDescriptor);

        [OperationContract, FaultContract(typeof (OperationFault))]
        PlantDescription Bind(PlantDescription plantDescription, TagSource tagSource);

        /// <summary>
        /// The Bind overload that takes an explicit ParameterBinding array is exposed as BindTags,
        /// so it can coexist with Bind by TagSource.
        /// </summary>
        [OperationContract(Name = "BindTags"), FaultContract(typeof (OperationFault))]
        PlantDescription Bind(PlantDescription plantDescription, ParameterBinding[] binds);

        /// <summary>
        /// Start and Stop are exposed as StartPlant and StopPlant.
        /// </summary>
        [OperationContract(Name = "StartPlant"), FaultContract(typeof (OperationFault))]
        PlantDescription Start(PlantDescription plantDescription);

        [OperationContract(Name = "StopPlant"), FaultContract(typeof (OperationFault))]
        PlantDescription Stop(PlantDescription plantDescription);

        [OperationContract, FaultContract(typeof (OperationFault))]
        void StopStartedPlants();

        [OperationContract, FaultContract(typeof (OperationFault))]
        TagSourceExpandedInfo[] GetTagSources();
    }
}
