/*
 * Names a plant template with a description and a template type. Equality and hash both use all
 * three values, so templates that differ only in description are distinct.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class PlantTemplateDescription
    {
        [DataMember]
        public string TemplateName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public PlantTemplateType PlantTemplateType { get; set; }

        protected bool Equals(PlantTemplateDescription other)
        {
            return string.Equals(TemplateName, other.TemplateName) && string.Equals(Description, other.Description) && PlantTemplateType == other.PlantTemplateType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PlantTemplateDescription) obj);
        }

        /// <summary>
        /// unchecked lets the multiplication by 397 wrap around instead of throwing in a checked
        /// build; null strings contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (TemplateName != null ? TemplateName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (int) PlantTemplateType;
                return hashCode;
            }
        }
    }
}
