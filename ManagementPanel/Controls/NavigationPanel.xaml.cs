using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ManagementPanel.Controls
{
    /// <summary>
    /// Навигация по узлам Modbus: путь к выбранному элементу (RootItems) и его дочерние элементы (ChildItems)
    /// </summary>
    public partial class NavigationPanel : UserControl
    {
        /// <summary>
        /// No default collection: the property stays null until bound or set.
        /// </summary>
        public static readonly DependencyProperty RootItemsProperty = DependencyProperty.Register("RootItems", typeof(ObservableCollection<ModbusItem>), typeof(NavigationPanel), new PropertyMetadata());
        public ObservableCollection<ModbusItem> RootItems
        {
            get { return (ObservableCollection<ModbusItem>)GetValue(RootItemsProperty); }
            set { SetValue(RootItemsProperty, value); }
        }

        public static readonly DependencyProperty ChildItemsProperty = DependencyProperty.Register("ChildItems", typeof(ObservableCollection<ModbusItem>), typeof(NavigationPanel), new PropertyMetadata());
        public ObservableCollection<ModbusItem> ChildItems
        {
            get { return (ObservableCollection<ModbusItem>)GetValue(ChildItemsProperty); }
            set { SetValue(ChildItemsProperty, value); }
        }

        public delegate void NodeSelectedHandler(ModbusItem selectedNode);
        public event NodeSelectedHandler NodeSelected;

        public NavigationPanel()
        {
            InitializeComponent();
        }

        private void ItemClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the item; a context that is not a ModbusItem
            // gives null, which is ignored.
            OnNodeSelected(((FrameworkElement)sender).DataContext as ModbusItem);
        }

        private void ChildDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click with nothing selected gives null, which is ignored.
            OnNodeSelected(((ListBox)sender).SelectedItem as ModbusItem);
        }

        private void OnNodeSelected(ModbusItem item)
        {
            // The local copy keeps the handler from turning null between the check and the call if
            // it is unsubscribed.
            var handler = NodeSelected;
            if (item != null && handler != null) handler(item);
        }
    }
}
