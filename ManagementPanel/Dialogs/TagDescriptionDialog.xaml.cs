/*
 * Shows tag descriptions in a grid and forwards read and write requests for a chosen row to the
 * IPlantsObserverDataProvider given at construction. ReadCommand and WriteCommand are routed
 * commands whose handlers take the selected item of the DataGrid that raised them and hand it to
 * ReadRequest or WriteRequest. The collection's registered default is one shared instance, so the
 * constructor assigns a fresh one for each dialog.
 */
using System.Windows;
using System.Collections.ObjectModel;
using FieldDataServer.ManagementContract;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

namespace ManagementPanel.Dialogs
{
    public partial class TagDescriptionDialog : Window
    {
        private readonly IPlantsObserverDataProvider _plantsObserverDataProvider;

        /// <summary>
        /// Registered under the name TagDescriptions, which is the name bindings must use despite
        /// this field's name.
        /// </summary>
        public readonly static DependencyProperty TagValueProperty = 
            DependencyProperty.Register("TagDescriptions", typeof(ObservableCollection<VisualModels.SvTagVisual>),
                                        typeof(TagDescriptionDialog),
                                        new PropertyMetadata(
                                            new ObservableCollection<VisualModels.SvTagVisual>()));

        public static RoutedUICommand ReadCommand = new RoutedUICommand("Read", "Read", typeof(TagDescriptionDialog));
        public static RoutedUICommand WriteCommand = new RoutedUICommand("Write", "Write", typeof(TagDescriptionDialog));

        public TagDescriptionDialog(IPlantsObserverDataProvider plantsObserverDataProvider)
        {
            _plantsObserverDataProvider = plantsObserverDataProvider;

            InitializeComponent();

            TagDescriptions  = new ObservableCollection<VisualModels.SvTagVisual>();
        }

        public ObservableCollection<VisualModels.SvTagVisual> TagDescriptions
        {
            get { return (ObservableCollection<VisualModels.SvTagVisual>) GetValue(TagValueProperty); }
            set { SetValue(TagValueProperty, value); }
        }

        void WriteTagProcess(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = sender as DataGrid;
            // The as cast yields null when nothing is selected or the selection is not an
            // SvTagVisual, and that null is passed on to the provider.
            var data = grid.SelectedItem as VisualModels.SvTagVisual;
            _plantsObserverDataProvider.WriteRequest(data);
        }

        void ReadTagProcess(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = sender as DataGrid;
            var data = grid.SelectedItem as VisualModels.SvTagVisual;
            _plantsObserverDataProvider.ReadRequest(data);
        }
    }
}
