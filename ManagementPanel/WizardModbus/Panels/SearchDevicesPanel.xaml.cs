/*
 * Panel for the device search step. Init makes the step both the StepObserver and the DataContext,
 * so XAML bindings resolve against the step's properties. The search handler runs Work, and
 * selection changes are passed to the step.
 */
using System.Windows;
using System.Windows.Controls;
using FieldDataServer.ManagementContract;
using ManagementPanel.WizardModbus.Steps;

namespace ManagementPanel.WizardModbus
{
    /// <summary>
    /// Interaction logic for SearchDevicesPanel.xaml
    /// </summary>
    public partial class SearchDevicesPanel : UserControl
    {
        public static readonly DependencyProperty StepObserverProperty =
            DependencyProperty.Register("StepObserver", typeof (StepSearchDevices), typeof (SearchDevicesPanel),
                                        new PropertyMetadata());

        public StepSearchDevices StepObserver
        {
            get { return (StepSearchDevices)GetValue(StepObserverProperty); }
            set { SetValue(StepObserverProperty, value); }
        }

        public SearchDevicesPanel()
        {
            InitializeComponent();
        }

        public void Init(StepSearchDevices stepSearchDevices)
        {
            StepObserver = stepSearchDevices;
            // Without this, bindings to the step's collections in the XAML would have no source.
            DataContext = stepSearchDevices;
        }

        private void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            StepObserver.Work();
        }

        private void SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Port nodes and device nodes are both ComPortVisualModel, so either kind is passed
            // on; the step only switches tags when the node's Id has cached values. Any other
            // selected object is ignored.
            if (e.NewValue is ComPortVisualModel)
                StepObserver.SelectedItemChanged((ComPortVisualModel)e.NewValue);
        }
    }
}
