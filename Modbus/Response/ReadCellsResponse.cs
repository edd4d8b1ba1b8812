/*
 * Common base for read responses that hold an array of values. ReadCellsResponse<T> adds the
 * Values array and element-wise equality. ReadCellsResponseBase only passes the ADU and the
 * equality checks through to ResponseBase. Subclasses fill Values in their own constructors after
 * ResponseBase has read the error state.
 */
using System;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Общий класс для функции чтения
    /// </summary>
    public abstract class ReadCellsResponse<T>: ReadCellsResponseBase
    {
        public T[] Values { get; set; }

        protected ReadCellsResponse()
        {
          
        }
        protected ReadCellsResponse(ApplicationDataUnit adu): base(adu)
        {
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ReadCellsResponse<T>) obj);
        }

        protected bool Equals(ReadCellsResponse<T> other)
        {
            // Values are compared through EnumEquals, on top of the RequestId, UnitId and error
            // state that ResponseBase compares.
            return base.Equals(other) && Values.EnumEquals(other.Values);
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Only the array length enters the hash, so arrays that compare equal always give the
            // same hash; a null array counts as length 0.
            hashCode = (hashCode*397) ^ (Values != null ? Values.Length : 0);
            return hashCode;
        }
    }

    public abstract class ReadCellsResponseBase: ResponseBase
    {
        protected ReadCellsResponseBase()
        {
        }

        protected ReadCellsResponseBase(ApplicationDataUnit adu) : base(adu)
        {
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ReadCellsResponseBase) obj);
        }

        protected bool Equals(ReadCellsResponseBase other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
