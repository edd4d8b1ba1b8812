/*
 * Adapts System.IO.Ports.SerialPort to ISerialPort by forwarding each call, so clients can run
 * against a substitute port. DataReceived events from the port are re-raised with this wrapper as
 * sender.
 */
using System;
using System.IO.Ports;

namespace Modbus
{
    public class SerialPortWrapper : ISerialPort
    {
        private SerialPort _serialPort;

        public SerialPortWrapper(SerialPort serialPort)
        {
            _serialPort = serialPort;
            _serialPort.DataReceived += (sender, args) => this.OnDataReceived(args);
        }

        public void Dispose()
        {
            if(_serialPort != null) _serialPort.Dispose();
        }

        public void Open()
        {
            _serialPort.Open();
        }

        public void DiscardInBuffer()
        {
            _serialPort.DiscardInBuffer();
        }

        public IStream BaseStream
        {
            // Each access wraps the port's stream in a new StreamWrapper; SerialPort only provides
            // BaseStream while open, so take it after Open.
            get { return new StreamWrapper(_serialPort.BaseStream); }
        }

        public bool IsOpen
        {
            get { return _serialPort.IsOpen; }
        }

        public void Close()
        {
            _serialPort.Close();
        }

        public event EventHandler<SerialDataReceivedEventArgs> DataReceived;

        protected virtual void OnDataReceived(SerialDataReceivedEventArgs e)
        {
            // Copying the delegate first avoids a race where the last handler unsubscribes between
            // the null check and the call.
            EventHandler<SerialDataReceivedEventArgs> handler = DataReceived;
            if (handler != null) handler(this, e);
        }
    }
}
