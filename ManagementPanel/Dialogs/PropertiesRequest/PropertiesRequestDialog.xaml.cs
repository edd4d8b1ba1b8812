/*
 * Asks for a single NameDataDescriptor string, starting empty, that the dialog's XAML can bind to.
 * The accept button closes with a true result, and the caller reads the property afterwards.
 */
using System.Windows;

namespace ManagementPanel.Dialogs
{
    public partial class PropertiesRequestDialog : Window
    {
        public static readonly DependencyProperty NameDataDescriptorProperty =
            DependencyProperty.Register("NameDataDescriptor", typeof(string), typeof(PropertiesRequestDialog), new PropertyMetadata(""));

        public string NameDataDescriptor
        {
            get { return (string)this.GetValue(NameDataDescriptorProperty); }
            set { this.SetValue(NameDataDescriptorProperty, value); }
        }


        public PropertiesRequestDialog()
        {
            InitializeComponent();
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
