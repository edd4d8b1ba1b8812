/*
 * Wraps one Modbus tree entry (a node, device or tag, or the root, whose Item is null) with an Id
 * and a display name. Equality and hashing use only Id and Name and ignore Item. As a result, a
 * wrapper rebuilt from a fresh server snapshot equals an earlier one with the same Id and Name.
 */
using System;

namespace ManagementPanel
{
    public class ModbusItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public object Item { get; set; }

        protected bool Equals(ModbusItem other)
        {
            return Id.Equals(other.Id) && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a subclass never equals a plain
            // ModbusItem.
            if (obj.GetType() != GetType()) return false;
            return Equals((ModbusItem) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return Id.GetHashCode()*397 ^ (Name != null ? Name.GetHashCode() : 0);
            }
        }
    }
}
