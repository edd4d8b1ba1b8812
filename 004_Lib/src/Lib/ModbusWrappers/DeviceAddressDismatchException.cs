using System;

namespace Modbus
{
   public class DeviceAddressDismatchException: ApplicationException
    {
        public ApplicationDataUnit Request { get; set; }
        public byte ReturnedAddress { get; set; }

        public DeviceAddressDismatchException(string messgae)
            : base(messgae)
        {
        }

        public DeviceAddressDismatchException(): base()
        {
        }
    }
}
