using System;

namespace Modbus
{
    /// <summary>
    /// Базовый класс запросов quert для ведущего устройства и функций обработки запросов
    /// </summary>
    public abstract class RequestBase
    {
        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        /// Кому адресован запрос, в Modbus TCP не применяется
        /// </summary>
     
        public byte UnitId { get; set; }
        /// <summary>
        /// Код функции запроса
        /// </summary>
        public abstract FunctionCodeEnum FunctionCode { get; }

        public RequestBase()
        {
        }
        /// <summary>
        /// The constructor calls the abstract FunctionCode. This works because every override
        /// returns a constant and does not depend on derived fields. Id is not in the ADU and stays
        /// 0.
        /// </summary>
        public RequestBase(ApplicationDataUnit adu)
        {
            UnitId = adu.UnitId;
            var code = (byte) FunctionCode;
            // The check runs before derived constructors read the rest of the PDU.
            if (adu.Pdu[0] != code) throw new ArgumentException("Код функции в запросе не соответствует ожиданию");

        }


      


        /// <summary>
        /// Derived requests append their fields after this single code byte.
        /// </summary>
        public virtual byte[] GetPdu()
        {
             return new[] { (byte)FunctionCode };
        }

        public bool Equals(RequestBase other)
        {
            // FunctionCode is left out; the exact type check in Equals(object) stands in for it.
            return Id == other.Id && UnitId == other.UnitId;
        }

        public override int GetHashCode()
        {
            var hashCode = Id.GetHashCode();
            hashCode = (hashCode*397) ^ UnitId.GetHashCode();
            hashCode = (hashCode*397) ^ FunctionCode.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((RequestBase) obj);
        }
    }
}
