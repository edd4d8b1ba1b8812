/*
 * Runs a Modbus TCP server on IpAddress and PortNumber. Start opens a listener and starts two
 * threads: a background thread that accepts clients and wraps each one in an Agent, and a
 * lowest-priority thread that once a second stops and removes agents whose Connection has dropped.
 * Both threads share the Agents list and lock it. Agents call back into ReadRequest, which reads a
 * fixed-size MBAP header and then the PDU whose size the header gives. Start must run before Stop,
 * because Stop uses the listener and the list that Start creates.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Modbus.Servers
{
    public class ServerTcp : ServerBase
    {
        private bool _onLine = false;

        private TcpListener _tcpListener;
        private Thread _listeningThread;
        private Thread _cleaningThread;
        private bool _cleaningInProcess;

        /// <summary>
        /// Номер порта
        /// </summary>
        public int PortNumber { get; set; }
        /// <summary>
        /// Ip адрес
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Агенты
        /// </summary>
        public List<Agent> Agents { get; private set; }


        /// <summary>
        /// Запускает сервер
        /// </summary>
        public override void Start()
        {
            // A second Start while the server is running returns without creating another listener
            // or more threads.
            if (_onLine) return;
            Agents = new List<Agent>();
            _tcpListener = new TcpListener(IPAddress.Parse(IpAddress), PortNumber);
            _tcpListener.Start();
            _onLine = true;
            _listeningThread = new Thread(Listening) { IsBackground = true };
            _listeningThread.Start();

            _cleaningInProcess = true;
            // This thread is not marked as a background thread, so it keeps the process alive
            // until Stop clears _cleaningInProcess.
            _cleaningThread = new Thread(Cleaning) { Priority = ThreadPriority.Lowest };
            _cleaningThread.Start();
        }

        private void Cleaning()
        {
            while (_cleaningInProcess)
            {
                List<Agent> disconnectedAgents = new List<Agent>();
                lock (Agents)
                {
                    foreach (var agent in Agents)
                    {
                        if (!agent.Connection) disconnectedAgents.Add(agent);
                    }
                }
                // Agents are stopped outside the lock because each Stop can block for up to a
                // second on Join, which would otherwise hold up Listening when it adds new
                // clients.
                foreach (var agent in disconnectedAgents)
                {
                    agent.Stop();
                }
                lock (Agents)
                {
                    foreach (var agent in disconnectedAgents) Agents.Remove(agent);
                }


                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Ожидание подключения клиентов
        /// </summary>
        private void Listening()
        {
            while (_onLine)
            {
                TcpClient client;
                try
                {
                    client = _tcpListener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    // Stop calls _tcpListener.Stop, which makes a blocked AcceptTcpClient throw
                    // SocketException; breaking here lets the listening thread end.
                    break;
                }

                var agent = new Agent(client, this);
                lock (Agents)
                {
                    Agents.Add(agent);
                }
                agent.Start();
            }
        }

        /// <summary>
        /// Останавливает сервер
        /// </summary>
        public override void Stop()
        {
            // This flag is cleared before the listener stops, so Listening leaves its loop instead
            // of calling AcceptTcpClient again.
            _onLine = false;
            _tcpListener.Stop();

            StopThread(_listeningThread);
            _listeningThread = null;

            _tcpListener = null;

            _cleaningInProcess = false;
            StopThread(_cleaningThread);
            _cleaningThread = null;

            // Listening and Cleaning have already been joined or aborted above, which is why this
            // loop walks Agents without taking its lock.
            foreach (var agent in Agents)
            {
                agent.Stop();
            }
            Agents.Clear();
            Agents = null;
        }

        /// <summary>
        /// Останавливает застопоривающийся поток
        /// </summary>
        /// <param name="thread">Поток</param>
        private void StopThread(Thread thread)
        {
            thread.Join(1000);
            if (thread.IsAlive) thread.Abort();
        }

        /// <summary>
        /// Считывает запрос из потока
        /// </summary>
        /// <param name="stream"></param>
        /// <returns>PDU запрос</returns>
        public override ApplicationDataUnit ReadRequest(IStream stream)
        {
            var mbapHeader = GetMbapHeader(stream);

            byte[] pdu = GetPdu(stream, mbapHeader);

            // UnitId comes from the header's Address field, and SessionId is kept so that Agent
            // can echo it in the reply.
            return new AduIp
            {
                UnitId = mbapHeader.Address,
                SessionId = mbapHeader.SessionId,
                Pdu = pdu
            };
        }

        private static byte[] GetPdu(IStream stream, AduIp.MbapHeader mbap)
        {
            // The MBAP length field counts the unit id byte plus the PDU, so one is subtracted. A
            // length of 6 gives a 5-byte PDU, while 0 or 1 throws DataLengthException.
            int length = mbap.MessageLength - 1;
            if (length < 1)
                throw new DataLengthException("Длина пакета в заголовке MBAP не соответствует ожиданию") { ActualLength = length };
            return StreamHlp.Read(stream, length);
        }



        private static AduIp.MbapHeader GetMbapHeader(IStream stream)
        {
            byte[] bytes = StreamHlp.Read(stream, AduIp.MbapHeader.MbapLength);
            return new AduIp.MbapHeader(bytes);
        }
    }
}
