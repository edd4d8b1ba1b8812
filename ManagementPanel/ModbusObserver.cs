/*
 * Presents the server's Modbus configuration as a navigable tree: nodes, then devices, then tags,
 * under a synthetic root whose Id is Guid.Empty. Update fetches a snapshot, and Browse flattens it
 * into an id-to-item map and a child-to-parent map. UpdateSelectedItem then moves the selection if
 * its item is gone. Finally RootItems is rebuilt as the breadcrumb of ancestors and ChildItems as
 * the direct children of the selection. The nested commands read the selection, ask the data
 * provider for input, call the service and call Update, and their enabled state follows
 * SelectedItem through a value-change listener.
 */
using FieldDataServer.ManagementContract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;

namespace ManagementPanel
{
    public class ModbusObserver : DependencyObject
    {
        private readonly IModbusManagement _serverManagement;
        private readonly IModbusObserverDataProvider _dataProvider;

        /// <summary>
        /// Holds the ancestors of the selected item, from the root downward, without the item
        /// itself. UpdateRootItems assigns a new collection instance each time there is a
        /// selection, so a binding has to follow this property rather than keep the old collection.
        /// </summary>
        public ObservableCollection<ModbusItem> RootItems
        {
            get { return (ObservableCollection<ModbusItem>) GetValue(RootItemsProperty); }
            set { SetValue(RootItemsProperty, value); }
        }

        public static readonly DependencyProperty RootItemsProperty = DependencyProperty.Register("RootItems",
            typeof(ObservableCollection<ModbusItem>),
            typeof(ModbusObserver), new PropertyMetadata(null));

        /// <summary>
        /// Holds the direct children of the selected item. It is cleared and refilled in place and
        /// never replaced after construction.
        /// </summary>
        public ObservableCollection<ModbusItem> ChildItems
        {
            get { return (ObservableCollection<ModbusItem>) GetValue(ChildItemsProperty); }
            set { SetValue(ChildItemsProperty, value); }
        }

        public static readonly DependencyProperty ChildItemsProperty = DependencyProperty.Register("ChildItems",
            typeof(ObservableCollection<ModbusItem>),
            typeof(ModbusObserver), new PropertyMetadata(null));

