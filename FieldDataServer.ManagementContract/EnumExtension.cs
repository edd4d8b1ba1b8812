/*
 * Converts the contract's own Parity and StopBits enums to the System.IO.Ports enums and back.
 * Each value is mapped by name in a switch, so the numeric values of the two enums never need to
 * match. Any value with no case, such as an arbitrary integer cast to the enum, throws
 * ArgumentOutOfRangeException naming the argument.
 */
using System;

namespace FieldDataServer.ManagementContract
{
    public static class EnumExtension
    {
        /// <summary>
        /// Maps all five parity values one to one. A member added to the contract enum needs a case
        /// here, or converting it throws.
        /// </summary>
        public static System.IO.Ports.Parity ToSystem(this Parity parity)
        {
            switch (parity)
            {
                case Parity.Even:
                    return System.IO.Ports.Parity.Even;
                case Parity.Mark:
                    return System.IO.Ports.Parity.Mark;
                case Parity.None:
                    return System.IO.Ports.Parity.None;
                case Parity.Odd:
                    return System.IO.Ports.Parity.Odd;
                case Parity.Space:
                    return System.IO.Ports.Parity.Space;
                default:
                    throw new ArgumentOutOfRangeException("parity");
            }
        }
        /// <summary>
        /// All four stop-bit values pass straight through, None included; this method does not
        /// judge which values a port accepts.
        /// </summary>
        public static System.IO.Ports.StopBits ToSystem(this StopBits stopBits)
        {
            switch (stopBits)
            {
                case StopBits.None:
                    return System.IO.Ports.StopBits.None;
                case StopBits.One:
                    return System.IO.Ports.StopBits.One;
                case StopBits.OnePointFive:
                    return System.IO.Ports.StopBits.OnePointFive;
                case StopBits.Two:
                    return System.IO.Ports.StopBits.Two;
                default:
                    throw new ArgumentOutOfRangeException("stopBits");
            }
        }
        /// <summary>
        /// This is the inverse of the parity ToSystem, so a value round-tripped through both comes
        /// back unchanged.
        /// </summary>
        public static Parity ToContract(this System.IO.Ports.Parity parity)
        {
            switch (parity)
            {
                case System.IO.Ports.Parity.None:
                    return Parity.None;
                case System.IO.Ports.Parity.Odd:
                    return Parity.Odd;
                case System.IO.Ports.Parity.Even:
                    return Parity.Even;
                case System.IO.Ports.Parity.Mark:
                    return Parity.Mark;
                case System.IO.Ports.Parity.Space:
                    return Parity.Space;
                default:
                    throw new ArgumentOutOfRangeException("parity");
            }
        }

        /// <summary>
        /// This is the inverse of the stop-bits ToSystem, e.g. System.IO.Ports.StopBits.Two becomes
        /// StopBits.Two, which is the default that a new ComPortDescription uses.
        /// </summary>
        public static StopBits ToContract(this System.IO.Ports.StopBits stopBits)
        {
            switch (stopBits)
            {
                case System.IO.Ports.StopBits.None:
                    return StopBits.None;
                case System.IO.Ports.StopBits.One:
                    return StopBits.One;
                case System.IO.Ports.StopBits.Two:
                    return StopBits.Two;
                case System.IO.Ports.StopBits.OnePointFive:
                    return StopBits.OnePointFive;
                default:
                    throw new ArgumentOutOfRangeException("stopBits");
            }
        }
    }
}
