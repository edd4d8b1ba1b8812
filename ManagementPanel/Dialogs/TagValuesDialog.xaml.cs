using System.Collections.ObjectModel;
using System.Windows;

namespace ManagementPanel.Dialogs
{
    public partial class TagValuesDialog : Window
    {
        public TagValuesDialog()
        {
            // Created before InitializeComponent so the bindings see it. Callers fill it after
            // construction.
            TagValues = new ObservableCollection<FieldDataServiceContract.SvTagValueBase>();
            InitializeComponent();
        }

        public ObservableCollection<FieldDataServiceContract.SvTagValueBase> TagValues { get; private set; }
    }
}
