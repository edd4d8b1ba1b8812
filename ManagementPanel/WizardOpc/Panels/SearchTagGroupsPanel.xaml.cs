/*
 * View for the tag browse step. Init keeps the step as both Step and DataContext, and the browse
 * button runs Work, which reads every server's tags and refreshes the shown list.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc.Panels
{
    /// <summary>
    /// Interaction logic for SearchTagGroupsPanel.xaml
    /// </summary>
    public partial class SearchTagGroupsPanel : UserControl
    {
        #region Ctors

        public SearchTagGroupsPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public StepSearchTagGroups Step { get; set; }

        public void Init(StepSearchTagGroups step)
        {
            Step = step;
            DataContext = step;
        }

        #endregion

        #region Controls Handlers

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            // Step must be set by Init before a click.
            Step.Work();
        }

        #endregion
    }
}
