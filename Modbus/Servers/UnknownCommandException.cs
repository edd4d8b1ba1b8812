using System;

namespace Modbus.Servers
{
    /// <summary>
    /// Неизвестный тип команды
    /// </summary>
    public class UnknownCommandException : ApplicationException
    {

        /// <summary>
        /// Код, который был не распознан как команда
        /// </summary>
        public byte FuncCode { get; set; }

        /// <summary>
        /// FuncCode is not set by this constructor; callers assign it afterwards.
        /// </summary>
        public UnknownCommandException(string message) : base(message)
        {
        }
    }
}
