/*
 * Holds a plant's identity, tag source, SV tags and parameter bindings, and converts it to and
 * from the PlantDescription contract type. GetDescription works out a setup state from which parts
 * are filled in. FromDescription rebuilds a plant and recovers IsStarted from that state.
 */
using System;
using System.Linq;
using FieldDataServer.ManagementContract;
using Utils;

namespace PlantWorking
{
    public class Plant
    {
        public Plant()
        {
            Bindings = new SerializableDictionary<Guid, ParameterBinding>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public TagSource TagSource { get; set; }

        public bool IsStarted { get; set; }

        public PlantDescription GetDescription()
        {
            var pd = new PlantDescription()
                         {
                             Id = Id,
                             Name = Name,
                             SvTags = SvTags,
                             State = PlantDescription.StateEnum.DataSourceBindingNeeded
                         };

            // Without a tag source, the state stays DataSourceBindingNeeded, and neither the tag
            // source nor the bindings are copied into the description.
            if (TagSource == null)
                return pd;

            pd.State = PlantDescription.StateEnum.ParameterBindingNeeded;
            pd.TagSource = TagSource;
            pd.Bindings = Bindings.Values.ToArray();

            // A tag source with zero bindings gives ParameterBindingNeeded; only when there is at
            // least one binding does IsStarted choose between Started and ReadyToStart.
            if (pd.Bindings.Length == 0)
                return pd;

            pd.State = IsStarted 
                           ? PlantDescription.StateEnum.Started
                           : PlantDescription.StateEnum.ReadyToStart;

            return pd;
        }

        public SvTagDescription[] SvTags { get; set; }

        public SerializableDictionary<Guid, ParameterBinding> Bindings { get; set; }

        /// <summary>
        /// Compares Id, Name, TagSource and SvTags but ignores Bindings and IsStarted; GetHashCode
        /// uses Id alone, which stays consistent because equal plants share an Id.
        /// </summary>
        protected bool Equals(Plant other)
        {
            return Id.Equals(other.Id) 
                && string.Equals(Name, other.Name) 
                && Equals(TagSource, other.TagSource)
                && SvTags.EnumEquals(other.SvTags);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((Plant) obj);
        }

        /// <summary>
        /// Bindings are keyed again by OutTagId, so ToDictionary throws if two bindings share one;
        /// only the Started state sets IsStarted, so ReadyToStart loads as stopped.
        /// </summary>
        public static Plant FromDescription(PlantDescription source)
        {
            return new Plant
                            {
                                Id = source.Id, 
                                Name = source.Name, 
                                TagSource = source.TagSource, 
                                SvTags = source.SvTags,
                                Bindings = new SerializableDictionary<Guid, ParameterBinding>(source
                                    .Bindings.ToDictionary(binding => binding.OutTagId)),
                                IsStarted = source.State == PlantDescription.StateEnum.Started
                            };
        }
    }
}
