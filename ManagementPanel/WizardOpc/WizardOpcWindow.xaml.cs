/*
 * Hosts the OPC wizard. Init starts the observer, binds the window to it and gives each panel its
 * step, while the buttons advance the wizard or cancel it.
 */
using System.Windows;
using System.Windows.Controls;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc
{  
    public partial class WizardOpcWindow
    {
        #region Ctor

        public WizardOpcWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void Init(WizardOpcObserver observer)
        {
            WizardOpcObserver = observer;
            WizardOpcObserver.Start();
            DataContext = WizardOpcObserver;

            // Panels are matched to steps by fixed position, so the observer's step list must keep
            // this order. A step of another type reaches its panel as null through the as cast.
            _searchOpcServersPanel.Init(WizardOpcObserver.Steps[0] as StepSearchOpcServers);
            _searchTagGroupsPanel.Init(WizardOpcObserver.Steps[1] as StepSearchTagGroups);
            _createOpcSubscriptionsPanel.Init(WizardOpcObserver.Steps[2] as StepCreateOpcSubscriptions);
            _createPlantsPanel.Init(WizardOpcObserver.Steps[3] as StepCreatePlants);
            _bindTagsPanel.Init(WizardOpcObserver.Steps[4] as StepBindTags);
        }
       
        #endregion

        #region Properties

        public WizardOpcObserver WizardOpcObserver { get; set; }

        #endregion

        #region Control Handlers

        private void NextClick(object sender, RoutedEventArgs e)
        {
            WizardOpcObserver.Next();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {        
            // The observer is disposed before the window closes.
            WizardOpcObserver.Dispose();
            Close();
        }

        #endregion
    }
}
