using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    public class DefaultAgentProvider : IAgentFactory
    {
       
        public virtual IAgent GetAgent(NodeBase nodeBase)
        {
            dynamic desc = nodeBase;
            Modbus.ClientBase client = GetClient(desc);
            var agent = new Agent(client);
            return agent;
        }

       protected Modbus.ClientBase GetClient(TcpNodeDescription tcpNodeDescription) 
        {
            var connFact = new Modbus.TcpConnectionFactory
            {
                IpEndPoint = new IPEndPoint(new IPAddress(tcpNodeDescription.Address), tcpNodeDescription.Port),
                TimeOut = tcpNodeDescription.Timeout
            };

            var client = new Modbus.ClientTcp
            {
                ConnectionFactory = connFact
            };

            return client;
        }

        protected Modbus.ClientBase GetClient(ComPortDescription comPortDescription)
        {

            var serialPort = new System.IO.Ports.SerialPort
            {
                PortName = comPortDescription.PortName,
                BaudRate = comPortDescription.BoudRate,
                DataBits = comPortDescription.DataBits,
                StopBits = sb[comPortDescription.StopBits],
                Parity = p[comPortDescription.Parity],
                WriteTimeout = comPortDescription.WriteTimeout,
                ReadTimeout = comPortDescription.WriteTimeout,
            };

            var sp = new Modbus.SerialPortWrapper(serialPort);

            var client = new Modbus.ClientRtu
            {
                SerialPort = sp
            };

            return client;
        }

        private Dictionary<StopBits, System.IO.Ports.StopBits> sb = new Dictionary<StopBits, System.IO.Ports.StopBits>
        { 
            { StopBits.None, System.IO.Ports.StopBits.None },
            { StopBits.One, System.IO.Ports.StopBits.One },
            { StopBits.OnePointFive, System.IO.Ports.StopBits.OnePointFive },
            { StopBits.Two, System.IO.Ports.StopBits.Two } 
        };

        private Dictionary<Parity, System.IO.Ports.Parity> p = new Dictionary<Parity, System.IO.Ports.Parity>
        { 
            { Parity.None, System.IO.Ports.Parity.None },
            { Parity.Even, System.IO.Ports.Parity.Even },
            { Parity.Odd, System.IO.Ports.Parity.Odd },
            { Parity.Mark, System.IO.Ports.Parity.Mark }
        };
    }
}
