/*
 * Packs and unpacks 16-bit Modbus registers as high-byte-first byte pairs, splits numbers into
 * registers low word first, computes the Modbus CRC, and compares sequences where null equals only
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    /// <summary>
    /// Работа с байтами и регистрами Modbus (порядок байт в регистре - старший первым).
    /// </summary>
    public static class BitHlp
    {
        public static ushort ToUint16(this byte[] source, int index)
        {
            // Example: bytes 0x12, 0x34 at index give 0x1234; index + 1 must be inside the array.
            return (ushort)((source[index] << 8) | source[index + 1]);
        }

        public static byte[] GetBytes(this ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(ushort[] values)
        {
            // Each register contributes two bytes, high byte first, so the result is twice the
            // input length.
            return values.SelectMany(GetBytes).ToArray();
        }

        public static ushort[] ToUint16Array(byte[] source)
        {
            // An odd trailing byte is dropped, so a 5-byte array yields 2 registers.
            return Enumerable.Range(0, source.Length / 2).Select(i => source.ToUint16(i * 2)).ToArray();
        }

        public static int ByteCount(bool[] values)
        {
            // Rounds up to whole bytes: 9 flags need 2 bytes, 0 flags need 0.
            return (values.Length + 7) / 8;
        }

        /// <summary>
        /// CRC-16/MODBUS, младший байт первым.
        /// </summary>
        public static byte[] GetCrc(byte[] packet)
        {
            // The register starts at 0xFFFF; each byte is XORed in, then shifted out bit by bit
            // with the reflected polynomial 0xA001.
            ushort crc = 0xFFFF;
            foreach (var b in packet)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }

        /// <summary>
        /// Значение в регистры, младшее слово первым.
        /// </summary>
        public static ushort[] ToRegisters(this int value) { return ToRegisters(BitConverter.GetBytes(value)); }
        public static ushort[] ToRegisters(this uint value) { return ToRegisters(BitConverter.GetBytes(value)); }
        public static ushort[] ToRegisters(this float value) { return ToRegisters(BitConverter.GetBytes(value)); }
        public static ushort[] ToRegisters(this double value) { return ToRegisters(BitConverter.GetBytes(value)); }

        private static ushort[] ToRegisters(byte[] littleEndian)
        {
            // Both BitConverter calls use host byte order, so on a little-endian host int
            // 0x12345678 becomes registers 0x5678, 0x1234.
            return Enumerable.Range(0, littleEndian.Length / 2).Select(i => BitConverter.ToUInt16(littleEndian, i * 2)).ToArray();
        }
    }

    public static class EnumerableHlp
    {
        /// <summary>
        /// Поэлементное равенство последовательностей, null равен только null
        /// </summary>
        public static bool EnumEquals<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            return first.SequenceEqual(second);
        }
    }
}
