/*
 * Supplies a connected OPC DA server, reusing a binary-serialized copy from a per-user config file
 * when one exists. Otherwise it finds the server by name among locally enumerated COM DA 2.0
 * servers, connects, and browses its whole address tree recursively. It then subscribes to every
 * leaf tag and saves the result to the file. Failures during creation yield null rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc;
using Opc.Da;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace OpcWorking
{
    public class OpcConnectionFactory : IOpcConnectionFactory
    {
        string fileName = "DefaultConnection.cfg";

        string ConfigFileName
        {
            get
            {
                // For example, this resolves to
                // LocalApplicationData\FieldDataService\DefaultConnection.cfg under the current
                // user's profile.
                var daFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(daFolder, "FieldDataService", fileName);
            }
        }

        public Opc.Da.Server GetConnection()
        {
            // Once the file exists, its load result is returned even when that result is null;
            // creation is attempted only when no file is present.
            if (FileExist()) return LoadConfig();
            var server = CreateConnection();
            if (server != null) SaveConfig(server);
            return server;
        }

        public static OpcConnectionFactory GetDefaultOpcConnectionFactory()
        {
            return new OpcConnectionFactory();
        }

        private bool FileExist()
        {
            var fileInfo = new FileInfo(ConfigFileName);
            return fileInfo.Exists;
        }

        private Opc.Da.Server LoadConfig()
        {
            Opc.Da.Server server;
            using (Stream stream = new FileStream(ConfigFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // This reads back the whole server object, including its subscriptions, as written
                // by SaveConfig.
                server = (Opc.Da.Server) new BinaryFormatter().Deserialize(stream);
            }
            server.Connect();
            return !server.IsConnected ? null : server;
        }

        private Opc.Da.Server CreateConnection()
        {
            Opc.Da.Server server = null;
            try
            {
                // GetDaServer throws when no server has this exact name; the catch below turns
                // that into a null result.
                server = GetDaServer("Lectus.OPC.1");
                server.Connect();
                if (!server.IsConnected) throw new Exception("Server connection fails");
                // A null start position browses from the root, so the list holds every leaf tag in
                // the server.
                var items = Browse(server, null);
                var subscription = server.CreateSubscription(OpcHelper.DefaultSubscriptionState("Набор №1"));
                // The subscription gets a fixed name and the defaults from OpcHelper.
                if (subscription == null) throw new Exception();
                var itemsToAdd = GetItems(items);
                // A server with no leaf tags is treated as a failure.
                if (itemsToAdd.Length == 0) throw new Exception("There is no items for subscription");
                subscription.AddItems(itemsToAdd);
                return server;
            }
            catch (Exception)
            {
                // Any failure after lookup disconnects and disposes the partly built server, so
                // callers never receive a half-configured instance.
                if (server != null) Close(server);
                return null;
            }
        }

        private void SaveConfig(Opc.Da.Server config)
        {
            if (config == null) return;
            var fileName = ConfigFileName;
            var dir = Path.GetDirectoryName(fileName);
            // The directory is created first because a FileStream cannot create missing folders.
            if (dir!= null && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Create overwrites any existing file.
            using (Stream stream = new FileStream(ConfigFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(stream, config);
            }
        }

        private void Close(Opc.Server server)
        {
            if (server.IsConnected) {
                server.Disconnect();
            }
            server.Dispose();
        }

        private Item[] GetItems(IEnumerable<BrowseElement> browseElements)
        {
            // Each leaf becomes an item identified by its path and name alone.
            return browseElements.Select(be => new ItemIdentifier(be.ItemPath, be.ItemName))
                                .Select(itemId => new Item(itemId)).
                                ToArray();
        }

        public List<BrowseElement> Browse(IServer server, FieldDataServer.ManagementContract.OpcTagId itemId)
        {
            BrowsePosition position;
            var browseElements = server.Browse(itemId == null?null : new ItemIdentifier(itemId.Path, itemId.Name), new BrowseFilters(), out position);
            // Leaves are kept as they are, and each branch is browsed recursively. The result is a
            // flat list of leaves: the top level's leaves first, then each branch's leaves in
            // order.
            var simpleElements = browseElements.Where(be => !be.HasChildren).ToList();
            foreach (var browseElement in browseElements.Where(be => be.HasChildren))
            {
                var tagId = new FieldDataServer.ManagementContract.OpcTagId {Name = browseElement.ItemName, Path = browseElement.ItemPath};
                var children = Browse(server, tagId);
                simpleElements.AddRange(children);
            }
            return simpleElements;
        }

        public Opc.Da.Server[] GetAvailableDaServers()
        {
            using (var discovery = GetDiscovery())
            {
                // The enumerator is disposed once the list is built, and each result is cast to a
                // DA server.
                return discovery.GetAvailableServers(Opc.Specification.COM_DA_20, null, null).Cast<Opc.Da.Server>().ToArray();
            }
        }

        public Opc.Da.Server GetDaServer(string serverName)
        {
            // First throws InvalidOperationException if no name matches.
            return GetAvailableDaServers().First(server => server.Name == serverName);
        }

        IDiscovery GetDiscovery()
        {
            return new OpcCom.ServerEnumerator();
        }
    }
}
