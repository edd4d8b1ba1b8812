/*
 * View for the tag binding step. Init only passes the step on to the embedded StepBindTagsControl,
 * which handles the rest.
 */
using System.Windows.Controls;
using FieldDataServer.ManagementContract;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc.Panels
{
    /// <summary>
    /// Interaction logic for BindTagsPanel.xaml
    /// </summary>
    public partial class BindTagsPanel : UserControl
    {
        public BindTagsPanel()
        {
            InitializeComponent();
        }

        public void Init(StepBindTags step)
        {
            StepBindTagsControl.Init(step);
        }
    }
}
