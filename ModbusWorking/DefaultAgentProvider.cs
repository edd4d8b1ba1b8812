/*
 * Builds a Modbus agent for a node description and chooses the transport by the node's runtime
 * type. A TcpNodeDescription gets a TCP client, and a ComPortDescription gets an RTU client over a
 * serial port. The contract's stop-bit and parity values are translated to their System.IO.Ports
 * counterparts through two lookup tables.
 */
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
            // Casting to dynamic makes the GetClient overload be chosen at run time from the
            // node's actual type. A node of any other type fails with a runtime binder exception.
            dynamic desc = nodeBase;
            Modbus.ClientBase client = GetClient(desc);
            return new Agent(client);
        }

       protected Modbus.ClientBase GetClient(TcpNodeDescription tcpNodeDescription) 
        {
            // The connection factory holds only the endpoint and timeout taken from the
            // description.
            var connectionFactory = new Modbus.TcpConnectionFactory
            {
                IpEndPoint = new IPEndPoint(new IPAddress(tcpNodeDescription.Address), tcpNodeDescription.Port),
                TimeOut = tcpNodeDescription.Timeout
            };

            return new Modbus.ClientTcp
            {
                ConnectionFactory = connectionFactory
            };
        }

        protected Modbus.ClientBase GetClient(ComPortDescription comPortDescription)
        {

            // Stop bits and parity are looked up in the tables below; a value absent from a table
            // throws KeyNotFoundException.
            var serialPort = new System.IO.Ports.SerialPort
            {
                PortName = comPortDescription.PortName,
                BaudRate = comPortDescription.BoudRate,
                DataBits = comPortDescription.DataBits,
                StopBits = _stopBits[comPortDescription.StopBits],
                Parity = _parities[comPortDescription.Parity],
                WriteTimeout = comPortDescription.WriteTimeout,
                ReadTimeout = comPortDescription.WriteTimeout,
            };

            var sp = new Modbus.SerialPortWrapper(serialPort);

            return new Modbus.ClientRtu
            {
                SerialPort = sp
            };
        }

        /// <summary>
        /// Maps each contract stop-bit value one to one onto the serial-port enum of the same name.
        /// </summary>
        private Dictionary<StopBits, System.IO.Ports.StopBits> _stopBits = new Dictionary<StopBits, System.IO.Ports.StopBits>
        { 
            { StopBits.None, System.IO.Ports.StopBits.None },
            { StopBits.One, System.IO.Ports.StopBits.One },
            { StopBits.OnePointFive, System.IO.Ports.StopBits.OnePointFive },
            { StopBits.Two, System.IO.Ports.StopBits.Two } 
        };

        private Dictionary<Parity, System.IO.Ports.Parity> _parities = new Dictionary<Parity, System.IO.Ports.Parity>
        { 
            { Parity.None, System.IO.Ports.Parity.None },
            { Parity.Even, System.IO.Ports.Parity.Even },
            { Parity.Odd, System.IO.Ports.Parity.Odd },
            { Parity.Mark, System.IO.Ports.Parity.Mark }
        };
    }
}
