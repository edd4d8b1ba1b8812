/*
 * Creates one dispatcher per node by pairing an agent from the injected factory with a new timer
 * and the shared Modbus helper. Also provides an agent factory whose GetAgent resolves the client
 * by runtime type, as its base does.
 */
using System.Net.Sockets;
using Modbus;
using FieldDataServer.ManagementContract;
using Utils;

namespace ModbusWorking
{
    public class DefaultPortDispatcherFactory : IPortDispatcherFactory
    {
        private readonly IAgentFactory _agentFactory;
        private readonly IModbusHlp _modbusHlp;


        public DefaultPortDispatcherFactory(IAgentFactory agentFactory,
            IModbusHlp modbusHlp)
        {
            _agentFactory = agentFactory;
            _modbusHlp = modbusHlp;
        }

        public INodeDispatcher GetDispatcher(NodeBase node)
        {
            var agent = _agentFactory.GetAgent(node);
            // A new timer is created for every dispatcher, so nodes never share one.
            var timer = new TimerWrapper(1000);

            // The node's Id is copied onto the dispatcher.
            return new ModbusNodeDispatcher(agent, timer, _modbusHlp) { Id = node.Id };

        }
    }

    public class AgentWithLoggerProvider : DefaultAgentProvider
    {
       

        public override IAgent GetAgent(NodeBase nodeBase)
        {
            dynamic desc = nodeBase;

            var client = GetClient(desc);
            return new Agent(client);
        }

       
    }
}
