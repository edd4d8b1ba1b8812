// Stand-in for the Opc.Da namespace of the OPC .NET API (see Opc.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Opc.Da
{
    public interface IServer
    {
        BrowseElement[] Browse(ItemIdentifier itemId, BrowseFilters filters, out BrowsePosition position);
    }

    public class BrowseFilters
    {
        public bool ReturnPropertyValues { get; set; }
        public bool ReturnAllProperties { get; set; }
    }

    public class BrowsePosition
    {
    }

    public class PropertyID
    {
        public int Code { get; set; }
        public XmlQualifiedName Name { get; set; }
    }

    public class ItemProperty
    {
        public PropertyID ID { get; set; }
        public object Value { get; set; }
    }

    public class BrowseElement
    {
        public string Name { get; set; }
        public string ItemName { get; set; }
        public string ItemPath { get; set; }
        public bool HasChildren { get; set; }
        public ItemProperty[] Properties { get; set; }
    }

    public class Item : ItemIdentifier
    {
        public Item(ItemIdentifier itemId) : base(itemId) { }
        public Type ReqType { get; set; }
        public int MaxAge { get; set; }
        public bool MaxAgeSpecified { get; set; }
        public bool Active { get; set; }
        public bool ActiveSpecified { get; set; }
        public float Deadband { get; set; }
        public bool DeadbandSpecified { get; set; }
        public int SamplingRate { get; set; }
        public bool SamplingRateSpecified { get; set; }
    }

    public struct Quality
    {
        private readonly bool _good;
        private Quality(bool good) { _good = good; }
        public static readonly Quality Good = new Quality(true);
        public static readonly Quality Bad = new Quality(false);
        public static bool operator ==(Quality a, Quality b) { return a._good == b._good; }
        public static bool operator !=(Quality a, Quality b) { return a._good != b._good; }
        public override bool Equals(object obj) { return obj is Quality && (Quality)obj == this; }
        public override int GetHashCode() { return _good.GetHashCode(); }
    }

    public class ItemValue : ItemIdentifier
    {
        public ItemValue() { }
        public ItemValue(ItemIdentifier itemId) : base(itemId) { }
        public object Value { get; set; }
        public DateTime Timestamp { get; set; }
        public Quality Quality { get; set; }
        public bool QualitySpecified { get; set; }
    }

    public class ItemValueResult : ItemValue
    {
    }

    public class SubscriptionState
    {
        public object ClientHandle { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public int UpdateRate { get; set; }
        public int KeepAlive { get; set; }
        public float Deadband { get; set; }
        public string Locale { get; set; }
    }

    [Flags]
    public enum ResultFilter
    {
        ItemName = 1,
        ItemPath = 2,
        ClientHandle = 4,
        ItemTime = 8
    }

    public delegate void ReadCompleteEventHandler(object requestHandle, ItemValueResult[] results);

    public delegate void DataChangedEventHandler(object subscriptionHandle, object requestHandle, ItemValueResult[] values);

    public interface ISubscription : IDisposable
    {
        event DataChangedEventHandler DataChanged;
        SubscriptionState GetState();
        void AddItems(Item[] items);
        void SetResultFilters(int filters);
    }

    /// <summary>
    /// A group of items of one simulated server: reads them and reports their changes.
    /// </summary>
    public class Subscription : ISubscription
    {
        private readonly SimulatedServer _server;
        private readonly SubscriptionState _state;
        private readonly List<Item> _items = new List<Item>();

        internal Subscription(SimulatedServer server, SubscriptionState state)
        {
            _server = server;
            _state = state;
        }

        public event DataChangedEventHandler DataChanged;
        public object ClientHandle { get { return _state.ClientHandle; } }
        public Item[] Items { get { lock (_items) return _items.ToArray(); } }
        public SubscriptionState GetState() { return _state; }
        /// <summary>
        /// Filters are ignored in this stub, so results always carry name, path, client handle and
        /// timestamp; the OPC .NET API returns only the fields the filters name.
        /// </summary>
        public void SetResultFilters(int filters) { }

        public void AddItems(Item[] items)
        {
            // One unknown name throws here and none of the items is added, where the OPC .NET API
            // adds the rest and returns a result per item with its error.
            var unknown = items.FirstOrDefault(item => !_server.Items.ContainsKey(item.ItemName));
            if (unknown != null) throw new ArgumentException("Unknown item: " + unknown.ItemName);
            lock (_items) _items.AddRange(items);
        }

        public void Read(Item[] items, object requestHandle, ReadCompleteEventHandler callback, out IRequest request)
        {
            // No request object is given here, unlike the OPC .NET API, whose asynchronous read
            // returns one that can cancel it.
            request = null;
            var results = items.Select(Result).ToArray();
            new Thread(() => callback(requestHandle, results)) { IsBackground = true }.Start();
        }

        internal void OnChanged(string itemName)
        {
            var handler = DataChanged;
            var changed = Items.Where(item => item.ItemName == itemName).Select(Result).ToArray();
            if (handler != null && changed.Length > 0) handler(_state.ClientHandle, null, changed);
        }

        private ItemValueResult Result(Item item)
        {
            var value = _server.Items[item.ItemName].Value;
            return new ItemValueResult
            {
                ItemName = item.ItemName, ItemPath = item.ItemPath, ClientHandle = item.ClientHandle,
                Value = value, Quality = value == null ? Quality.Bad : Quality.Good, QualitySpecified = true, Timestamp = DateTime.Now
            };
        }

        public void Dispose()
        {
            _server.Detach(this);
        }
    }

    /// <summary>
    /// A client's connection to a simulated OPC DA server.
    /// </summary>
    [Serializable]
    public class Server : Opc.Server, IServer
    {
        [NonSerialized] private SimulatedServer _server;
        [NonSerialized] private List<Subscription> _subscriptions = new List<Subscription>();

        public List<Subscription> Subscriptions { get { return _subscriptions; } }

        public override void Connect()
        {
            SimulatedServer server;
            if (!SimulatedServer.All.TryGetValue(Name ?? "", out server)) throw new InvalidOperationException("OPC server not found: " + Name);
            _server = server;
            _subscriptions = _subscriptions ?? new List<Subscription>();
            IsConnected = true;
        }

        public override void Disconnect()
        {
            foreach (var subscription in _subscriptions.ToArray()) CancelSubscription(subscription);
            IsConnected = false;
        }

        public ISubscription CreateSubscription(SubscriptionState state)
        {
            CheckConnected();
            var subscription = _server.Attach(new Subscription(_server, state));
            _subscriptions.Add(subscription);
            return subscription;
        }

        public void CancelSubscription(ISubscription subscription)
        {
            _subscriptions.Remove((Subscription)subscription);
            subscription.Dispose();
        }

        public IdentifiedResult[] Write(ItemValue[] values)
        {
            CheckConnected();
            return values.Select(value =>
            {
                var result = new IdentifiedResult(value) { ResultID = ResultID.S_OK };
                try
                {
                    _server.Write(value.ItemName, value.Value);
                }
                catch (Exception)
                {
                    result.ResultID = ResultID.E_FAIL;
                }
                return result;
            }).ToArray();
        }

        public BrowseElement[] Browse(ItemIdentifier itemId, BrowseFilters filters, out BrowsePosition position)
        {
            CheckConnected();
            position = null;
            return _server.Browse(itemId == null ? null : itemId.ItemName);
        }

        private void CheckConnected()
        {
            if (!IsConnected) throw new InvalidOperationException("OPC server is not connected: " + Name);
        }
    }
}
