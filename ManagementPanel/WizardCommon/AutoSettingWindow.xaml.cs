using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FieldDataServer.ManagementContract;
using ManagementPanel.Dialogs;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardCommon
{
    /// <summary>
    /// Автонастройка: по выбранному подключению контроллеров и шаблону установки находит узлы и устройства
    /// (или подписки OPC-сервера), создает по установке на каждое, связывает теги и запускает
    /// </summary>
    public partial class AutoSettingWindow : Window
    {
        /// <summary>
        /// Steps enqueue further steps from the worker thread while the UI thread may also enqueue,
        /// so every access is under lock(_steps).
        /// </summary>
        private readonly IFieldDataServerManagement _serverManagement;
        private readonly Queue<AutorunStepToExecute> _steps = new Queue<AutorunStepToExecute>();
        /// <summary>
        /// Step actions read this on the worker thread. It is replaced on each start.
        /// </summary>
        private PlantTemplateDescription _template;

        public AutoSettingWindow(IFieldDataServerManagement serverManagement)
        {
            _serverManagement = serverManagement;
            ControllerConnections = ManagementPanelHlp.GetControllerConnections();
            PlantTemplates = ManagementPanelHlp.GetPlantTemplateDescriptions();
            // Default scan covers device addresses 1 to 10. For TCP it is loopback only on port
            // 502.
            RtuSettings = new ModbusRtuSettings { StartAddress = 1, StopAddress = 10 };
            TcpSettings = new ModbusTcpSettings
            {
                StartIpAddress = IPAddress.Loopback, StopIpAddress = IPAddress.Loopback, SubnetMask = IPAddress.Parse("255.255.255.0"),
                StartPort = 502, StopPort = 502, StartDeviceAddress = 1, StopDeviceAddress = 10, Timeout = 1000
            };
            OpcSettings = new OpcSettings { Name = "Lectus.OPC.1" };
            Logger = new Logger(Dispatcher);
            InitializeComponent();
        }

        public ControllerConnection[] ControllerConnections { get; private set; }
        public PlantTemplateDescription[] PlantTemplates { get; private set; }
        public ModbusRtuSettings RtuSettings { get; private set; }
        public ModbusTcpSettings TcpSettings { get; private set; }
        public OpcSettings OpcSettings { get; private set; }
        public IMessageLogger Logger { get; private set; }

        private void ConnectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var connection = ConnectionBox.SelectedItem as ControllerConnection;
            // With no selection all three settings panels are hidden.
            var type = connection == null ? (ControllerConnectionType?)null : connection.ControllerConnectionType;
            RtuPanel.Visibility = type == ControllerConnectionType.ModbusRTU ? Visibility.Visible : Visibility.Collapsed;
            TcpPanel.Visibility = type == ControllerConnectionType.ModbusTCP ? Visibility.Visible : Visibility.Collapsed;
            OpcPanel.Visibility = type == ControllerConnectionType.OPC ? Visibility.Visible : Visibility.Collapsed;
        }

        private void StartClick(object sender, RoutedEventArgs e)
        {
            var connection = ConnectionBox.SelectedItem as ControllerConnection;
            _template = TemplateBox.SelectedItem as PlantTemplateDescription;
            if (connection == null || _template == null)
            {
                Logger.Write("Выберите подключение контроллеров и шаблон установки");
                return;
            }
            // The button stays disabled until RunSteps ends, so a second run cannot share the
            // queue and _template.
            StartButton.IsEnabled = false;
            switch (connection.ControllerConnectionType)
            {
                case ControllerConnectionType.ModbusRTU:
                    // Listing ports happens inside a step, so it runs on the worker and its
                    // failure is logged like any other step.
                    AddStep("Поиск COM-портов", () =>
                    {
                        foreach (var port in _serverManagement.GetSystemComPorts())
                            AddNodeStep(new ComPortDescription(port), RtuSettings.StartAddress, RtuSettings.StopAddress);
                    });
                    break;
                case ControllerConnectionType.ModbusTCP:
                    // Each address and port pair becomes one node step. For example, 2 addresses
                    // and ports 502 to 503 give 4 node steps.
                    var ipAddresses = IpHlp.GetIpAddressesRange(TcpSettings.StartIpAddress, TcpSettings.StopIpAddress, TcpSettings.SubnetMask);
                    foreach (var ipAddress in ipAddresses)
                        for (var port = TcpSettings.StartPort; port <= TcpSettings.StopPort; port++)
                            AddNodeStep(new TcpNodeDescription { Address = ipAddress.ToUInt(), Port = port, Timeout = TcpSettings.Timeout, DeviceDescriptions = new DeviceDescription[0] },
                                TcpSettings.StartDeviceAddress, TcpSettings.StopDeviceAddress);
                    break;
                case ControllerConnectionType.OPC:
                    AddStep("Поиск подписок OPC-сервера " + OpcSettings.Name, () =>
                    {
                        foreach (var subscription in _serverManagement.GetOpcSubscriptions(OpcSettings.Name))
                        {
                            // This local copy gives each lambda its own subscription instead of
                            // the loop variable.
                            var source = subscription;
                            AddPlantStep(source.Name, () => source);
                        }
                    });
                    break;
            }
            // Steps run on a pool thread. Steps they add go to the back of the queue, so all nodes
            // are handled before their devices.
            Task.Factory.StartNew(RunSteps);
        }

        private void AddStep(string message, Action action)
        {
            lock (_steps) _steps.Enqueue(new AutorunStepToExecute { StepMessage = message, StepAction = action });
        }

        private void RunSteps()
        {
            while (true)
            {
                AutorunStepToExecute step;
                lock (_steps)
                {
                    // The loop ends only when the queue is empty, including steps added by steps
                    // that already ran.
                    if (_steps.Count == 0) break;
                    step = _steps.Dequeue();
                }
                Logger.Write(step.StepMessage);
                // A failed step is logged and skipped. Its child steps were never queued, and the
                // remaining steps still run.
                try
                {
                    step.StepAction();
                    Logger.Write("  Успешно");
                }
                catch (System.ServiceModel.FaultException<FieldDataServiceContract.OperationFault> fe)
                {
                    Logger.Write("  Ошибка: " + fe.Detail.Message);
                }
                catch (Exception ex)
                {
                    Logger.Write("  Ошибка: " + ex.Message);
                }
            }
            Logger.Write("Автонастройка завершена");
            // RunSteps is off the UI thread, so the button is re-enabled through the Dispatcher.
            Dispatcher.BeginInvoke(new Action(() => StartButton.IsEnabled = true));
        }

        private void AddNodeStep(NodeBase node, int startAddress, int stopAddress)
        {
            AddStep("Узел " + node.Name, () =>
            {
                var nodeId = _serverManagement.IfNodeExistGetId(node);
                // Guid.Empty means the node does not exist yet.
                if (nodeId == Guid.Empty)
                {
                    nodeId = _serverManagement.AddNode(node);
                    Logger.Write("  добавлен");
                }
                else Logger.Write("  найден");
                // The server id is stored on the node before device steps are queued, since they
                // add devices by node.Id.
                node.Id = nodeId;
                var tagList = _serverManagement.GetStandartTagListForPlantType(_template.PlantTemplateType);
                if (tagList == null) throw new Exception("Нет стандартной карты тегов для шаблона " + _template.TemplateName);
                // The cast keeps only the low byte, so address 256 becomes 0.
                for (var address = startAddress; address <= stopAddress; address++)
                    AddDeviceStep(node, (byte)address, tagList);
            });
        }

        private void AddDeviceStep(NodeBase node, byte address, TagListDescription tagList)
        {
            AddStep("Устройство " + address + " на узле " + node.Name, () =>
            {
                // A device that does not answer gets no plant.
                if (!_serverManagement.CheckDeviceExistence(node, address, tagList.Id))
                {
                    Logger.Write("  не отвечает");
                    return;
                }
                // Group requests are enabled only for the Segnetics template.
                _serverManagement.AddDevice(node.Id, new DeviceDescription { Address = address, SupportGroupRequest = _template.PlantTemplateType == PlantTemplateType.Segnetics }, tagList.Id);
                // The tag source is looked up when the plant step runs, after AddDevice. First
                // throws if the device is not found.
                AddPlantStep(_template.TemplateName + " " + node.Name + " #" + address, () => _serverManagement.GetModbus().Nodes
                    .First(added => added.Id == node.Id).DeviceDescriptions.First(device => device.Address == address));
            });
        }

        private void AddPlantStep(string plantName, Func<TagSource> getTagSource)
        {
            AddStep("Установка " + plantName, () =>
            {
                // The plant is created before anything else, so a later failure leaves it created
                // but unbound or not started.
                _serverManagement.CreatePlant(new AddPlantDescriptionForm { PlantName = plantName, SelectedPlantTemplateDescription = _template });
                var tagSource = getTagSource();
                // The first Bind attaches the source. The second maps tags by name using the
                // SvTags of the returned plant.
                var plant = _serverManagement.Bind(_serverManagement.GetPlantDescription(plantName), tagSource);
                List<BindedTag> other;
                var bindedTags = PanelHlp.CreateBindedTags(plant.SvTags, tagSource.Tags, out other);
                plant = _serverManagement.Bind(plant, PanelHlp.GetParameterBindings(bindedTags));
                // Unmatched tags are only counted in the log.
                if (other.Count > 0) Logger.Write("  не связано тегов: " + other.Count);
                plant = _serverManagement.Start(plant);
                Logger.Write("  " + plant.State);
            });
        }
    }

    /// <summary>
    /// Creates the wizard window shown for the given server connection.
    /// </summary>
    public static class WizardWindowFactory
    {
        public static Window Create(IFieldDataServerManagement serverManagement)
        {
            return new AutoSettingWindow(serverManagement);
        }
    }
}
