// Stand-in for a Modbus device: an in-memory register bank (coils, discrete inputs,
// holding and input registers) served by the project's own ServerTcp.
using System;
using System.Linq;
using Modbus.Servers;

namespace ModbusDevice
{
    /// <summary>
    /// Устройство Modbus с областями памяти в ОЗУ
    /// </summary>
    public class MemoryDevice : IDevice
    {
        public MemoryDevice(byte unitId)
        {
            UnitId = unitId;
        }

        public byte UnitId { get; private set; }
        public bool[] Coils { get; } = new bool[ushort.MaxValue + 1];
        public bool[] DiscreteInputs { get; } = new bool[ushort.MaxValue + 1];
        public ushort[] HoldingRegisters { get; } = new ushort[ushort.MaxValue + 1];
        public ushort[] InputRegisters { get; } = new ushort[ushort.MaxValue + 1];

        public bool[] ReadCoils(ushort startAddress, ushort quantity) { return Read(Coils, startAddress, quantity); }
        public bool[] ReadDiscreteInputs(ushort startAddress, ushort quantity) { return Read(DiscreteInputs, startAddress, quantity); }
        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity) { return Read(HoldingRegisters, startAddress, quantity); }
        public ushort[] ReadInputRegisters(ushort startAddress, ushort quantity) { return Read(InputRegisters, startAddress, quantity); }

        public void WriteMultipleCoils(ushort startAddress, bool[] values) { lock (this) values.CopyTo(Coils, startAddress); }
        public void WriteMultipleRegisters(ushort startAddress, ushort[] values) { lock (this) values.CopyTo(HoldingRegisters, startAddress); }

        public bool WriteSingleCoil(ushort address, bool value) { lock (this) return Coils[address] = value; }
        public ushort WriteSingleRegister(ushort address, ushort value) { lock (this) return HoldingRegisters[address] = value; }

        private T[] Read<T>(T[] region, ushort startAddress, ushort quantity)
        {
            lock (this) return region.Skip(startAddress).Take(quantity).ToArray();
        }
    }
}
