using System.Collections.ObjectModel;
using System.Windows;

namespace ManagementPanel.Dialogs
{
    public partial class OpcTagValueDialog : Window
    {
        public OpcTagValueDialog()
        {
            // Created before InitializeComponent so the bindings see this collection. Callers fill
            // it after construction.
            OpcTagValues = new ObservableCollection<FieldDataServer.ManagementContract.OpcTagValueBase>();
            InitializeComponent();
        }

        public ObservableCollection<FieldDataServer.ManagementContract.OpcTagValueBase> OpcTagValues { get; private set; }
    }
}
