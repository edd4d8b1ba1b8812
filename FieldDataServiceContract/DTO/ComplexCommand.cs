using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Utils;

namespace FieldDataServiceContract
{
    /// <summary>
    /// Комплексная команда, которая состоит из одиночных
    /// </summary>
    [DataContract]
    public class ComplexCommand
    {
        /// <summary>
        /// Имя комплексной команды, может быть не задано, для того,
        /// чтобы понять какая именно команда выполнена
        /// </summary>
        [DataMember]
        public String Name { get; set; }
        
        /// <summary>
        /// Набор команд
        /// </summary>
        [DataMember]
        public List<Command> Commands { get; set; }
        
        /// <summary>
        /// Режим выполнения команд
        /// </summary>
        [DataMember]
        public ExecuteModeEnum ExecuteMode { get; set; }

        /// <summary>
        /// Expects a non-null other; Equals(object) calls it only after the null and type checks.
        /// </summary>
        protected bool Equals(ComplexCommand other)
        {
            return String.Equals(Name, other.Name) && 
                Commands.EnumEquals(other.Commands) && 
                ExecuteMode == other.ExecuteMode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ComplexCommand) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication by 397 wrap on overflow instead of throwing.
            unchecked
            {
                int hashCode = (Name != null ? Name.GetHashCode() : 0);
                // Only the number of commands is hashed, not their contents, so equal commands
                // always hash equal; lists with the same count collide.
                hashCode = (hashCode * 397) ^ (Commands != null ? Commands.Count : 0);
                hashCode = (hashCode * 397) ^ (int) ExecuteMode;
                return hashCode;
            }
        }
    }
}
