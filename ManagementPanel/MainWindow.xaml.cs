/*
 * Hosts the management panel's main window and the view model behind its OPC pages. The window
 * opens one WCF channel to the field data server's management service, passes it to all six
 * observers, and exposes them as dependency properties so XAML can bind to them. Most click
 * handlers just forward to an observer method. The constructor loads plants, subscription projects
 * and Modbus data once at start-up. OpcObserver keeps the discovered server names, a browsed tag
 * tree cached per server and the server's subscription projects, and rebuilds its display
 * collections when the selected server or project changes; service failures become error dialogs.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ManagementPanel.WizardOpc;
using ManagementPanel.WizardModbus;
using ManagementPanel.WizardCommon;
using ManagementPanel.Dialogs;

namespace ManagementPanel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Registered so XAML can bind to the OPC view model. The setter is private, so only the
        /// constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty OpcObserverProperty = DependencyProperty.Register("OpcObserver", typeof(OpcObserver), typeof(MainWindow), new PropertyMetadata());
        public OpcObserver OpcObserver
        {
            get { return (OpcObserver)GetValue(OpcObserverProperty); }
            private set { SetValue(OpcObserverProperty, value); }
        }


        public static readonly DependencyProperty PlantsObserverProperty = DependencyProperty.Register("PlantsObserver", typeof(PlantsObserver), typeof(MainWindow), new PropertyMetadata());
        public PlantsObserver PlantsObserver { get { return (PlantsObserver)GetValue(PlantsObserverProperty); } set { SetValue(PlantsObserverProperty, value); } }

        public static readonly DependencyProperty ModbusObserverProperty = DependencyProperty.Register("ModbusObserver", typeof(ModbusObserver), typeof(MainWindow), new PropertyMetadata());
        public ModbusObserver ModbusObserver { 
            get
            { 
                return (ModbusObserver)GetValue(ModbusObserverProperty); 
            } 
            set 
            { 
                SetValue(ModbusObserverProperty, value); 
            } 
        }

        public static readonly DependencyProperty WizardOpcObserverProperty = DependencyProperty.Register("WizardOpcObserver", typeof(WizardOpcObserver), typeof(MainWindow), new PropertyMetadata());
        public WizardOpcObserver WizardOpcObserver { get { return (WizardOpcObserver)GetValue(WizardOpcObserverProperty); } set { SetValue(WizardOpcObserverProperty, value); } }

        public static readonly DependencyProperty WizardModbusObserverProperty = DependencyProperty.Register("WizardModbusObserver", typeof(WizardModbusObserver), typeof(MainWindow), new PropertyMetadata());
        public WizardModbusObserver WizardModbusObserver { get { return (WizardModbusObserver)GetValue(WizardModbusObserverProperty); } set { SetValue(WizardModbusObserverProperty, value); } }

        public static readonly DependencyProperty ConfigurationObserverProperty = DependencyProperty.Register("ConfigurationObserver", typeof(ConfigurationObserver), typeof(MainWindow), new PropertyMetadata());
        public ConfigurationObserver ConfigurationObserver { get { return (ConfigurationObserver)GetValue(ConfigurationObserverProperty); } set { SetValue(ConfigurationObserverProperty, value); } }

        /// <summary>
        /// The single channel shared by every observer and wizard. Each observer constructor takes
        /// a narrower interface, so this channel type must derive from each of them.
        /// </summary>
        private IFieldDataServerManagement _serverManagement;

        public MainWindow()
        {
            InitializeComponent();
            // Created before any observer because each observer constructor takes this channel.
            _serverManagement = GetChannel<IFieldDataServerManagement>();
            OpcObserver = new OpcObserver(_serverManagement, new OpcObserverDataProvider());
            ModbusObserver = new ModbusObserver(_serverManagement, new ModbusObserverDataProvider());
            PlantsObserver = new PlantsObserver(_serverManagement, new PlantsObserverDataProvider());
            // Receives the three observers built above, so it must be created after them.
            ConfigurationObserver = new ConfigurationObserver(
                _serverManagement, 
                new ConfigurationObserverDataProvider(), 
                OpcObserver, 
                PlantsObserver,
                ModbusObserver);
            WizardOpcObserver = new WizardOpcObserver(_serverManagement);
            WizardModbusObserver = new WizardModbusObserver(_serverManagement);
            // Each call below talks to the service. If any exception escapes one of them, the
            // remaining steps are skipped, including the NavPanel subscription and the Uploading
            // wiring, and the window stays open with only the error shown.
            try
            {
                PlantsObserver.RefreshPlantDescriptions();
                OpcObserver.RefreshSubscriptionProjects();
                ModbusObserver.Update();
                // Forwards tree selection from the navigation panel to the Modbus observer. The
                // handler is attached only when every earlier start-up call succeeded.
                NavPanel.NodeSelected += (ModbusItem selectedNode) => ModbusObserver.SelectionChanged(selectedNode);
                
                Uploading.ConfigurationObserver = ConfigurationObserver;
            }
            catch (Exception)
            {
                // Routed through the plants observer's error reporting. The Russian text tells the
                // user the field server is unreachable, asks them to check that the service is
                // running, and says to reopen the panel window after starting it.
                PlantsObserver.OnOperationException(new ExceptionArgs()
                {
                    Message = @"Не удается подключиться к полевому серверу. Проверьте запущена ли служба. После запуска службы не забудьте переоткрыть окно панели."
                });
            }
            
        }


        /// <summary>
        /// Builds a client proxy for contract T from the application's WCF configuration. The "*"
        /// name selects the configured endpoint for that contract instead of naming one.
        /// </summary>
        static T GetChannel<T>()
        {
            return new System.ServiceModel.ChannelFactory<T>("*").CreateChannel();
        }




        private void RefreshPlantDescriptionListClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.RefreshPlantDescriptions();
        }

        private void CreatePlantDescriptionClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.CreatePlant();
        }


        private void BindPlantDescriptorToSubscriptionProjectClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.BindPlantDescriptionToTagSource();
        }

        private void BindTagsClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.BindTags();
        }

        private void DefaultBindTagsClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.DefaultBindTags();
        }

        private void StartStopClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.StartStop();
        }

        private void OpcSearchButtonClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.RefreshOpcServers();
        }

        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.BrowseSelectedServerOpcTags();
        }

        private void RefreshSubscriptionProjectsListClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.RefreshSubscriptionProjects();
        }

        private void CreateSubscriptionProjectClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.CreateSubscriptionProject();
        }

        private void AddTagsClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.AddTagsToSelectedSubscriptionProject();
        }

        private void CheckSubscriptionProjectClick(object sender, RoutedEventArgs e)
        {
            OpcObserver.CheckSubscriptionProject();
        }


        private void ReadButtonClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.Read();
        }
        private void GetTagsList(object sender, RoutedEventArgs e)
        {
            PlantsObserver.GetTagsList();
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            ConfigurationObserver.SaveConfig();
        }

        private void ClearClick(object sender, RoutedEventArgs e)
        {
            ConfigurationObserver.Clear();
        }

        private void UploadClick(object sender, RoutedEventArgs e)
        {
            ConfigurationObserver.Upload();
        }

        /// <summary>
        /// Opens a non-modal wizard built by the factory around the shared channel. Each click
        /// opens a new window.
        /// </summary>
        private void AutoSettingClick(object sender, RoutedEventArgs e)
        {
            Window window = WizardWindowFactory.Create(_serverManagement);
            window.Show();
        }

        /// <summary>
        /// The OPC and Modbus wizard windows share the single observer instance held by this
        /// window, so any state they keep is shared between windows opened more than once.
        /// </summary>
        private void AutoSettingOpcClick(object sender, RoutedEventArgs e)
        {
            var window = new WizardOpcWindow();
            window.Init(WizardOpcObserver);
            window.Show();
        }

        private void AutoSettingModbusClick(object sender, RoutedEventArgs e)
        {
            var window = new WizardModbusWindow();
            window.Init(WizardModbusObserver);
            window.Show();
        }

        private void WriteValueClick(object sender, RoutedEventArgs e)
        {
            PlantsObserver.WriteTag();
        }

        /// <summary>
        /// Shows the button's own context menu on a left click. The menu is anchored below the
        /// button, and is enabled before it opens.
        /// </summary>
        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;

            button.ContextMenu.IsEnabled = true;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;
        }
    }



    /// <summary>
    /// View model for the OPC pages. It lists OPC servers, browses and caches their tag
    /// hierarchies, and creates, updates, reads and shows subscription projects through the
    /// management service. Dialogs go through the data provider; the tag selection dialog is
    /// created here directly.
    /// </summary>
    public class OpcObserver : DependencyObject
    {
        private readonly IOpcManagement _serverManagement;
        /// <summary>
        /// Supplies name prompts, value dialogs and error dialogs. The one-argument constructor
        /// leaves it null.
        /// </summary>
        private readonly IOpcObserverDataProvider _opcObserverDataProvider;

        /// <summary>
        /// Changing this value rebuilds SelectedServerTags through the handler attached in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedServerProperty = DependencyProperty.Register("SelectedServer", typeof(string), typeof(OpcObserver), new PropertyMetadata());
        public string SelectedServer
        {
            get { return (string)GetValue(SelectedServerProperty); }
            set { SetValue(SelectedServerProperty, value); }
        }

        /// <summary>
        /// No setter, so this collection is the metadata default: one instance shared by every
        /// OpcObserver. RefreshOpcServers clears and refills it in place.
        /// </summary>
        public static readonly DependencyProperty ServersProperty = DependencyProperty.Register("Servers", typeof(System.Collections.ObjectModel.ObservableCollection<string>), typeof(OpcObserver), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<string>()));
        public System.Collections.ObjectModel.ObservableCollection<string> Servers
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<string>)GetValue(ServersProperty); }
        }


        /// <summary>
        /// Browsed tag trees keyed by server name, filled by BrowseSelectedServerOpcTags. Like
        /// Servers, it is the shared metadata default instance.
        /// </summary>
        public static readonly DependencyProperty TagsByServerProperty = DependencyProperty.Register("TagsByServer", typeof(System.Collections.Generic.Dictionary<string, OpcTagId[]>), typeof(OpcObserver), new PropertyMetadata(new System.Collections.Generic.Dictionary<string, OpcTagId[]>()));
        public System.Collections.Generic.Dictionary<string, OpcTagId[]> TagsByServer
        {
            get { return (System.Collections.Generic.Dictionary<string, OpcTagId[]>)GetValue(TagsByServerProperty); }
        }


        /// <summary>
        /// Visual tree for the currently selected server, rebuilt by UpdateTagTree from
        /// TagsByServer.
        /// </summary>
        public static readonly DependencyProperty SelectedServerTagsProperty = DependencyProperty.Register("SelectedServerTags", typeof(System.Collections.ObjectModel.ObservableCollection<TagItemVisualModel>), typeof(OpcObserver), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<TagItemVisualModel>()));
        public System.Collections.ObjectModel.ObservableCollection<TagItemVisualModel> SelectedServerTags
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<TagItemVisualModel>)GetValue(SelectedServerTagsProperty); }
        }

        public static readonly DependencyProperty SubscriptionProjectsProperty = DependencyProperty.Register("SubscriptionProjects", typeof(System.Collections.ObjectModel.ObservableCollection<SubscriptionProject>), typeof(OpcObserver), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<SubscriptionProject>()));
        public System.Collections.ObjectModel.ObservableCollection<SubscriptionProject> SubscriptionProjects
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<SubscriptionProject>)GetValue(SubscriptionProjectsProperty); }
            set { SetValue(SubscriptionProjectsProperty, value); }
        }

        /// <summary>
        /// Changing this value rebuilds SubscriptionProjectTags through the handler attached in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedSubscriptionProjectProperty = DependencyProperty.Register("SelectedSubscriptionProject", typeof(SubscriptionProject), typeof(OpcObserver), new PropertyMetadata(null));
        public SubscriptionProject SelectedSubscriptionProject
        {
            get { return (SubscriptionProject)GetValue(SelectedSubscriptionProjectProperty); }
            set { SetValue(SelectedSubscriptionProjectProperty, value); }
        }


        public static readonly DependencyProperty SubscriptionProjectTagsProperty = DependencyProperty.Register("SubscriptionProjectTags", typeof(System.Collections.ObjectModel.ObservableCollection<OpcTagDescription>), typeof(OpcObserver), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<OpcTagDescription>()));
        public System.Collections.ObjectModel.ObservableCollection<OpcTagDescription> SubscriptionProjectTags
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<OpcTagDescription>)GetValue(SubscriptionProjectTagsProperty); }
            set { SetValue(SubscriptionProjectTagsProperty, value); }
        }

        public OpcObserver(IOpcManagement serverManagement)
            : this(serverManagement, null)
        {
        }

        /// <summary>
        /// SubscriptionProjectTags and SubscriptionProjects are replaced here, so each instance
        /// gets its own collections rather than the shared metadata defaults.
        /// </summary>
        public OpcObserver(IOpcManagement serverManagement, IOpcObserverDataProvider opcObserverDataProvider)
        {
            _serverManagement = serverManagement;
            _opcObserverDataProvider = opcObserverDataProvider;
            SubscriptionProjectTags = new System.Collections.ObjectModel.ObservableCollection<OpcTagDescription>();
            SubscriptionProjects = new System.Collections.ObjectModel.ObservableCollection<SubscriptionProject>();
            // These value-changed handlers make selection changes from bindings refresh the
            // dependent collections. They fire only when the new value differs from the old one.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(SelectedServerProperty, typeof(OpcObserver)).AddValueChanged(this, (s, e) => UpdateTagTree());
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(SelectedSubscriptionProjectProperty, typeof(OpcObserver)).AddValueChanged(this, (s, e) => RefreshSubscriptionProjectTags());
        }

        /// <summary>
        /// Copies the selected project's tag descriptions into the bound collection. A null
        /// selection just leaves the collection empty.
        /// </summary>
        private void RefreshSubscriptionProjectTags()
        {
            SubscriptionProjectTags.Clear();
            if (SelectedSubscriptionProject == null) return;
            foreach (OpcTagDescription tagDescription in SelectedSubscriptionProject.TagDescriptions)
            {
                SubscriptionProjectTags.Add(tagDescription);
            }
        }

        /// <summary>
        /// Replaces the server list with the service's answer. If the call fails, the list is left
        /// untouched and an error dialog is shown.
        /// </summary>
        public void RefreshOpcServers()
        {
            try
            {
                string[] servers = _serverManagement.GetOpcServers();
                Servers.Clear();
                foreach (string server in servers) Servers.Add(server);
            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
            }
        }

        /// <summary>
        /// Does nothing until a server is selected. A successful browse overwrites any earlier
        /// cached tree for that server.
        /// </summary>
        public void BrowseSelectedServerOpcTags()
        {
            if (SelectedServer == null) return;
            try
            {
                OpcTagId[] tagIds = _serverManagement.BrowseHierarchy(SelectedServer);
                TagsByServer[SelectedServer] = tagIds;
                // Called explicitly because SelectedServer did not change, so the value-changed
                // handler would not rebuild the tree.
                UpdateTagTree();
            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
            }
        }

        /// <summary>
        /// Shows the cached tree for the selected server. A server that has not been browsed yet
        /// shows an empty tree.
        /// </summary>
        private void UpdateTagTree()
        {
            SelectedServerTags.Clear();
            if (SelectedServer == null || !TagsByServer.ContainsKey(SelectedServer)) return;
            foreach (OpcTagId opcTagId in TagsByServer[SelectedServer])
                SelectedServerTags.Add(GetTagVisual(opcTagId));
        }

        /// <summary>
        /// The list is cleared before the call and the array starts empty. A failed call therefore
        /// leaves the list empty after the error dialog.
        /// </summary>
        public void RefreshSubscriptionProjects()
        {
            SubscriptionProject[] subscriptionProjects = new SubscriptionProject[0];
            SubscriptionProjects.Clear();
            try
            {
                subscriptionProjects = _serverManagement.GetOpcSubscriptions(null);
            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
            }
            foreach (SubscriptionProject subscriptionProject in subscriptionProjects)
                SubscriptionProjects.Add(subscriptionProject);
            // Selecting the first project triggers RefreshSubscriptionProjectTags. If the same
            // project object was already selected, no change fires.
            if (SubscriptionProjects.Count > 0) SelectedSubscriptionProject = SubscriptionProjects[0];
        }


        /// <summary>
        /// Counter for default names. It only grows, so names skip numbers after a cancelled prompt
        /// or a deleted project.
        /// </summary>
        private int _subscriptionNumber = 1;

        /// <summary>
        /// Needs a selected server. The provider is given a default name and returns the chosen
        /// one; a null or empty result counts as cancel and yields null.
        /// </summary>
        public SubscriptionProject GetSubscriptionProject()
        {
            if (SelectedServer == null) return null;
            string subscriptionName = GetDefaultSubscriptionName();
            string addedSubscriptionName = _opcObserverDataProvider.GetName(subscriptionName);
            if (string.IsNullOrEmpty(addedSubscriptionName)) return null;
            return new SubscriptionProject
            {
                Name = addedSubscriptionName,
                ServerName = SelectedServer
            };
        }


        /// <summary>
        /// Skips numbers already used by listed projects. Example: with projects "Подписка №1" and
        /// "Подписка №2" and the counter at 1, the loop moves the counter to 3, returns "Подписка
        /// №3", and leaves the counter at 4.
        /// </summary>
        public string GetDefaultSubscriptionName()
        {
            while (IsSubscriptionNameЕxist("Подписка №" + _subscriptionNumber))
                _subscriptionNumber++;
            string subscriptionName = "Подписка №" + _subscriptionNumber;
            _subscriptionNumber++;
            return subscriptionName;
        }

        /// <summary>
        /// Exact, case-sensitive name comparison against the loaded projects only.
        /// </summary>
        private bool IsSubscriptionNameЕxist(string subscriptionName)
        {
            foreach (SubscriptionProject item in SubscriptionProjects)
            {
                if (item.Name == subscriptionName) return true;
            }
            return false;
        }



        /// <summary>
        /// Only the chosen name is passed on. AddSubscriptionProject reads SelectedServer again
        /// when it creates the project.
        /// </summary>
        public void CreateSubscriptionProject()
        {
            SubscriptionProject subscriptionProject = GetSubscriptionProject();
            if (subscriptionProject == null) return;
            AddSubscriptionProject(subscriptionProject.Name);
        }

        /// <summary>
        /// The server creates the project, and its returned object is appended. The new project is
        /// not selected.
        /// </summary>
        public void AddSubscriptionProject(string subscriptionName)
        {
            SubscriptionProject subscriptionProject;
            try
            {
                subscriptionProject = _serverManagement.CreateOpcSubscription(SelectedServer, subscriptionName);
            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
                return;
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
                return;
            }
            SubscriptionProjects.Add(subscriptionProject);
        }

        /// <summary>
        /// Sends the project to the server and copies the returned tag descriptions onto the local
        /// project with the same name. If no local project has that name, nothing changes locally.
        /// </summary>
        public void UpdateSubscriptionProject(SubscriptionProject subscriptionProject)
        {
            SubscriptionProject updatedSubscriptionProject;
            try
            {
                updatedSubscriptionProject = _serverManagement.UpdateSubscription(subscriptionProject);
            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
                return;
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
                return;
            }
            SubscriptionProject selectedSubscriptionProject = SubscriptionProjects.FirstOrDefault(sp => sp.Name == updatedSubscriptionProject.Name);
            if (selectedSubscriptionProject == null) return;
            // Selecting null and then the same object again forces two value changes. The first
            // clears SubscriptionProjectTags and the second refills it with the new descriptions;
            // assigning the same reference alone would fire nothing.
            SelectedSubscriptionProject = null;
            selectedSubscriptionProject.TagDescriptions = updatedSubscriptionProject.TagDescriptions;
            SelectedSubscriptionProject = selectedSubscriptionProject;
        }

        /// <summary>
        /// Needs a selected project whose server has already been browsed. Otherwise it returns
        /// without a dialog.
        /// </summary>
        public void AddTagsToSelectedSubscriptionProject()
        {
            if (SelectedSubscriptionProject == null) return;
            SubscriptionProject changedSubscriptionProject = SelectedSubscriptionProject;
            string serverName = changedSubscriptionProject.ServerName;
            OpcTagId[] currentTags;
            if (!TagsByServer.TryGetValue(serverName, out currentTags)) return;

            TagSelectionDialog tagSelectionDialog = new TagSelectionDialog();
            // Builds the dialog's tree from the cached browse result: OPC tag ids become visual
            // models, which then become selection visuals.
            var items = GetTagSelectionVisuals(from currentOpcTag in currentTags select GetTagVisual(currentOpcTag));
            foreach (var item in items)
            {
                tagSelectionDialog.TagSelectionVisuals.Add(item);
            }
            if (tagSelectionDialog.ShowDialog() == true)
            {
                OpcTagDescription[] selectedTags = tagSelectionDialog.GetSelectedTagLeafs();
                // On confirmation, the project's tag list is replaced by the selected leaves
                // rather than merged with it, then sent to the server.
                changedSubscriptionProject.TagDescriptions = selectedTags;
                UpdateSubscriptionProject(changedSubscriptionProject);
            }
        }

        /// <summary>
        /// Reads current values for every tag of the selected project through the service and shows
        /// them in the provider's dialog.
        /// </summary>
        public void CheckSubscriptionProject()
        {
            try
            {
                if (SelectedSubscriptionProject == null) return;
                var opcTagValueBase = _serverManagement.Read(SelectedSubscriptionProject);
                _opcObserverDataProvider.ShowTagValueDialog(opcTagValueBase);

            }
            catch (FaultException<OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs() { Message = fe.Detail.Message });
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs() { Message = ex.Message });
            }
        }

        /// <summary>
        /// All failure paths in this class end here, showing only the message text.
        /// </summary>
        private void OnOperationException(ExceptionArgs e)
        {
            _opcObserverDataProvider.ShowErrorDialog(e.Message);
        }

        /// <summary>
        /// Recursively mirrors the OPC tag hierarchy. A tag with null SubTags gets no SubTags
        /// assigned, so it stays a leaf.
        /// </summary>
        public static TagItemVisualModel GetTagVisual(OpcTagId opcTagId)
        {
            TagItemVisualModel tagItemVisualModel = new TagItemVisualModel
            {
                Content = TagItemVisualModel.GetContent(opcTagId),
                Tag = opcTagId
            };
            if (opcTagId.SubTags != null)
                tagItemVisualModel.SubTags = (from currentOpcTagId in opcTagId.SubTags select GetTagVisual(currentOpcTagId)).ToArray();
            return tagItemVisualModel;
        }

        /// <summary>
        /// Recursively converts visual models into selection visuals, copying id, name, path and
        /// value type from each underlying tag and repeating for its SubTags.
        /// </summary>
        public static TagSelectionVisual[] GetTagSelectionVisuals(System.Collections.Generic.IEnumerable<TagItemVisualModel> tagItemVisualModels)
        {
            return (from currentOpcTag in tagItemVisualModels
                    select new TagSelectionVisual { ItemId = currentOpcTag.Tag.Id, ItemName = currentOpcTag.Tag.Name, ItemPath = currentOpcTag.Tag.Path, ValueType = currentOpcTag.Tag.ValueType, SubTags = GetTagSelectionVisuals(currentOpcTag.SubTags) }).ToArray();
        }
    }
}
