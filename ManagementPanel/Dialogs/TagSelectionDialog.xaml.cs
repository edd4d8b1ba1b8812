using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class TagSelectionDialog : Window
    {
        public TagSelectionDialog()
        {
            // Created before InitializeComponent so the tree binds to this collection. Callers add
            // the root items after construction.
            TagSelectionVisuals = new ObservableCollection<TagSelectionVisual>();
            InitializeComponent();
        }

        public ObservableCollection<TagSelectionVisual> TagSelectionVisuals { get; private set; }

        /// <summary>
        /// Flattens the checked leaves of every root into descriptions, in tree order. Unchecked
        /// and non-leaf items are left out.
        /// </summary>
        public OpcTagDescription[] GetSelectedTagLeafs()
        {
            return TagSelectionVisuals.SelectMany(tag => tag.GetCheckedLeafs())
                .Select(tag => new OpcTagDescription { Id = tag.ItemId, Name = tag.ItemName, Path = tag.ItemPath, ValueType = tag.ValueType })
                .ToArray();
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
