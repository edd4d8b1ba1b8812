/*
 * Exception for a frame whose CRC check fails; through its properties it can carry the AduRtu
 * concerned and the actual CRC bytes.
 */
using System;

namespace Modbus
{
   public class WrongCrcException: ApplicationException
    {
        

        public WrongCrcException(string message)
            : base(message)
        {
        }

        public WrongCrcException()
            : base()
        {
        }

        public AduRtu AduRtu { get; set; }

        public byte[] ActualCrc { get; set; }
    }
}
