using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Modbus;
using Modbus.Servers;
using Xunit;

// Mono's configuration and WCF set-up are not safe to run from parallel tests
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestHlp
    {
        /// <summary>
        /// Asks the OS for an unused loopback port by binding to port 0, then releases it so the
        /// caller can bind the same number.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener must be stopped before returning, or the caller's own bind on this port
            // would fail.
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// A device stand-in that counts the reads it answers.
    /// </summary>
    public class CountingDevice : IDevice
    {
        private readonly ModbusDevice.MemoryDevice _memory;
        /// <summary>
        /// Only reads are counted, and writes pass straight through. Interlocked keeps the count
        /// exact when requests are answered concurrently.
        /// </summary>
        public int Reads;

        public CountingDevice(byte unitId) { _memory = new ModbusDevice.MemoryDevice(unitId); }
        public byte UnitId { get { return _memory.UnitId; } }
        public bool[] ReadCoils(ushort startAddress, ushort quantity) { Interlocked.Increment(ref Reads); return _memory.ReadCoils(startAddress, quantity); }
        public bool[] ReadDiscreteInputs(ushort startAddress, ushort quantity) { Interlocked.Increment(ref Reads); return _memory.ReadDiscreteInputs(startAddress, quantity); }
        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity) { Interlocked.Increment(ref Reads); return _memory.ReadHoldingRegisters(startAddress, quantity); }
        public ushort[] ReadInputRegisters(ushort startAddress, ushort quantity) { Interlocked.Increment(ref Reads); return _memory.ReadInputRegisters(startAddress, quantity); }
        public void WriteMultipleCoils(ushort startAddress, bool[] values) { _memory.WriteMultipleCoils(startAddress, values); }
        public void WriteMultipleRegisters(ushort startAddress, ushort[] values) { _memory.WriteMultipleRegisters(startAddress, values); }
        public bool WriteSingleCoil(ushort address, bool value) { return _memory.WriteSingleCoil(address, value); }
        public ushort WriteSingleRegister(ushort address, ushort value) { return _memory.WriteSingleRegister(address, value); }
    }

    /// <summary>
    /// Two ends of a serial line in memory: what one end writes, the other reads, and its DataReceived is raised.
    /// </summary>
    public class LoopSerialPort : ISerialPort, IStream
    {
        private readonly BlockingCollection<byte> _input = new BlockingCollection<byte>();
        public LoopSerialPort Other { get; private set; }

        /// <summary>
        /// Each end's Other points at its partner, so whatever one end writes lands in the other
        /// end's queue.
        /// </summary>
        public static LoopSerialPort[] Pair()
        {
            var a = new LoopSerialPort();
            var b = new LoopSerialPort { Other = a };
            a.Other = b;
            return new[] { a, b };
        }

        public event EventHandler<SerialDataReceivedEventArgs> DataReceived;
        public bool IsOpen { get; private set; }
        public IStream BaseStream { get { return this; } }
        public int ReadTimeOut { get { return 300; } }
        public void Open() { IsOpen = true; }
        public void Close() { IsOpen = false; }
        public void Dispose() { }
        /// <summary>
        /// Drains the queue without blocking, leaving it empty.
        /// </summary>
        public void DiscardInBuffer() { byte b; while (_input.TryTake(out b)) { } }

        public void Write(byte[] buffer, int offset, int count)
        {
            // All bytes are queued before DataReceived is raised, so a handler sees the whole
            // write at once. Handlers get null event args.
            foreach (var b in buffer.Skip(offset).Take(count)) Other._input.Add(b);
            var handler = Other.DataReceived;
            if (handler != null) handler(Other, null);
        }

        public int ReadByte()
        {
            byte b;
            // Blocks up to ReadTimeOut (300 ms) for one byte and throws TimeoutException if none
            // arrives.
            if (!_input.TryTake(out b, ReadTimeOut)) throw new TimeoutException();
            return b;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // Waits up to 50 ms for the first byte only, then takes whatever is already queued
            // without waiting. It returns 0 if nothing came within 50 ms.
            var n = 0;
            byte b;
            while (n < count && _input.TryTake(out b, n == 0 ? 50 : 0)) buffer[offset + n++] = b;
            return n;
        }
    }
}
