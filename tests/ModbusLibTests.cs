using System.Linq;
using System.Net;
using Modbus;
using Modbus.Servers;
using ModbusDevice;
using Utils;
using Xunit;

namespace Tests
{
    public class ModbusLibTests
    {
        [Fact]
        public void CrcIsModbusLowByteFirst()
        {
            // For 01 03 0000 000A the CRC is 0xCDC5. It is sent low byte first, as C5 CD.
            Assert.Equal(new byte[] { 0xC5, 0xCD }, BitHlp.GetCrc(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A }));
        }

        [Fact]
        public void TcpMasterReadsAndWritesSlave()
        {
            var device = new MemoryDevice(5);
            var port = TestHlp.FreePort();
            var server = new ServerTcp { IpAddress = "127.0.0.1", PortNumber = port, Processor = new RequestProcessor(new IDevice[] { device }) };
            server.Start();
            try
            {
                var client = new ClientTcp { ConnectionFactory = new TcpConnectionFactory { IpEndPoint = new IPEndPoint(IPAddress.Loopback, port), TimeOut = 1000 } };

                var written = client.Serve(new WriteMultipleRegistersRequest { UnitId = 5, StartAddress = 10, Values = new ushort[] { 0x12, 7, 8 } });
                Assert.False(written.HasError);
                Assert.Equal(5, written.UnitId);
                client.Serve(new WriteMultipleCoilsRequest { UnitId = 5, StartAddress = 3, Values = new[] { true, false, true } });
                // The result is (0x12 AND 0xF2) OR (0x25 AND NOT 0xF2) = 0x12 OR 0x05 = 0x17.
                client.Serve(new MaskWriteRegisterRequest { UnitId = 5, Address = 10, AndMask = 0xF2, OrMask = 0x25 });
                Assert.Equal(0x17, device.HoldingRegisters[10]);

                var regs = (ReadHoldingRegistersResponse)client.Serve(new ReadHoldingRegistersRequest { UnitId = 5, StartAddress = 10, Quantity = 3 });
                Assert.Equal(new ushort[] { 0x17, 7, 8 }, regs.Values);
                var coils = (ReadCoilsResponse)client.Serve(new ReadCoilsRequest { UnitId = 5, StartAddress = 3, Quantity = 3 });
                Assert.Equal(new[] { true, false, true }, coils.Values);

                // The write range (20–21) and the read range (11–12) do not overlap, so this shows
                // no order between the write and the read.
                var rw = (ReadWriteMultipleRegistersResponse)client.Serve(new ReadWriteMultipleRegistersRequest
                    { UnitId = 5, WriteAddress = 20, WriteValues = new ushort[] { 1, 2 }, ReadAddress = 11, ReadQuantity = 2 });
                Assert.Equal(new ushort[] { 7, 8 }, rw.Values);
                Assert.Equal(new ushort[] { 1, 2 }, device.HoldingRegisters.Skip(20).Take(2));

                // An unknown unit comes back as an error response, not as an exception.
                var unknownUnit = client.Serve(new ReadHoldingRegistersRequest { UnitId = 9, StartAddress = 0, Quantity = 1 });
                Assert.True(unknownUnit.HasError);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TcpMasterSkipsAStaleReplyAndComparesRegisterValues()
        {
            // Two ends of one line: bytes written on one end are read on the other.
            var line = LoopSerialPort.Pair();
            // A stale reply with session 4 is queued ahead of the matching reply. The client must
            // skip it and return the one with session 5.
            var stale = new AduIp { SessionId = 4, UnitId = 5, Pdu = new byte[] { 3, 2, 0, 1 } }.GetBytes();
            var fresh = new AduIp { SessionId = 5, UnitId = 5, Pdu = new byte[] { 3, 2, 0, 2 } }.GetBytes();
            line[1].Write(stale, 0, stale.Length);
            line[1].Write(fresh, 0, fresh.Length);
            var reply = new ClientTcp().Serve(new AduIp { SessionId = 5, UnitId = 5, Pdu = new byte[] { 3, 0, 10, 0, 1 } }, line[0]);
            Assert.Equal(5, reply.SessionId);
            Assert.Equal(new byte[] { 3, 2, 0, 2 }, reply.Pdu);

            var rw = new ReadWriteMultipleRegistersResponse { UnitId = 5, Values = new ushort[] { 7, 8 } };
            // Responses compare by contents, not by reference.
            Assert.Equal(rw, new ReadWriteMultipleRegistersResponse { UnitId = 5, Values = new ushort[] { 7, 8 } });
            Assert.NotEqual(rw, new ReadWriteMultipleRegistersResponse { UnitId = 5, Values = new ushort[] { 7, 9 } });
        }

        [Fact]
        public void RtuMasterReadsAndWritesSlaveAndRejectsBadCrc()
        {
            var line = LoopSerialPort.Pair();
            var device = new MemoryDevice(3);
            var server = new ServerRtu { SerialPort = line[1], Processor = new RequestProcessor(new IDevice[] { device }) };
            server.Start();
            var client = new ClientRtu { SerialPort = line[0] };

            var written = client.Serve(new WriteSingleRegisterRequest { UnitId = 3, RegisterAddress = 4, Value = 0xBEEF });
            Assert.False(written.HasError);
            client.Serve(new WriteSingleCoilRequest { UnitId = 3, OutputAddress = 2, Value = true });
            Assert.True(device.Coils[2]);
            var regs = (ReadHoldingRegistersResponse)client.Serve(new ReadHoldingRegistersRequest { UnitId = 3, StartAddress = 4, Quantity = 1 });
            Assert.Equal(new ushort[] { 0xBEEF }, regs.Values);

            var bad = new AduRtu { UnitId = 3, Pdu = new byte[] { 3, 0, 4, 0, 1 } }.GetBytes();
            // Corrupts the CRC. The server sends nothing, so the read times out.
            bad[bad.Length - 1] ^= 0xFF;
            line[0].Open();
            line[0].Write(bad, 0, bad.Length);
            Assert.Throws<System.TimeoutException>(() => line[0].ReadByte());

            // An unknown function code also draws no reply on the line.
            var unknownFunction = new AduRtu { UnitId = 3, Pdu = new byte[] { 0x42, 0, 0 } }.GetBytes();
            line[0].Write(unknownFunction, 0, unknownFunction.Length);
            Assert.Throws<System.TimeoutException>(() => line[0].ReadByte());
            server.Stop();
        }
    }
}
