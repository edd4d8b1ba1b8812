using System;

namespace Modbus
{
   public class WrongCrcException: ApplicationException
    {
        

        public WrongCrcException(string messgae)
            : base(messgae)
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
