using System.Windows;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class AddDeviceDialog : Window
    {
        public AddDeviceDialog()
        {
            // The default slave address is 1.
            Address = 1;
            InitializeComponent();
        }

        public byte Address { get; set; }
        public DeviceTypeDescription[] DeviceTypes { get; private set; }
        public DeviceTypeDescription SelectedDeviceType { get; set; }

        public DeviceDescription ResultDevice { get; private set; }

        /// <summary>
        /// The first type is preselected; with an empty array nothing is selected.
        /// </summary>
        public void Initialize(DeviceTypeDescription[] deviceTypes)
        {
            DeviceTypes = deviceTypes;
            SelectedDeviceType = deviceTypes.Length > 0 ? deviceTypes[0] : null;
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // Only SupportGroupRequest is taken from the chosen type, and it is false when no type
            // is selected. A new device starts with no tags.
            ResultDevice = new DeviceDescription
            {
                Address = Address,
                SupportGroupRequest = SelectedDeviceType != null && SelectedDeviceType.SupportGroupRequest,
                TagDescriptions = new ModbusTagDescription[0]
            };
            DialogResult = true;
            Close();
        }
    }
}
