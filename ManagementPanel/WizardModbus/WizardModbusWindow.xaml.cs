/*
 * Window for the Modbus wizard. Init starts the observer, makes it the DataContext and gives each
 * step to its panel by position. Next asks the observer to advance, and Cancel closes the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardModbus.Steps;

namespace ManagementPanel.WizardModbus
{
    /// <summary>
    /// Interaction logic for WizardModbusWindow.xaml
    /// </summary>
    public partial class WizardModbusWindow : Window, INotifyPropertyChanged
    {
        public WizardModbusObserver WizardModbusObserver { get; set; }

        public WizardModbusWindow()
        {
            InitializeComponent();
        }

        public void Init(WizardModbusObserver observer)
        {
            WizardModbusObserver = observer;
            // Start must run before the panel Init calls below, because it creates the Steps list
            // they index into.
            WizardModbusObserver.Start();
            DataContext = WizardModbusObserver;

            // Each index and type must agree with the order in WizardModbusObserver.Start; an
            // as-cast to the wrong type yields null, and the panel would then hold null.
            _searchComPortsPanel.Init(WizardModbusObserver.Steps[0] as StepSearchComPorts);
            _searchDevicesPanel.Init(WizardModbusObserver.Steps[1] as ManagementPanel.WizardModbus.Steps.StepSearchDevices);
            _createPlantsPanel.Init(WizardModbusObserver.Steps[2] as ManagementPanel.WizardModbus.Steps.StepCreatePlants);
            _bindTagsPanel.Init(WizardModbusObserver.Steps[3] as ManagementPanel.WizardModbus.Steps.StepBindTags);
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            WizardModbusObserver.Next();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WizardSelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot lead to invoking null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) 
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
