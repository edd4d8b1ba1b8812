/*
 * Shows one TagValueVisualBase for editing and closes when that object raises its Accepted or
 * Canceled event, returning true or false as the dialog result.
 */
using System.Windows;
using ManagementPanel.ViewModels;

namespace ManagementPanel.Dialogs
{
    public partial class TagValueDialog : Window
    {
        public readonly static DependencyProperty TagValueProperty =
            DependencyProperty.Register("TagValue", typeof (TagValueVisualBase),
                                        typeof (TagValueDialog),
                                        new PropertyMetadata());

        public TagValueDialog(TagValueVisualBase tagValue)
        {
            InitializeComponent();

            TagValue = tagValue;
            // The tag value is also the data context, so the XAML binds directly to its members.
            DataContext = TagValue;
            AssisgnEventHandlers(TagValue);
        }

        public TagValueVisualBase TagValue
        {
            get { return (TagValueVisualBase) GetValue(TagValueProperty); }
            set { SetValue(TagValueProperty, value); }
        }

        void AssisgnEventHandlers(TagValueVisualBase tagValue)
        {
            // Setting DialogResult is only allowed on a window opened with ShowDialog, so this
            // dialog must be shown modally for these handlers to work.
            tagValue.Accepted += (sender, args) =>
                                     {
                                         DialogResult = true;
                                         Close();
                                     };
            tagValue.Canceled += (sender, args) =>
                                     {
                                         DialogResult = false;
                                         Close();
                                     };
        }
    }
}
