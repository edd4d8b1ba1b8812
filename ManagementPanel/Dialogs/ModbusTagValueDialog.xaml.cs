/*
 * Shows a collection of ITagValue items through a dependency property that the dialog's XAML can
 * bind to.
 */
using System.Windows;
using System.Collections.ObjectModel;
using FieldDataServer.ManagementContract;
using System.Windows.Threading;
using ModbusWorking;

namespace ManagementPanel.Dialogs
{
    public partial class ModbusTagValueDialog : Window
    {

        public readonly static DependencyProperty ModbusTagValueProperty =
            DependencyProperty.Register("ModbusTagValues", typeof (ObservableCollection<ITagValue>),
                                        typeof (ModbusTagValueDialog),
                                        new PropertyMetadata(
                                            new ObservableCollection<ITagValue>()));

        public ModbusTagValueDialog()
        {
            InitializeComponent();

            // The registered default collection is a single instance shared by every dialog, so
            // each dialog gets its own here before callers fill it.
            ModbusTagValues = new ObservableCollection<ITagValue>();
        }

        public ObservableCollection<ITagValue> ModbusTagValues
        {
            get { return (ObservableCollection<ITagValue>) GetValue(ModbusTagValueProperty); }
            set { SetValue(ModbusTagValueProperty, value); }
        }
    }
}
