using System;
using System.IO.Ports;

namespace Modbus
{
    /// <summary>
    /// Поток обмена с устройством
    /// </summary>
    public interface IStream : IDisposable
    {
        /// <summary>
        /// May return fewer bytes than requested, and 0 when nothing is available yet. ReadFully
        /// loops until count is reached.
        /// </summary>
        int Read(byte[] buffer, int offset, int count);
        int ReadByte();
        void Write(byte[] buffer, int offset, int count);
        /// <summary>
        /// In milliseconds. ReadFully falls back to 1000 when this is zero or negative.
        /// </summary>
        int ReadTimeOut { get; }
        void Close();
    }

    /// <summary>
    /// Последовательный порт
    /// </summary>
    public interface ISerialPort : IDisposable
    {
        void Open();
        void Close();
        void DiscardInBuffer();
        IStream BaseStream { get; }
        bool IsOpen { get; }
        event EventHandler<SerialDataReceivedEventArgs> DataReceived;
    }

    /// <summary>
    /// Соединение с устройством
    /// </summary>
    public interface IConnection : IDisposable
    {
        /// <summary>
        /// For TCP this call performs the connect itself.
        /// </summary>
        IStream GetStream();
    }

    public interface IConnectionFactory
    {
        IConnection GetConnection();
    }
}
