/*
 * Thrown when a length read from the wire cannot be used; ActualLength holds the rejected value.
 */
using System;

namespace Modbus.Servers
{
    public class DataLengthException : ApplicationException
    {
        public int ExpectedLength { get; set; }

        public int ActualLength { get; set; }

        public DataLengthException(string message) : base(message)
        {
        }
    }
}
