/*
 * Plant creation step. It takes the OPC subscriptions as tag packages and creates one plant per
 * package using the Saumds template. Each plant is named by replacing the subscription name prefix
 * with the plant prefix.
 */
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardOpc.Steps
{
    public class StepCreatePlants : StepCreatePlantsBase
    {
        public StepCreatePlants(IFieldDataServerManagement serverManagement)
            : base(serverManagement)
        {
        }

        protected override TagSource[] GetTagPackages()
        {
            return ServerManagement.GetOpcSubscriptions(null);
        }

        protected override string CreatePlant(TagSource tagPackage)
        {
            var plantName = tagPackage.Name;
            // A name without the subscription prefix is used unchanged as the plant name.
            plantName = plantName.Replace("Подписка ", "Установка ");
            var addPlantDescription = new AddPlantDescriptionForm
                {
                    PlantName = plantName,
                    SelectedPlantTemplateDescription = new PlantTemplateDescription
                        {
                            PlantTemplateType = PlantTemplateType.Saumds
                        }
                };

            ServerManagement.CreatePlant(addPlantDescription);

            return plantName;
        }
    }
}
