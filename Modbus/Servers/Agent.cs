/*
 * Serves one TCP client on its own background thread. Each loop reads a request through the owning
 * ServerTcp, parses it, runs it through the server's Processor and writes a reply that echoes the
 * request's session and unit ids. Any exception clears Connection, which ends the loop and closes
 * the stream and socket. ServerTcp's cleaning thread later calls Stop on agents in that state.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Modbus.Servers
{
    public class Agent : IDisposable
    {
        private TcpClient _client;
        public bool Connection { get; private set; }

        private readonly ServerTcp _serverTcp;

        private Thread _connectionThread;

        public Agent(TcpClient client, ServerTcp serverTcp)
        {
            _client = client;
            _client.ReceiveTimeout = 1000;
            _serverTcp = serverTcp;
        }

        public void Start()
        {
            Connection = true;

            _connectionThread = new Thread(ProcessConnection) { IsBackground = true };
            _connectionThread.Start();
            Console.WriteLine("+1");
        }

        private void ProcessConnection()
        {
            NetworkStream stream = _client.GetStream();
            // A read blocks for at most 1000 ms before the stream fails with a timeout.
            stream.ReadTimeout = 1000;
            StreamWrapper streamWrapper = new StreamWrapper(stream);
            while (Connection)
            {
                try
                {
                    ApplicationDataUnit request = _serverTcp.ReadRequest(streamWrapper);
                    Console.WriteLine("p");
                    RequestBase requestInst = _serverTcp.Parse(request);
                    ResponseBase response = _serverTcp.Processor.Process(requestInst);
                    var okAdu = new AduIp
                    {
                        SessionId = request.SessionId,
                        UnitId = request.UnitId,
                        Pdu = response.GetPdu()
                    };
                    var bytes = okAdu.GetBytes();
                    streamWrapper.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    Connection = false;
                }
            }
            if (streamWrapper != null)
                streamWrapper.Close();
            // The field is copied to a local because Stop and Dispose can set _client to null from
            // another thread between the check and the call.
            var client = _client;
            if (client != null)
                client.Close();
        }

        public void Stop()
        {
            Connection = false;
            // Closing the socket makes a blocked read on the worker thread fail, so the thread can
            // leave its loop within the one-second Join. Abort handles a thread still running
            // after that.
            _client.Close();
            _connectionThread.Join(1000);
            if (_connectionThread.IsAlive) _connectionThread.Abort();
            _connectionThread = null;
            _client = null;
            Console.WriteLine("-1");
        }

        public void Dispose()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
            if (_connectionThread != null)
            {
                _connectionThread.Abort();
                _connectionThread = null;
            }

            Console.WriteLine("-1");
        }
    }
}
