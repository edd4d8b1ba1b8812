using System;

namespace Modbus
{
   /// <summary>
   /// Carries both the request and the address actually received, so the caller can report both.
   /// </summary>
   public class DeviceAddressMismatchException: ApplicationException
    {
        public ApplicationDataUnit Request { get; set; }
        public byte ReturnedAddress { get; set; }

        public DeviceAddressMismatchException(string message)
            : base(message)
        {
        }

        public DeviceAddressMismatchException(): base()
        {
        }
    }
}
