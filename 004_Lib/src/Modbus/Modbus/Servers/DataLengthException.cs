using System;

namespace Modbus.Servers
{
    public class DataLengthException : ApplicationException
    {
        public int ExpectedLangth { get; set; }

        public int ActualLength { get; set; }

        public DataLengthException(string message) : base(message)
        {
        }
    }
}
