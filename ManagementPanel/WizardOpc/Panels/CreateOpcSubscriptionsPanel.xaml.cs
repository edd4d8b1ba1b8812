/*
 * View for the subscription step. Init stores the step and makes it the DataContext for bindings.
 * One button runs the step's Work, and another opens the tag value dialog for the selected
 * subscription.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc.Panels
{
    /// <summary>
    /// Interaction logic for CreateOpcSubscriptionsPanel.xaml
    /// </summary>
    public partial class CreateOpcSubscriptionsPanel : UserControl
    {
        #region Ctors

        public CreateOpcSubscriptionsPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public StepCreateOpcSubscriptions Step { get; set; }

        public void Init(StepCreateOpcSubscriptions step)
        {
            Step = step;
            DataContext = step;
        }

        #endregion        

        #region Controls Handlers

        private void CreateOpcSubscriptions(object sender, RoutedEventArgs e)
        {
            // Step stays null until Init has run, so both handlers depend on Init being called
            // first.
            Step.Work();
        }

        private void ShowTagValues(object sender, RoutedEventArgs e)
        {
            Step.ShowSubscriptionTagValues();
        }

        #endregion
    }
}
