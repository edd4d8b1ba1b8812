/*
 * Collects a TCP node's settings through dependency properties that the dialog's XAML can bind to,
 * and on acceptance packs them into a TcpNodeDescription exposed as ResultNode. The address
 * defaults to loopback, the port to 502, the timeout to 100 and the name to null. A caller shows
 * the dialog, checks the dialog result and then reads ResultNode, which stays null unless the
 * accept button was clicked.
 */
using System.Windows;
using System.Net;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class AddTcpNodeDialog : Window
    {
        public AddTcpNodeDialog()
        {
            InitializeComponent();
        }

        public IPAddress Address
        {
            get { return (IPAddress)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public int PortNumber
        {
            get { return (int)GetValue(PortNumberProperty); }
            set { SetValue(PortNumberProperty, value); }
        }

        public string NodeName
        {
            get { return (string)GetValue(NodeNameProperty); }
            set { SetValue(NodeNameProperty, value); }
        }

        public int TimeOut
        {
            get { return (int)GetValue(TimeOutProperty); }
            set { SetValue(TimeOutProperty, value); }
        }

        private readonly static IPAddress LocalAddress = new IPAddress(new byte[] {127, 0, 0, 1});

        public readonly static DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof (IPAddress),
                                        typeof (AddTcpNodeDialog),
                                        new PropertyMetadata(LocalAddress));

        public readonly static DependencyProperty PortNumberProperty =
            DependencyProperty.Register("PortNumber", typeof (int),
                                        typeof (AddTcpNodeDialog),
                                        new PropertyMetadata(502));

        public readonly static DependencyProperty NodeNameProperty =
            DependencyProperty.Register("NodeName", typeof (string),
                                        typeof (AddTcpNodeDialog), null);

        public readonly static DependencyProperty TimeOutProperty =
            DependencyProperty.Register("TimeOut", typeof (int),
                                        typeof (AddTcpNodeDialog),
                                        new PropertyMetadata(100));

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            ResultNode = new TcpNodeDescription
            {
                Name = NodeName,
                Port = PortNumber,
                Timeout = TimeOut,
                Address = Address.ToUInt()
            };

            Close();
        }

        /// <summary>
        /// Only the accept handler sets this, so callers should read it only after the dialog
        /// returned true.
        /// </summary>
        public TcpNodeDescription ResultNode { get; set; }
    }
}
