/*
 * Shared base for all Modbus responses: holds the unit id, request id, error flag and exception
 * code, and decodes the first PDU bytes of a received ADU. Subclass ADU constructors run this
 * constructor first and then skip their own payload when HasError is set. GetPdu starts a
 * serialized PDU with the function code byte. Equality covers the common fields, while
 * Equals(object) requires identical runtime types.
 */
using System;

namespace Modbus
{
    /// <summary>
    /// Базовый класс ответов
    /// </summary>
    public abstract class ResponseBase
    {
        /// <summary>
        /// Ошибки
        /// </summary>
        public enum ErrorsEnum
        {
            /// <summary>
            /// NoErrors is the default value, held by every response that carries no exception
            /// code.
            /// </summary>
            NoErrors = 0,
            /// <summary>
            /// Функция не определена
            /// </summary>
            IllegalFunction = 1,
            /// <summary>
            /// Ошибка адресации
            /// </summary>
            IllegalDataAddress = 2,
            /// <summary>
            /// Ошибка в данных
            /// </summary>
            IllegalDataValue = 3,
            /// <summary>
            /// Внутренняя ошибка устройсва
            /// </summary>
            SlaveDeviceFailure = 4
        }


        public long RequestId { get; set; }
        public byte UnitId { get; set; }
        /// <summary>
        /// Признак ошибки
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// Код ошибки
        /// </summary>
        public ErrorsEnum ErrorsCode { get; set; }

      
        public RequestBase Request { get; set; }

        /// <summary>
        /// Код функции ответа
        /// </summary>
        public abstract FunctionCodeEnum FunctionCode { get; }

        public ResponseBase()
        {
          
        }

        public ResponseBase(ApplicationDataUnit adu)
        {
            UnitId = adu.UnitId;

            // FuncCode tests the top bit of the code byte, so 0x83 sets HasError and 0x03 does
            // not.
            var funCode = new FuncCode(adu.Pdu[0]);
            HasError = funCode.HasError;

            // In an exception reply the second PDU byte is the exception code; a value such as 6,
            // outside the declared members, is still stored, just without a name.
            if(HasError)
            ErrorsCode = (ErrorsEnum)adu.Pdu[1];
        }


        public virtual byte[] GetPdu()
        {

            return new[] { (byte)FunctionCode };
        }






        protected bool Equals(ResponseBase other)
        {
            return RequestId == other.RequestId && UnitId == other.UnitId &&
                   HasError.Equals(other.HasError) && ErrorsCode == other.ErrorsCode;
        }

        public override int GetHashCode()
        {
            var hashCode = RequestId.GetHashCode();
            hashCode = (hashCode*397) ^ UnitId.GetHashCode();
            hashCode = (hashCode*397) ^ HasError.GetHashCode();
            hashCode = (hashCode*397) ^ (int) ErrorsCode;
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ResponseBase) obj);
        }
    }
}
