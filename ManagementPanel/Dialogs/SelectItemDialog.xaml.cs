using System.Collections;
using System.Windows;

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Выбор одного элемента из списка
    /// </summary>
    public partial class SelectItemDialog : Window
    {
        /// <summary>
        /// The items are set after InitializeComponent because ItemsList exists only after it runs.
        /// </summary>
        public SelectItemDialog(string title, IEnumerable items, string displayMemberPath)
        {
            InitializeComponent();
            Title = title;
            ItemsList.ItemsSource = items;
            ItemsList.DisplayMemberPath = displayMemberPath;
        }

        /// <summary>
        /// Reads the list's current selection, so it also works after the dialog has closed.
        /// </summary>
        public object SelectedItem { get { return ItemsList.SelectedItem; } }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // Accept does nothing until an item is selected.
            if (SelectedItem == null) return;
            DialogResult = true;
            Close();
        }
    }
}
