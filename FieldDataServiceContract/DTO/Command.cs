/*
 * Data-contract commands that can be sent polymorphically. Command is an empty base, and its
 * KnownType attribute lets the serializer accept a WriteCommand wherever a Command is declared,
 * such as in ComplexCommand.Commands. WriteCommand carries one string tag value and compares by
 * that tag's fields.
 */
using System.Runtime.Serialization;

namespace FieldDataServiceContract
{
    /// <summary>
    /// Команда - обертка для того, чтобы передавать данные полиморфно
    /// </summary>
    [DataContract]
    [KnownType(typeof(WriteCommand))]
    public class Command
    {
        
    }

    /// <summary>
    /// Запись в тег контроллера
    /// </summary>
    [DataContract]
    public class WriteCommand : Command
    
    {
        [DataMember]
        public SvTagStringValue Tag { get; set; }

        protected bool Equals(WriteCommand other)
        {
            // Static object.Equals treats two null tags as equal and otherwise calls
            // SvTagStringValue.Equals, so every tag field, Timestamp included, must match.
            return Equals(Tag, other.Tag);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps a WriteCommand from equalling an instance of a subclass.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WriteCommand) obj);
        }

        public override int GetHashCode()
        {
            return (Tag != null ? Tag.GetHashCode() : 0);
        }
    }
}
