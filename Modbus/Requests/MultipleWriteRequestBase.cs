/*
 * Abstract base for write requests that target a run of items beginning at StartAddress;
 * subclasses set it while parsing.
 */
namespace Modbus
{
    public abstract class MultipleWriteRequestBase : RequestBase
    {
        protected MultipleWriteRequestBase(ApplicationDataUnit adu) : base(adu)
        {
        }

        protected MultipleWriteRequestBase()
        {
        }

        /// <summary>
        /// Начальный регист
        /// </summary>
        public ushort StartAddress { get; set; }
    }
}
