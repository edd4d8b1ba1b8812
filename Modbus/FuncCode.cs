/*
 * Splits a function byte into the error flag in its top bit (0x80) and the code in the other seven
 * bits, so 0x83 gives HasError true and code 3; ToByte returns the byte unchanged.
 */
namespace Modbus
{
    public class FuncCode
    {
        const byte FuncErrorMask = 0x80;
        private readonly byte _funcByte;

        public FuncCode(byte funcByte)
        {
            _funcByte = funcByte;
        }

        public bool HasError
        {
            get
            {
                return (_funcByte & FuncErrorMask) != 0;
            }
        }

        public FunctionCodeEnum Code
        {
            get
            {
                return (FunctionCodeEnum)(_funcByte & ~FuncErrorMask);
            }
        }

        public byte ToByte()
        {
            return _funcByte;
        }
    }
}