        /// <summary>
        /// Stays null until the first Update, which selects the root. Every change raises
        /// CanExecuteChanged on all six commands through SelectionCommandBase.
        /// </summary>
        public ModbusItem SelectedItem
        {
            get { return (ModbusItem) GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof(ModbusItem),
            typeof(ModbusObserver), new PropertyMetadata(null));


        public AddPortCommand AddPort { get; private set; }
        public AddTcpPortCommand AddTcpPort { get; private set; }
        public AddDeviceCommand AddDevice { get; private set; }
        public AddTagCommand AddTag { get; private set; }
        public AddStandartTagsCommand AddStandartTags { get; private set; }
        public ReadDeviceCommand ReadDevice { get; private set; }

        /// <summary>
        /// The data provider stays null here. All dialogs and error reporting go through the
        /// provider, so the commands and the error path need the two-argument constructor.
        /// </summary>
        public ModbusObserver(IModbusManagement serverManagement) : this(serverManagement, null)
        {
        }
        /// <summary>
        /// Maps each Id in the current snapshot to its wrapper, including the root under
        /// Guid.Empty. Browse clears and refills it.
        /// </summary>
        private Dictionary<Guid, ModbusItem> _idToItem = new Dictionary<Guid, ModbusItem>();

        /// <summary>
        /// Maps each non-root Id in the current snapshot to its parent's Id; nodes map to
        /// Guid.Empty. Sibling order in ChildItems and in the index logic comes from enumerating
        /// this dictionary.
        /// </summary>
        private Dictionary<Guid, Guid> _childToParent = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Copy of the previous snapshot's parent map. UpdateSelectedItem reads it only to find
        /// where a vanished selection used to sit.
        /// </summary>
        private Dictionary<Guid, Guid> _childToParentOld = new Dictionary<Guid, Guid>();

        public ModbusObserver(IModbusManagement serverManagement, IModbusObserverDataProvider dataProvider)
        {
            _serverManagement = serverManagement;
            _dataProvider = dataProvider;
            RootItems = new ObservableCollection<ModbusItem>();
            ChildItems = new ObservableCollection<ModbusItem>();

            // Each command's base constructor subscribes to SelectedItem changes on this instance,
            // so the commands are created after the dependency properties are usable.
            AddPort = new AddPortCommand(this);
            AddTcpPort = new AddTcpPortCommand(this);
            AddDevice = new AddDeviceCommand(this);
            AddTag = new AddTagCommand(this);
            AddStandartTags = new AddStandartTagsCommand(this);
            ReadDevice = new ReadDeviceCommand(this);
        }

        /// <summary>
        /// Shows an exception in the provider's error dialog and swallows it, so the caller goes on
        /// as if the action had finished. Any steps after the throw are skipped.
        /// </summary>
        private void ExecuteWithLogging(Action action)
        {
            try
            {
                action();
            }
            catch (FaultException<FieldDataServiceContract.OperationFault> exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Detail.Message});
            }
            catch (Exception exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Message});
            }
        }

        /// <summary>
        /// Rebuilds both lists from the maps already loaded. It does not contact the server or
        /// repair a selection that is missing from the current snapshot.
        /// </summary>
        public void UpdateSelectionChanged()
        {
            UpdateRootItems();
            UpdateChildItems();
        }

        public void Update()
        {
            // The order is required. Browse must run first, because UpdateSelectedItem compares
            // the new map with the saved old one. UpdateSelectedItem must run before the two list
            // rebuilds, because they walk the selection's Ids in the new maps and would throw
            // KeyNotFoundException on a deleted item.
            ExecuteWithLogging(() =>
            {
                var modbus = _serverManagement.GetModbus();
                Browse(modbus);
                UpdateSelectedItem();
                UpdateRootItems();
                UpdateChildItems();
            });
        }

        private void Browse(ModbusDescription modbus)
        {
            // The old parent map is copied before clearing, because it is the only record of where
            // a deleted selection sat. On the first call this copy is empty.
            _childToParentOld = new Dictionary<Guid, Guid>(_childToParent);
            _idToItem.Clear();
            _childToParent.Clear();
            // The root wrapper has a null Item. AddPort and AddTcpPort rely on that null Item to
            // recognise the root.
            var rootItem = new ModbusItem {Id = Guid.Empty, Name = "Root", Item = null};
            _idToItem.Add(Guid.Empty, rootItem);
            var nodes = modbus.Nodes;
            // Nodes, DeviceDescriptions and TagDescriptions must be non-null for these loops. A
            // repeated Id anywhere in the tree, or a Guid.Empty Id, makes Dictionary.Add throw
            // ArgumentException. In that case the maps hold a partial snapshot and the rest of
            // Update is skipped.
            foreach (var node in nodes)
            {
                var item = new ModbusItem {Id = node.Id, Name = node.Name, Item = node};
                _idToItem.Add(item.Id, item);
                _childToParent.Add(item.Id, Guid.Empty);
                var deviceDescriptions = node.DeviceDescriptions;
                foreach (var deviceDescription in deviceDescriptions)
                {
                    var deviceItem = new ModbusItem {Id = deviceDescription.Id, Name = deviceDescription.Name, Item = deviceDescription};
                    _idToItem.Add(deviceItem.Id, deviceItem);
                    _childToParent.Add(deviceItem.Id, item.Id);
                    var tagDescriptions = deviceDescription.TagDescriptions;
                    foreach (var tagDescription in tagDescriptions)
                    {
                        var tagItem = new ModbusItem
                        {
                            Id = tagDescription.Id,
                            Name = tagDescription.Name,
                            Item = tagDescription
                        };
                        _idToItem.Add(tagItem.Id, tagItem);
                        _childToParent.Add(tagItem.Id, deviceItem.Id);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the child's position among the siblings that share its parent in the given map,
        /// in enumeration order. For example, siblings D1, D2 and D3 with childId D2 give 1. The
        /// childId must be a key in the map, or the indexer throws.
        /// </summary>
        private int GetChildIndex(Dictionary<Guid, Guid> childToParent, Guid childId)
        {
            var parentId = childToParent[childId];
            var childList = childToParent.Where(pair => pair.Value == parentId).Select(pair => pair.Key).ToList();
            return childList.IndexOf(childId);
        }


        /// <summary>
        /// If the selected Id still exists, the method returns and the old wrapper object, with its
        /// old Item, stays selected. A null selection or the root is left as is.
        /// </summary>
        public void UpdateSelectedItem()
        {
            if (SelectedItem == null || SelectedItem.Id == Guid.Empty)
                return;

            var id = SelectedItem.Id;

            if (_idToItem.ContainsKey(id))
                return;

            // The selected Id must have been in the previous snapshot, or this lookup throws
            // KeyNotFoundException, which Update's error path then reports.
            var parentIdOld = _childToParentOld[id];

            // When the old parent still exists, the same sibling position is selected, clamped to
            // the last child. For example, with old children T1, T2 and T3 and T3 selected (index
            // 2), deleting T3 leaves T1 and T2, so the index is clamped to 1 and T2 is selected.
            // With no children left, the parent itself is selected.
            if (_idToItem.ContainsKey(parentIdOld))
            {
                var childList = _childToParent.Where(pair => pair.Value == parentIdOld).Select(pair => pair.Key).ToList();
                if (childList.Count == 0)
                {
                    SelectedItem = _idToItem[parentIdOld];
                }
                else
                {
                    var childIndex = GetChildIndex(_childToParentOld, id);
                    var childItemIndex = childIndex <= childList.Count - 1 ? childIndex : childList.Count - 1;
                    SelectedItem = _idToItem[childList[childItemIndex]];
                }

                return;
            }
            // Otherwise the walk climbs the old parent chain until an ancestor exists in the new
            // map. It stops at the root at the latest, because Browse always re-adds Guid.Empty.
            // For example, a selected tag whose node was deleted walks tag, device, node and
            // selects the root.
            while(true)
            {
                id = parentIdOld;
                parentIdOld = _childToParentOld[id];

                if (_idToItem.ContainsKey(parentIdOld))
                {
                    SelectedItem = _idToItem[parentIdOld];
                    return;
                }
            }
        }


        /// <summary>
        /// Walks parents from the selection up to the root, collecting each one, and then reverses
        /// the list. For a tag T under device D under node P, it collects D, P and Root, which
        /// becomes Root, P, D. Selecting the root gives an empty list. A null selection is set to
        /// the root, and the list stays empty on that call.
        /// </summary>
        private void UpdateRootItems()
        {
            RootItems.Clear();

            if (SelectedItem == null)
            {
                SelectedItem = _idToItem[Guid.Empty];
            }
            else
            {
                var id = SelectedItem.Id;
                while (id != Guid.Empty)
                {
                    var parent = _childToParent[id];
                    RootItems.Add(_idToItem[parent]);
                    id = parent;
                }

                // Assigns a new collection to the dependency property; Clear emptied the previous
                // instance first.
                RootItems = new ObservableCollection<ModbusItem>(RootItems.Reverse());
            }
        }


        /// <summary>
        /// Scans the whole parent map for entries whose parent is the selected Id. A null selection
        /// lists the top-level nodes, and a tag lists nothing.
        /// </summary>
        private void UpdateChildItems()
        {
            ChildItems.Clear();
            var parentId = SelectedItem == null ? Guid.Empty : SelectedItem.Id;

            var childItems = this._childToParent.Where(pair => pair.Value == parentId).Select(pair => pair.Key);

            foreach (var childItem in childItems)
            {
                ChildItems.Add(_idToItem[childItem]);
            }
        }

        /// <summary>
        /// Each selection triggers a full server fetch and rebuild, not just a redraw from the
        /// cached maps.
        /// </summary>
        public void SelectionChanged(ModbusItem selectedItem)
        {
            SelectedItem = selectedItem;
            Update();
        }

        /// <summary>
        /// Overrides the base check, which rejects a null Item, so this command is enabled only on
        /// the root, the one wrapper Browse builds with no Item. A null provider result means the
        /// user cancelled: nothing is added, but the tree is still refreshed.
        /// </summary>
        public class AddPortCommand : SelectionCommandBase<object>
        {
            public AddPortCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            protected override void Execute()
            {
                var systemComPorts = ModbusObserver._serverManagement.GetSystemComPorts();
                var comPortDescription = ModbusObserver._dataProvider.GetComPort(systemComPorts);
                if (comPortDescription != null)
                    ModbusObserver._serverManagement.AddNode(comPortDescription);
                ModbusObserver.Update();
            }

            public override bool CanExecute(object parameter)
            {
                return ModbusObserver.SelectedItem != null && ModbusObserver.SelectedItem.Item == null;
            }
        }

        /// <summary>
        /// Enabled only on the root, like AddPort. A null result from the TCP dialog skips AddNode,
        /// but Update still runs.
        /// </summary>
        public class AddTcpPortCommand : SelectionCommandBase<object>
        {
            public AddTcpPortCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            protected override void Execute()
            {
                var tcpNodeDescription = ModbusObserver._dataProvider.GetTcpNode();
                if (tcpNodeDescription != null)
                    ModbusObserver._serverManagement.AddNode(tcpNodeDescription);
                ModbusObserver.Update();
            }

            public override bool CanExecute(object parameter)
            {
                return ModbusObserver.SelectedItem != null && ModbusObserver.SelectedItem.Item == null;
            }
        }

        /// <summary>
        /// The generic argument NodeBase enables this command only when the selected Item is a
        /// NodeBase or a subclass of it. The new device is added under the selected Id.
        /// </summary>
        public class AddDeviceCommand : SelectionCommandBase<NodeBase>
        {
            public AddDeviceCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            /// <summary>
            /// Two choices offered to the user that differ only in SupportGroupRequest. The
            /// DeviceType field carries the user-facing explanation text for each mode.
            /// </summary>
            private static readonly DeviceTypeDescription[] DeviceTypes =
            {
                new DeviceTypeDescription
                {
                    DeviceType =
                        "Поддержка групповых запросов оптимизирует время обращения к контроллеру. Не поддерживается контроллерами фирмы ОВЕН.",
                    SupportGroupRequest = true
                },
                new DeviceTypeDescription
                {
                    DeviceType =
                        "Режим для контроллеров, не поддерживающих групповой запрос, например, контроллеров фирмы ОВЕН.",
                    SupportGroupRequest = false
                }
            };

            protected override void Execute()
            {
                var deviceDescription = ModbusObserver._dataProvider.GetDevice(DeviceTypes);
                if (deviceDescription != null)
                    ModbusObserver._serverManagement.AddDevice(ModbusObserver.SelectedItem.Id, deviceDescription);
                ModbusObserver.Update();
            }
        }

        /// <summary>
        /// Enabled only when the selected Item is a DeviceDescription or a subclass. The tag is
        /// added under the selected device's Id.
        /// </summary>
        public class AddTagCommand : SelectionCommandBase<DeviceDescription>
        {
            public AddTagCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            protected override void Execute()
            {
                var tagDescription = ModbusObserver._dataProvider.GetTag();
                if (tagDescription != null)
                    ModbusObserver._serverManagement.AddTag(ModbusObserver.SelectedItem.Id, tagDescription);
                ModbusObserver.Update();
            }
        }

        /// <summary>
        /// Enabled on devices. The user picks one of the server's standard tag lists, and only that
        /// list's Id is sent to the server.
        /// </summary>
        public class AddStandartTagsCommand : SelectionCommandBase<DeviceDescription>
        {
            public AddStandartTagsCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            protected override void Execute()
            {
                var tagLists = ModbusObserver._serverManagement.GetStandartTagLists();
                var tagList = ModbusObserver._dataProvider.SelectTagList(tagLists);
                if (tagList != null)
                {
                    ModbusObserver._serverManagement.AddStandartTagMap(ModbusObserver.SelectedItem.Id, tagList.Id);
                }
                ModbusObserver.Update();
            }
        }

        /// <summary>
        /// Reads the selected device's current values and shows them without calling Update. Each
        /// value is converted with AsBase and cast to ITagValue, and a failed cast is reported
        /// through ExecuteWithLogging.
        /// </summary>
        public class ReadDeviceCommand : SelectionCommandBase<DeviceDescription>
        {
            public ReadDeviceCommand(ModbusObserver modbusObserver) : base(modbusObserver)
            {
            }

            protected override void Execute()
            {
                if (ModbusObserver.SelectedItem == null)
                    return;
                var modbusTagValues = ModbusObserver._serverManagement.ReadDeviceStr(ModbusObserver.SelectedItem.Id);
                var modbusTagValueBases =
                    modbusTagValues.Select(tag => tag.AsBase()).Cast<ITagValue>().ToArray();
                ModbusObserver._dataProvider.ShowTagValueDialog(modbusTagValueBases);
            }
        }

        /// <summary>
        /// T is the Item type a command applies to. Commands bound in WPF re-query CanExecute
        /// because this class raises CanExecuteChanged whenever SelectedItem changes on the owning
        /// observer.
        /// </summary>
        public abstract class SelectionCommandBase<T> : ICommand
        {
            protected readonly ModbusObserver ModbusObserver;

            protected abstract void Execute();

            protected SelectionCommandBase(ModbusObserver modbusObserver)
            {
                ModbusObserver = modbusObserver;
                // The listener is registered for this specific observer instance and this
                // dependency property only.
                var descriptor = DependencyPropertyDescriptor.FromProperty(SelectedItemProperty, typeof (ModbusObserver));
                descriptor.AddValueChanged(ModbusObserver, SelectionChanged);
            }

            protected void SelectionChanged(object sender, EventArgs e)
            {
                var handler = CanExecuteChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            /// <summary>
            /// Ignores the command parameter and runs the derived Execute under the shared error
            /// reporting.
            /// </summary>
            public void Execute(object parameter)
            {
                ModbusObserver.ExecuteWithLogging(Execute);
            }

            /// <summary>
            /// Accepts an Item whose runtime type is exactly T or derives from it. The root, with
            /// its null Item, is always rejected here.
            /// </summary>
            public virtual bool CanExecute(object parameter)
            {
                if (ModbusObserver.SelectedItem == null || ModbusObserver.SelectedItem.Item == null)
                    return false;
                var itemType = ModbusObserver.SelectedItem.Item.GetType();
                return itemType.IsSubclassOf(typeof (T)) || itemType == typeof (T);
            }

            public event EventHandler CanExecuteChanged;
        }

        private void OnOperationException(ExceptionArgs e)
        {
            _dataProvider.ShowErrorDialog(e.Message);
        }
    }
}
