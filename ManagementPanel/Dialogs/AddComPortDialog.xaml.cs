using System;
using System.Windows;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class AddComPortDialog : Window
    {
        /// <summary>
        /// A description built with a null port name, used only as the source of default serial
        /// settings.
        /// </summary>
        private static readonly ComPortDescription Defaults = new ComPortDescription(null);

        /// <summary>
        /// The defaults are copied before InitializeComponent so the controls show them when first
        /// bound.
        /// </summary>
        public AddComPortDialog()
        {
            BaudRate = Defaults.BoudRate;
            DataBits = Defaults.DataBits;
            Parity = Defaults.Parity;
            StopBits = Defaults.StopBits;
            // The dialog's TimeOut maps to the port's WriteTimeout.
            TimeOut = Defaults.WriteTimeout;
            InitializeComponent();
        }

        public string[] Ports { get; private set; }
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public int TimeOut { get; set; }
        public Array ParityValues { get { return Enum.GetValues(typeof(Parity)); } }
        public Array StopBitsValues { get { return Enum.GetValues(typeof(StopBits)); } }

        public ComPortDescription ResultComPort { get; private set; }

        /// <summary>
        /// Call this before showing the dialog; ports must not be null. An empty array leaves
        /// PortName null.
        /// </summary>
        public void Init(string[] ports)
        {
            Ports = ports;
            PortName = ports.Length > 0 ? ports[0] : null;
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // With no port available or chosen, Accept does nothing and the dialog stays open.
            if (PortName == null) return;
            ResultComPort = new ComPortDescription(PortName)
            {
                BoudRate = BaudRate, DataBits = DataBits, Parity = Parity, StopBits = StopBits, WriteTimeout = TimeOut
            };
            DialogResult = true;
            Close();
        }
    }
}
