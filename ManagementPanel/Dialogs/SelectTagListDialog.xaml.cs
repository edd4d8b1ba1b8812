/*
 * Lets the user choose one tag list from those passed to Initialize and exposes the choice as
 * SelectedTagList. The collection's registered default is one shared instance, so the constructor
 * gives each dialog its own. SelectedTagList has no default and starts null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class SelectTagListDialog : Window
    {
        public readonly static DependencyProperty SelectedTagListProperty =
            DependencyProperty.Register("SelectedTagList", typeof(TagListDescription),
                                        typeof(SelectTagListDialog),
                                        new PropertyMetadata());

        public TagListDescription SelectedTagList
        {
            get { return (TagListDescription)GetValue(SelectedTagListProperty); }
            set { SetValue(SelectedTagListProperty, value); }
        }

        public readonly static DependencyProperty TagListsProperty =
            DependencyProperty.Register("TagLists", typeof(ObservableCollection<TagListDescription>),
                                        typeof(SelectTagListDialog),
                                        new PropertyMetadata(new ObservableCollection<TagListDescription>()));

        public ObservableCollection<TagListDescription> TagLists
        {
            get { return (ObservableCollection<TagListDescription>)GetValue(TagListsProperty); }
            set { SetValue(TagListsProperty, value); }
        }

        public SelectTagListDialog()
        {
            InitializeComponent();
            TagLists = new ObservableCollection<TagListDescription>();
        }

        public void Initialize(IEnumerable<TagListDescription> tagLists)
        {
            // Clearing first makes repeated calls replace the list.
            TagLists.Clear();
            foreach (var tagList in tagLists)
            {
                TagLists.Add(tagList);
            }

            // Resetting the selection keeps a choice from an earlier Initialize call from
            // surviving. The accept button does not check it, so SelectedTagList can still be null
            // after a true result.
            SelectedTagList = null;
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
