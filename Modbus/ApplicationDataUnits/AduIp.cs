/*
 * Builds the Modbus TCP frame for an ADU: GetBytes fills an MbapHeader from the ADU's session id,
 * unit id and PDU length, then appends the PDU after the header's bytes. MbapHeader also works the
 * other way, parsing the first seven bytes of a received frame, which ClientTcp uses to learn how
 * many PDU bytes follow.
 */
using System.Collections.Generic;
using Utils;

namespace Modbus
{
    public class AduIp : ApplicationDataUnit
    {
        public override byte[] GetBytes()
        {
            List<byte> packet = new List<byte>();
            // The length counts the unit id byte that closes the header plus the PDU, so a 5-byte
            // PDU gives a length of 6.
            MbapHeader mbap = new MbapHeader
            {
                SessionId = this.SessionId,
                MessageLength = (ushort) (this.Pdu.Length + 1),
                Address = this.UnitId
            };
            packet.AddRange(mbap.GetBytes());
            packet.AddRange(this.Pdu);
            return packet.ToArray();
        }

        public class MbapHeader
        {
            /// <summary>
            /// Two bytes each for session id, protocol id and length, then one address byte, as
            /// read and written below.
            /// </summary>
            public const int MbapLength = 7;
            public const ushort ExpectedProtocolId = 0;

            public ushort SessionId { get; set; }
            public ushort ProtocolId { get; set; }
            public ushort MessageLength { get; set; }
            public byte Address { get; set; }

            public MbapHeader(byte[] source)
            {
                // Only the first seven bytes are read; a longer array is accepted and the rest
                // ignored.
                if (source == null || source.Length < MbapLength)
                    throw new System.ArgumentException("Размер массив должен быть больше 7");

                this.SessionId = source.ToUint16(0);
                this.ProtocolId = source.ToUint16(2);
                this.MessageLength = source.ToUint16(4);
                this.Address = source[6];
            }

            public MbapHeader() {}

            public byte[] GetBytes()
            {
                List<byte> packet = new List<byte>();
                packet.AddRange(SessionId.GetBytes());
                packet.AddRange(ProtocolId.GetBytes());
                packet.AddRange(MessageLength.GetBytes());
                packet.Add(Address);
                return packet.ToArray();
            }
        }
    }
}
