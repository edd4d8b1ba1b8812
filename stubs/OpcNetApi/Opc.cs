// Stand-in for the OPC Foundation's OPC .NET API (OpcNetApi.dll, OpcNetApi.Com.dll): only the types and
// members that OpcWorking calls, over OPC DA servers simulated in process (SimulatedServer.cs, OpcServers.xml).
using System;
using System.Linq;

namespace Opc
{
    public class Specification
    {
        public static readonly Specification COM_DA_20 = new Specification();
    }

    public class ConnectData
    {
    }

    public interface IRequest
    {
    }

    public interface IDiscovery : IDisposable
    {
        Server[] GetAvailableServers(Specification specification, string host, ConnectData connectData);
    }

    [Serializable]
    public class ItemIdentifier
    {
        public ItemIdentifier() { }
        public ItemIdentifier(string itemName) { ItemName = itemName; }
        public ItemIdentifier(string itemPath, string itemName) { ItemPath = itemPath; ItemName = itemName; }
        public ItemIdentifier(ItemIdentifier source) : this(source.ItemPath, source.ItemName) { ClientHandle = source.ClientHandle; }

        public string ItemName { get; set; }
        public string ItemPath { get; set; }
        public object ClientHandle { get; set; }
        public object ServerHandle { get; set; }
    }

    /// <summary>
    /// The result code of one item of a request.
    /// </summary>
    [Serializable]
    public struct ResultID
    {
        public static readonly ResultID S_OK = new ResultID("S_OK");
        public static readonly ResultID E_FAIL = new ResultID("E_FAIL");
        private readonly string _name;
        private ResultID(string name) { _name = name; }
        public bool Failed() { return _name != S_OK._name; }
        public override string ToString() { return _name; }
    }

    [Serializable]
    public class IdentifiedResult : ItemIdentifier
    {
        public IdentifiedResult(ItemIdentifier item) : base(item) { }
        public ResultID ResultID { get; set; }
    }

    [Serializable]
    public abstract class Server : IDisposable
    {
        public string Name { get; set; }
        public bool IsConnected { get; protected set; }
        public abstract void Connect();
        public abstract void Disconnect();

        public void Dispose()
        {
            if (IsConnected) Disconnect();
        }
    }
}

namespace OpcCom
{
    /// <summary>
    /// Lists the simulated servers as unconnected Opc.Da.Server objects.
    /// </summary>
    public class ServerEnumerator : Opc.IDiscovery
    {
        /// <summary>
        /// Specification, host and connect data are ignored and every simulated server is listed,
        /// where the OPC .NET API asks the given host for its registered servers.
        /// </summary>
        public Opc.Server[] GetAvailableServers(Opc.Specification specification, string host, Opc.ConnectData connectData)
        {
            return Opc.Da.SimulatedServer.All.Keys.Select(name => (Opc.Server)new Opc.Da.Server { Name = name }).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
