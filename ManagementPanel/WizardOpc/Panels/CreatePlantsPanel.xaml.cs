/*
 * View for the plant step. Init stores the step and binds the view to it, and the button handler
 * runs the step's Work to create the plants.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc.Panels
{
    /// <summary>
    /// Interaction logic for CreatePlantsPanel.xaml
    /// </summary>
    public partial class CreatePlantsPanel : UserControl
    {
        #region Ctors

        public CreatePlantsPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public StepCreatePlants Step { get; set; }

        public void Init(StepCreatePlants step)
        {
            Step = step;
            DataContext = step;
        }

        #endregion        

        #region Controls Handlers

        private void CreateAndBindPlants(object sender, RoutedEventArgs e)
        {
            // Step must already be set by Init.
            Step.Work();
        }

        #endregion
    }
}
