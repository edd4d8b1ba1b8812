/*
 * Adapts any System.IO.Stream to the IStream interface by passing each read, write, close and
 * dispose call to the wrapped stream unchanged, so helpers such as ReadFully can work over it.
 */
using System;
using System.IO.Ports;
using System.IO;

namespace Modbus
{
    public class StreamWrapper : IStream, IDisposable
    {
        private readonly Stream _stream;

        public StreamWrapper(Stream stream)
        {
            _stream = stream;
        }

        public void Dispose()
        {
            if (_stream != null)
            {
                _stream.Dispose();
            }

        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public int ReadByte()
        {
            return _stream.ReadByte();
        }


        public int ReadTimeOut
        {
            // Streams without timeout support throw InvalidOperationException from ReadTimeout,
            // and that exception reaches the caller.
            get { return _stream.ReadTimeout; }
        }

        public void Close()
        {
            _stream.Close();
        }
    }
}
