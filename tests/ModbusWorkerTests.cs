using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using FieldDataServer.Common;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using Modbus.Servers;
using ModbusDevice;
using ModbusWorking;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A Modbus TCP device stand-in on a free loopback port, and a ModbusWorker with a node and a Segnetics device on it.
    /// </summary>
    public sealed class ModbusFixture : IDisposable
    {
        public static readonly Guid SegneticsList = Guid.Parse("{C93BE425-0C6F-4EEA-8704-CB6EA624308E}");
        /// <summary>
        /// Unit 1 matches the Address = 1 that the tests use.
        /// </summary>
        public MemoryDevice Device { get; } = new MemoryDevice(1);
        public ServerTcp Server { get; }
        public int Port { get; } = TestHlp.FreePort();

        public ModbusFixture()
        {
            Server = new ServerTcp { IpAddress = "127.0.0.1", PortNumber = Port, Processor = new RequestProcessor(new IDevice[] { Device }) };
            Server.Start();
            // 21.5f is 0x41AC0000. Its low word 0x0000 goes to 40993 and its high word 0x41AC to
            // 40994.
            SetInput(40993, BitConverter.GetBytes(21.5f));
            SetInput(40972, BitConverter.GetBytes((short)58));
            Device.DiscreteInputs[14336] = true;
        }

        /// <summary>
        /// Little-endian byte pairs, low word at the lower address. An odd trailing byte is
        /// dropped.
        /// </summary>
        public void SetInput(ushort address, byte[] littleEndian)
        {
            for (var i = 0; i < littleEndian.Length / 2; i++)
                Device.InputRegisters[address + i] = BitConverter.ToUInt16(littleEndian, i * 2);
        }

        public float HoldingSingle(ushort address)
        {
            // Same word order as SetInput: low word at address, high word at address + 1.
            return BitConverter.ToSingle(BitConverter.GetBytes(Device.HoldingRegisters[address] | (uint)Device.HoldingRegisters[address + 1] << 16), 0);
        }

        public TcpNodeDescription Node()
        {
            // Bytes 127,0,0,1 read as a little-endian uint give 0x0100007F. Each call returns a
            // new node with no Id.
            return new TcpNodeDescription { Address = BitConverter.ToUInt32(new byte[] { 127, 0, 0, 1 }, 0), Port = Port, Timeout = 1000, DeviceDescriptions = new DeviceDescription[0] };
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    public class ModbusWorkerTests : IClassFixture<ModbusFixture>
    {
        private readonly ModbusFixture _fx;

        public ModbusWorkerTests(ModbusFixture fx)
        {
            _fx = fx;
        }

        [Fact]
        public void DeviceOnTcpNodeIsReadWrittenAndPolled()
        {
            var worker = new ModbusWorker(new NodeBase[0]);
            var nodeId = worker.AddNode(_fx.Node());
            Assert.Equal(nodeId, worker.IfNodeExistGetId(_fx.Node()));
            // The same endpoint cannot be added twice.
            Assert.Throws<FaultException<OperationFault>>(() => worker.AddNode(_fx.Node()));
            var idNode = _fx.Node();
            idNode.Id = Guid.NewGuid();
            var idFault = Assert.Throws<FaultException<IdValueError>>(() => worker.AddNode(idNode));
            // Round-trips the fault through a SOAP 1.1 message to show that its IdValueError
            // detail keeps the Id.
            var sent = Message.CreateMessage(MessageVersion.Soap11, idFault.CreateMessageFault(), "AddNode");
            Assert.Equal(idNode.Id, MessageFault.CreateFault(sent, int.MaxValue).GetDetail<IdValueError>().Id);

            Assert.True(worker.CheckDeviceExistence(_fx.Node(), 1, ModbusFixture.SegneticsList));
            Assert.False(worker.CheckDeviceExistence(_fx.Node(), 7, ModbusFixture.SegneticsList));

            worker.AddDevice(nodeId, new DeviceDescription { Name = "Pixel", Address = 1, SupportGroupRequest = true }, ModbusFixture.SegneticsList);
            var device = worker.GetAllDevices().Single();
            Assert.True(worker.IsDeviceAlreadyAdded(nodeId, new DeviceDescription { Address = 1 }));

            var values = worker.ReadDeviceStr(device.Id).ToDictionary(v => v.Name);
            Assert.Equal("21.5", values["SCo_t_(наружная)"].Value);
            Assert.Equal("58", values["SCo_Код (Состояние)"].Value);
            Assert.Equal("True", values["SCo_Зима/~Лето"].Value);
            Assert.Equal(QualityEnum.Good, values["SCo_t_(наружная)"].Quality);

            var setPoint = device.TagDescriptions.Single(t => t.Name == "SCi_Уставка_t");
            worker.Write(new ModbusTagValue<float> { DescriptionId = setPoint.Id, Value = 23.25f }, device);
            Assert.Equal(23.25f, _fx.HoldingSingle(41984));

            Assert.True(worker.Start(device));
            // Changed after Start, so a cached 61 can only come from polling.
            _fx.SetInput(40972, BitConverter.GetBytes((short)61));
            Dictionary<Guid, TagValueBase> cached;
            var state = device.TagDescriptions.Single(t => t.Name == "SCo_Код (Состояние)");
            // Waits up to 100 × 100 ms for the cache to show 61.
            for (var i = 0; i < 100 && (!worker.TryReadFromCache(device, out cached) || !cached[state.Id].ValueBase.Equals((short)61)); i++)
                Thread.Sleep(100);
            Assert.True(worker.TryReadFromCache(device, out cached));
            Assert.Equal((short)61, cached[state.Id].ValueBase);
            worker.Stop(device);
            // Stopping drops the device's cache.
            Assert.False(worker.TryReadFromCache(device, out cached));
            worker.Dispose();
        }

        [Fact]
        public void OwenTagMapsGiveEachRegisterOneTagAndStringValuesCompare()
        {
            var worker = new ModbusWorker(new NodeBase[0]);
            foreach (var tagList in worker.GetStandartTagLists().Skip(1))
            {
                var holding = worker.GetStandartTagMap(tagList).Where(t => t.ModbusRegion == ModbusRegionEnum.HoldingRegisters && t.ValueType == "UInt16").ToArray();
                // The PWM period tags take registers 291–296, and no two UInt16 holding tags share
                // a register.
                Assert.Equal(Enumerable.Range(291, 6), holding.Where(t => t.Name.StartsWith("Период ШИМ")).Select(t => (int)t.StartAddress));
                Assert.Equal(holding.Length, holding.Select(t => t.StartAddress).Distinct().Count());
            }

            // Two fresh values of one type are equal. A value with different contents is not.
            Assert.True(ModbusTagValueBase.GetTagValue("String[8]").Equals(ModbusTagValueBase.GetTagValue("String[8]")));
            Assert.False(ModbusTagValueBase.GetTagValue("String[8]").Equals(new ModbusTagValue<string> { Value = "ТРМ133" }));
        }
    }
}
