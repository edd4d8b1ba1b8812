/*
 * Second wizard step: for each COM port node in the server's Modbus configuration, it probes
 * addresses 1 to DevicesNumber and registers the devices that respond. It then reads every
 * registered device's tags into DeviceTagValues and builds a two-level port/device model for the
 * panel. Work runs these stages in a fixed order: probing and reloading ComPorts, reading tags,
 * showing the first cached tag set, and then building the model. Selecting a node later swaps
 * SelectedDeviceTags to that device's cached values. Each path through Work ends in exactly one
 * OnFinished call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace ManagementPanel.WizardModbus.Steps
{
    /// <summary>
    /// One node of the panel's selection view: either a port with its devices in Content, or a
    /// device whose Content is left null.
    /// </summary>
    public class ComPortVisualModel
    {
        #region Public members

        public string Name { get; set; }
        public Guid Id { get; set; }
        public ComPortVisualModel[] Content { get; set; }

        #endregion

        #region Equals

        /// <summary>
        /// Contents count as equal when both are null, or when both are non-null and hold equal
        /// elements in order; one null and one non-null makes them unequal. SequenceEqual goes back
        /// through this Equals for nested nodes.
        /// </summary>
        protected bool Equals(ComPortVisualModel other)
        {
            var isContentEqual = Content == null && other.Content == null;
            if ((Content != null) && (other.Content != null))
                isContentEqual = Content.SequenceEqual(other.Content);

            return string.Equals(Name, other.Name) && Id.Equals(other.Id) && isContentEqual;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ComPortVisualModel)obj);
        }

        /// <summary>
        /// Only Content's length goes into the hash, not its elements. This stays consistent with
        /// Equals, because equal sequences have equal lengths. Example: a port with three devices
        /// mixes in 3, and a device node mixes in 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Content != null ? Content.Length : 0);
                return hashCode;
            }
        }

        #endregion
    }

    public class StepSearchDevices : ManagementPanel.Wizard.Step
    {
        #region Xml properties

        public static readonly DependencyProperty ComPortsProperty =
            DependencyProperty.Register("ComPorts", typeof(ObservableCollection<ComPortDescription>),
                                             typeof(StepSearchDevices), new PropertyMetadata());

        /// <summary>
        /// The metadata default is one collection shared by every instance that never sets the
        /// property; the constructor assigns a fresh collection, so each step has its own.
        /// </summary>
        public static readonly DependencyProperty SelectedDeviceTagsProperty =
            DependencyProperty.Register("SelectedDeviceTags", typeof(ObservableCollection<ITagValue>),
                                             typeof(StepSearchDevices), new PropertyMetadata(new ObservableCollection<ITagValue>()));

        /// <summary>
        /// Upper bound of the probe range; the constructor sets it to 10, so addresses 1 to 10 are
        /// tried on each port.
        /// </summary>
        public static readonly DependencyProperty DevicesNumberProperty =
            DependencyProperty.Register("DevicesNumber", typeof(int), typeof(StepSearchDevices), new PropertyMetadata());

        /// <summary>
        /// Maps a device Id to the tag values last read from that device; ReadComPortDevices fills
        /// it and SelectedItemChanged reads it.
        /// </summary>
        public static readonly DependencyProperty DeviceTagValuesProperty =
            DependencyProperty.Register("DeviceTagValues", typeof(Dictionary<Guid, ObservableCollection<ITagValue>>),
                                             typeof(StepSearchDevices), new PropertyMetadata(new Dictionary<Guid, ObservableCollection<ITagValue>>()));

        public ObservableCollection<ComPortDescription> ComPorts
        {
            get { return (ObservableCollection<ComPortDescription>)GetValue(ComPortsProperty); }
            set { SetValue(ComPortsProperty, value); }
        }

        /// <summary>
        /// A plain property rather than a dependency property; the same instance is kept and
        /// refilled, so views see updates through the collection's own change notifications.
        /// </summary>
        public ObservableCollection<ComPortVisualModel> ComPortVisualModels { get; set; }

        ComPortVisualModel _selectedItem;
        /// <summary>
        /// Raises a named change notification itself, because this property is not backed by a
        /// dependency property.
        /// </summary>
        public ComPortVisualModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<ITagValue> SelectedDeviceTags
        {
            get { return (ObservableCollection<ITagValue>)GetValue(SelectedDeviceTagsProperty); }
            set { SetValue(SelectedDeviceTagsProperty, value); }
        }

        public int DevicesNumber
        {
            get { return (int)GetValue(DevicesNumberProperty); }
            set { SetValue(DevicesNumberProperty, value); }
        }

        public Dictionary<Guid, ObservableCollection<ITagValue>> DeviceTagValues
        {
            get { return (Dictionary<Guid, ObservableCollection<ITagValue>>)GetValue(DeviceTagValuesProperty); }
            set { SetValue(DeviceTagValuesProperty, value); }
        }

        #endregion


        #region CTOR

        public StepSearchDevices(IFieldDataServerManagement serverManagement)
        {
            _serverManagement = serverManagement;
            ComPorts = new ObservableCollection<ComPortDescription>();
            ComPortVisualModels = new ObservableCollection<ComPortVisualModel>();
            SelectedDeviceTags = new ObservableCollection<ITagValue>();
            DeviceTagValues = new Dictionary<Guid, ObservableCollection<ITagValue>>();
            DevicesNumber = 10;
        }

        #endregion


        #region IStep members

        public override void PrepareStep()
        {
            // Reports readiness at once with an empty message, since this step needs no
            // preparation.
            OnPrepared(new ManagementPanel.Wizard.PreparedEventArgs { Message = string.Empty });
        }

        public override void Work()
        {
            try
            {
                // The order matters: ReadDevices and GetComPortsVisualModel both iterate ComPorts,
                // and SearchDevices reloads that list from the server.
                SearchDevices();
                ReadDevices();
                // The guard is needed because First throws on an empty dictionary; when no device
                // was read, SelectedDeviceTags keeps its previous collection.
                if (DeviceTagValues.Count != 0) SelectedDeviceTags = DeviceTagValues.First().Value;
                GetComPortsVisualModel();
            }
            catch (FaultException<OperationFault> ex)
            {
                // As in the port step, a fault's Detail message takes precedence over the generic
                // exception text.
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = ex.Detail.Message });
                return;
            }
            catch (Exception ex)
            {
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = ex.Message });
                return;
            }

            // Success needs at least one port node; finding zero devices on the existing ports
            // still counts as success.
            if (ComPorts.Count == 0)
            {
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = "Не найдено ни одного COM-порта" });
                return;
            }

            OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = false });
        }

        #endregion

        #region Events

        /// <summary>
        /// The current tags are kept when the Id has no entry, for example for a port node, because
        /// only device Ids are stored as keys.
        /// </summary>
        public void SelectedItemChanged(ComPortVisualModel selectedValue)
        {
            if (DeviceTagValues.ContainsKey(selectedValue.Id))
                SelectedDeviceTags = DeviceTagValues[selectedValue.Id];
        }
        #endregion

        #region Methods

        /// <summary>
        /// Составляет первичный список устройств
        /// </summary>
        private void SearchDevices()
        {
            // Refresh runs after probing, so the descriptions in ComPorts are fetched after all
            // AddDevice calls have been made.
            SearchDevicesForAllComPorts();
            Refresh();
        }

        private void SearchDevicesForAllComPorts()
        {
            // The configuration is fetched once here; CheckAndAddDevice inspects these port
            // descriptions for addresses that are already known.
            IEnumerable<ComPortDescription> comPorts = _serverManagement.GetModbus()
                                                                        .Nodes.OfType<ComPortDescription>();
            foreach (ComPortDescription comPort in comPorts)
                SearchComPortDevices(comPort);
        }

        private void Refresh()
        {
            // Cleared and refilled rather than replaced, so bindings to this collection instance
            // see the new contents.
            ComPorts.Clear();
            IEnumerable<ComPortDescription> comPorts = _serverManagement.GetModbus()
                                                                        .Nodes.OfType<ComPortDescription>();
            foreach (ComPortDescription comPort in comPorts)
            {
                ComPorts.Add(comPort);
            }
        }

        private void SearchComPortDevices(ComPortDescription comPort)
        {
            // Addresses are 1-based and inclusive: with DevicesNumber 10, addresses 1 through 10
            // are probed and address 0 never is.
            for (int deviceAddress = 1; deviceAddress <= DevicesNumber; deviceAddress++)
            {
                CheckAndAddDevice(comPort, deviceAddress);
            }
        }

        private void CheckAndAddDevice(ComPortDescription comPort, int deviceAddress)
        {
            //Устройство уже добавлено
            if (comPort.DeviceDescriptions.Any(added => added.Address == deviceAddress)) return;
            // Addresses already on this port's description were skipped above, so rerunning Work
            // neither probes nor adds them again. The byte cast is unchecked, so a DevicesNumber
            // above 255 would wrap, with 256 becoming 0.
            var deviceExists = _serverManagement.CheckDeviceExistence(comPort, (byte)deviceAddress);
            if (deviceExists)
            {
                // Only addresses that respond become devices, and each new device is marked as
                // supporting group requests.
                var newDevice = new DeviceDescription { Address = (byte)deviceAddress, SupportGroupRequest = true };
                _serverManagement.AddDevice(comPort.Id, newDevice, true);
            }
        }

        private void GetComPortsVisualModel()
        {
            // Rebuilt from scratch on every Work, so ports or devices that no longer exist on the
            // server do not stay in the view.
            ComPortVisualModels.Clear();

            foreach (ComPortDescription comPort in ComPorts)
            {
                var newComPort = new ComPortVisualModel
                {
                    Name = comPort.PortName,
                    Id = comPort.Id,
                    Content = GetContent(comPort.DeviceDescriptions)
                };

                ComPortVisualModels.Add(newComPort);
            }
        }

        /// <summary>
        /// Device nodes carry only Name and Id; their Content stays null, so they have no children
        /// and compare as equal on contents.
        /// </summary>
        private ComPortVisualModel[] GetContent(DeviceDescription[] deviceDescriptions)
        {
            return deviceDescriptions
                        .Select(deviceDescription => new ComPortVisualModel
                                                         {
                                                             Name = deviceDescription.Name,
                                                             Id = deviceDescription.Id
                                                         }).ToArray();
        }

        private void ReadDevices()
        {
            // Runs over the reloaded ComPorts, so every registered device is read, including
            // devices found in earlier runs.
            foreach (ComPortDescription comPort in ComPorts)
                ReadComPortDevices(comPort);
        }

        private void ReadComPortDevices(ComPortDescription comPort)
        {
            DeviceDescription[] devices = comPort.DeviceDescriptions;
            foreach (DeviceDescription device in devices)
            {
                // AsBase turns each read tag into the ITagValue type that the cached collection
                // holds.
                var readValues = _serverManagement.ReadDeviceStr(device.Id)
                                                    .Select(tag => tag.AsBase())
                                                    .ToArray();
                // Assigning through the indexer replaces an earlier reading for the same device
                // instead of throwing on a duplicate key, so repeated Work runs refresh the cache.
                DeviceTagValues[device.Id] = new ObservableCollection<ITagValue>(readValues);
            }
        }
        #endregion

        /// <summary>
        /// Set once in the constructor and used by every server call in this step.
        /// </summary>
        IFieldDataServerManagement _serverManagement;
    }
}
