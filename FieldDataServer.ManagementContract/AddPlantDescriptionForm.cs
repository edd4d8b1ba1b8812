/*
 * Data-contract request to create a plant, carrying the new plant's name and the template chosen
 * to build it from.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class AddPlantDescriptionForm
    {
        [DataMember]
        public string PlantName { get; set; }

        [DataMember]
        public PlantTemplateDescription SelectedPlantTemplateDescription { get; set; }
    }
}
