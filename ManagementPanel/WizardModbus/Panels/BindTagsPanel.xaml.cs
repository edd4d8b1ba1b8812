/*
 * Hosts the tag-binding step by handing it, in Init, to the inner StepBindTagsControl declared in
 * the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardModbus.Steps;

namespace ManagementPanel.WizardModbus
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
