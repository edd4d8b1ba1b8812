/*
 * Panel for the COM-port search step. Init stores the step in a dependency property so XAML
 * bindings can reach it, and the search handler calls the step's Work.
 */
using System.Windows;
using System.Windows.Controls;

namespace ManagementPanel.WizardModbus
{
    /// <summary>
    /// Interaction logic for SearchComPortsPanel.xaml
    /// </summary>
    public partial class SearchComPortsPanel : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so the value is null until Init assigns the step; the
        /// click handler depends on Init having run.
        /// </summary>
        public static readonly DependencyProperty StepObserverProperty =
            DependencyProperty.Register("StepObserver", typeof(StepSearchComPorts), typeof(SearchComPortsPanel),
                new PropertyMetadata());

        public StepSearchComPorts StepObserver
        {
            get { return (StepSearchComPorts) GetValue(StepObserverProperty); }
            set { SetValue(StepObserverProperty, value); }
        }


        public SearchComPortsPanel()
        {
            InitializeComponent();
        }

        public void Init(StepSearchComPorts stepSearchComPorts)
        {
            StepObserver = stepSearchComPorts;
        }

        private void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            // Work returns nothing; its success or failure is reported through the step's own
            // OnFinished call.
            StepObserver.Work();
        }
    }
}
