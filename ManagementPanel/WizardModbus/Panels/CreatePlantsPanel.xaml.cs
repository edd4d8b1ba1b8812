/*
 * Holds the plant-creation step passed to Init and runs its Work when the CreateAndBindPlants
 * handler fires.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardModbus.Steps;

namespace ManagementPanel.WizardModbus
{
    /// <summary>
    /// Interaction logic for CreatePlantsPanel.xaml
    /// </summary>
    public partial class CreatePlantsPanel : UserControl
    {
        /// <summary>
        /// Stays null until Init runs, so Init has to come before any click reaches the handler.
        /// </summary>
        public StepCreatePlants Step { get; set; }


        public CreatePlantsPanel()
        {
            InitializeComponent();
        }
        
        public void Init(StepCreatePlants step)
        {
            Step = step;
        }

        private void CreateAndBindPlants(object sender, RoutedEventArgs e)
        {
            Step.Work();
        }
    }
}
