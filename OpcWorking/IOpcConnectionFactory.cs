/*
 * Contract for obtaining OPC DA server objects, by name or all available.
 */
using Opc.Da;

namespace OpcWorking
{
    public interface IOpcConnectionFactory
    {
        Opc.Da.Server GetConnection();
        Opc.Da.Server GetDaServer(string serverName);
        Opc.Da.Server[] GetAvailableDaServers();
    }
}
