/*
 * Creates TCP connections for ClientTcp: each GetConnection returns a new wrapper around a fresh
 * TcpClient for the configured endpoint and timeout, and the wrapper connects only when its stream
 * is requested.
 */
using System.Net;
using System.Net.Sockets;

namespace Modbus
{
    public class TcpConnectionFactory : IConnectionFactory
    {
        public IPEndPoint IpEndPoint { get; set; }
        public int TimeOut { get; set; }

        public IConnection GetConnection()
        {
            return new TcpClientWrapper(this.IpEndPoint, this.TimeOut);
        }
    }

    public class TcpClientWrapper : IConnection
    {
        private TcpClient _tcpClient;
        private IPEndPoint _ipEndPoint;
        private int _timeOut;

        public TcpClientWrapper(IPEndPoint ipEndPoint, int timeOut)
        {
            this._tcpClient = new TcpClient();
            this._ipEndPoint = ipEndPoint;
            this._timeOut = timeOut;
        }

        public void Dispose()
        {
            // Nulling the client after Close makes a second Dispose do nothing.
            if (_tcpClient == null)
                return;
            _tcpClient.Close();
            _tcpClient = null;
        }

        public IStream GetStream()
        {
            // GetStream connects, so a second call on the same wrapper would try to connect again;
            // the timeouts, in milliseconds, govern later reads and writes.
            _tcpClient.Connect(_ipEndPoint);
            _tcpClient.SendTimeout = _timeOut;
            _tcpClient.ReceiveTimeout = _timeOut;
            NetworkStream stream = _tcpClient.GetStream();
            return new StreamWrapper(stream);
        }
    }
}
