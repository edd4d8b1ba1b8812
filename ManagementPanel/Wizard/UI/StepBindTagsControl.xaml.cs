using System.Windows;
using System.Windows.Controls;

namespace ManagementPanel.Wizard.UI
{
    public partial class StepBindTagsControl : UserControl
    {
        public StepBindTagsBase Step { get; set; }

        public StepBindTagsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The step is also the DataContext, so the XAML binds to its properties. Step stays null
        /// until Init is called.
        /// </summary>
        public void Init(StepBindTagsBase step)
        {
            Step = step;
            DataContext = step;
        }

        private void BindAndReadTags(object sender, RoutedEventArgs e)
        {
            // This runs on the UI thread, so the window waits for all server calls.
            Step.Work();
        }

        private void ShowPlantTagValues(object sender, RoutedEventArgs e)
        {
            Step.ShowPlantTagValues();
        }
    }
}
