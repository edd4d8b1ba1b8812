/*
 * Supplies StepCreatePlantsBase with the server's device list as tag packages. It also provides a
 * routine that creates a simple-pump plant under a numbered name and returns that name.
 */
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardModbus.Steps
{
    public class StepCreatePlants : StepCreatePlantsBase
    {
        #region Fields

        /// <summary>
        /// Counter kept across CreatePlant calls on this instance, so each created plant gets a
        /// distinct suffix: the first call uses 0, the next 1, and so on.
        /// </summary>
        private int _packageNumber = 0;

        #endregion

        #region Constructors

        public StepCreatePlants(IFieldDataServerManagement serverManagement)
            : base(serverManagement)
        {
        }

        #endregion

        protected override TagSource[] GetTagPackages()
        {
            return ServerManagement.GetAllDevices();
        }

        protected override string CreatePlant(TagSource tagPackage)
        {
            // The name is built before the increment, so the returned name matches the plant that
            // was actually created.
            string plantName = "Установка " + _packageNumber;
            _packageNumber++;

            var addPlantForm = new AddPlantDescriptionForm
            {
                PlantName = plantName,
                SelectedPlantTemplateDescription = new PlantTemplateDescription { PlantTemplateType = PlantTemplateType.SimplePump }
            };

            ServerManagement.CreatePlant(addPlantForm);

            return plantName;
        }
    }
}
