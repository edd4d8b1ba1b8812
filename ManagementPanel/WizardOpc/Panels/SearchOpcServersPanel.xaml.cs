/*
 * View for the server search step. Init keeps the step and uses it as DataContext, so the bound
 * list shows its Servers, and the refresh button runs Work again.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc.Panels
{
    /// <summary>
    /// Interaction logic for SearchOpcServersPanel.xaml
    /// </summary>
    public partial class SearchOpcServersPanel : UserControl
    {
        #region Ctors

        public SearchOpcServersPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public StepSearchOpcServers Step { get; set; }

        public void Init(StepSearchOpcServers step)
        {
            Step = step;
            DataContext = step;
        }

        #endregion        

        #region Controls Handlers

        private void RefreshOpcServers(object sender, RoutedEventArgs e)
        {
            // Work reports its outcome through the step's Finished event.
            Step.Work();
        }

        #endregion
    }
}
