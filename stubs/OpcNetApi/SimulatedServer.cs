// Part of the OPC .NET API stand-in: the simulated OPC DA servers, read from OpcServers.xml beside the assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Opc.Da
{
    internal class SimulatedItem
    {
        public string ItemName { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
        public List<SimulatedItem> Children { get; set; }
    }

    internal class SimulatedServer
    {
        private static readonly Lazy<Dictionary<string, SimulatedServer>> Servers = new Lazy<Dictionary<string, SimulatedServer>>(Load);
        private readonly List<SimulatedItem> _root;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public static Dictionary<string, SimulatedServer> All { get { return Servers.Value; } }

        public Dictionary<string, SimulatedItem> Items { get; private set; }

        private SimulatedServer(XElement server)
        {
            Items = new Dictionary<string, SimulatedItem>();
            _root = Children(server, null);
        }

        private static Dictionary<string, SimulatedServer> Load()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcServers.xml");
            return XDocument.Load(file).Root.Elements("Server").ToDictionary(s => (string)s.Attribute("Name"), s => new SimulatedServer(s));
        }

        private List<SimulatedItem> Children(XElement parent, string path)
        {
            return parent.Elements().Select(element =>
            {
                var name = (string)element.Attribute("Name");
                var item = new SimulatedItem { ItemName = path == null ? name : path + "." + name };
                if (element.Name == "Branch")
                    item.Children = Children(element, item.ItemName);
                else
                {
                    item.Type = Type.GetType("System." + (string)element.Attribute("Type"), true);
                    var value = (string)element.Attribute("Value");
                    item.Value = value == null ? null : Convert.ChangeType(value, item.Type, CultureInfo.InvariantCulture);
                    Items[item.ItemName] = item;
                }
                return item;
            }).ToList();
        }

        public BrowseElement[] Browse(string itemName)
        {
            var level = itemName == null ? _root : Find(_root, itemName).Children;
            return level.Select(item => new BrowseElement
            {
                Name = item.ItemName.Split('.').Last(),
                ItemName = item.ItemName,
                HasChildren = item.Children != null,
                Properties = item.Children != null ? new ItemProperty[0] : new[]
                {
                    new ItemProperty { ID = new PropertyID { Code = 1, Name = new XmlQualifiedName("dataType") }, Value = item.Type }
                }
            }).ToArray();
        }

        private static SimulatedItem Find(IEnumerable<SimulatedItem> level, string itemName)
        {
            foreach (var item in level)
            {
                if (item.ItemName == itemName) return item;
                if (item.Children != null && itemName.StartsWith(item.ItemName + ".")) return Find(item.Children, itemName);
            }
            throw new ArgumentException("Unknown branch: " + itemName);
        }

        public void Write(string itemName, object value)
        {
            var item = Items[itemName];
            Subscription[] subscriptions;
            lock (this)
            {
                item.Value = Convert.ChangeType(value, item.Type, CultureInfo.InvariantCulture);
                subscriptions = _subscriptions.ToArray();
            }
            foreach (var subscription in subscriptions) subscription.OnChanged(itemName);
        }

        public Subscription Attach(Subscription subscription)
        {
            lock (this) _subscriptions.Add(subscription);
            return subscription;
        }

        public void Detach(Subscription subscription)
        {
            lock (this) _subscriptions.Remove(subscription);
        }
    }
}
