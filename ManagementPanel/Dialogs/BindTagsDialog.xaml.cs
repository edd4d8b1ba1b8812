using System.Linq;
using System.Windows;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Привязка тегов установки к тегам источника: для каждого тега установки выбирается тег источника
    /// </summary>
    public partial class BindTagsDialog : Window
    {
        /// <summary>
        /// One pair is built per plant tag. The current source tag is the first existing binding
        /// whose First equals that plant tag, or null if it has none. bindings must not be null.
        /// </summary>
        public BindTagsDialog(SvTagDescription[] plantTags, ITagDescription[] sourceTags, BindedPair[] bindings)
        {
            SourceTags = sourceTags;
            Pairs = plantTags.Select(plantTag => new BindedPair
            {
                First = plantTag,
                Second = bindings.Where(pair => Equals(pair.First, plantTag)).Select(pair => pair.Second).FirstOrDefault()
            }).ToArray();
            InitializeComponent();
        }

        public ITagDescription[] SourceTags { get; private set; }
        public BindedPair[] Pairs { get; private set; }

        /// <summary>
        /// Only pairs with a chosen source tag, so clearing a choice drops that binding from the
        /// result.
        /// </summary>
        public BindedPair[] Binds { get { return Pairs.Where(pair => pair.Second != null).ToArray(); } }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
