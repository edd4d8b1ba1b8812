/*
 * Holds the server's whole configuration as a serializable data contract: OPC subscription
 * projects, plant descriptions and Modbus nodes. Validate applies three checks in order and stops
 * at the first failure. A plant whose tag source is a subscription project must point to one in
 * SubscriptionProjects, and a plant whose tag source is a device must point to a device inside
 * some node's DeviceDescriptions. Every started plant must have a source and at least one binding.
 * GetDefaultConfig gives an empty config with all three arrays non-null.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using FieldDataServer.ManagementContract;
using Utils;

namespace FieldDataServer
{
    /// <summary>
    /// The KnownType attributes let the data contract serializer read and write MNodes entries that
    /// are port or TCP node descriptions rather than plain NodeBase.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(ComPortDescription))]
    [KnownType(typeof(TcpNodeDescription))]
    public class Config
    {
        [DataMember]
        public SubscriptionProject[] SubscriptionProjects { get; set; }

        [DataMember]
        public PlantDescription[] PlantDescriptions { get; set; }

        [DataMember]
        public NodeBase[] MNodes { get; set; }

        /// <summary>
        /// All three arrays must be non-null: LINQ throws ArgumentNullException on a null source,
        /// so Validate throws instead of returning false.
        /// </summary>
        public bool Validate()
        {
            if (!ValidateLinksBetweenSubscriptionProjectsAndPlants()) return false;
            if (!ValidateLinksBetweenDevicesAndPlants()) return false;
            if (!ValidatePlantsFlagIsStarted()) return false;
            return true;
        }

        private bool ValidateLinksBetweenDevicesAndPlants()
        {
            // Contains uses the default equality comparer, so a plant counts as linked when its
            // source equals one of the collected devices by that type's Equals.
            var devices = MNodes.SelectMany(comPort => comPort.DeviceDescriptions).ToArray();
            return PlantDescriptions.Where(plant => plant.TagSource is DeviceDescription).
                All(plant => devices.Contains(plant.TagSource));
        }
        private bool ValidateLinksBetweenSubscriptionProjectsAndPlants()
        {
            return PlantDescriptions.Where(plant => plant.TagSource is SubscriptionProject).
                All(plant => SubscriptionProjects.Contains(plant.TagSource));
        }

        private bool ValidatePlantsFlagIsStarted()
        {
            var startedPlants = PlantDescriptions.Where(plant => plant.State == PlantDescription.StateEnum.Started).ToList();
            // The null-source check comes before the bindings check, so a started plant without a
            // source fails here even if it has bindings.
            var hasNotBindedPlants = startedPlants.Any(plant => plant.TagSource == null);
            if (hasNotBindedPlants) return false;
            var hasNotConfiguredPlants = startedPlants.Any(plant => plant.Bindings.Length == 0);
            if (hasNotConfiguredPlants) return false;
            return true;
        }

        public static Config GetDefaultConfig()
        {
            return new Config
            {
                SubscriptionProjects = new SubscriptionProject[0],
                PlantDescriptions = new PlantDescription[0],
                MNodes = new NodeBase[0]
            };
        }

        public override bool Equals(object obj)
        {
            //Проверка на null ссылку
            if (ReferenceEquals(null, obj)) return false;
            //Проверка на то, что сравниваем не с самим собой
            if (ReferenceEquals(this, obj)) return true;
            //проверка соответствия типов
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Config)obj);
        }

        /// <summary>
        /// Each array is compared element-wise through EnumEquals, called on this instance's
        /// arrays.
        /// </summary>
        protected bool Equals(Config other)
        {
            return SubscriptionProjects.EnumEquals(other.SubscriptionProjects) && MNodes.EnumEquals(other.MNodes) &&
                   PlantDescriptions.EnumEquals(other.PlantDescriptions);
        }

        public override int GetHashCode()
        {
            // Only the array lengths are hashed, so configs that are equal, and therefore have
            // equal lengths, get equal hashes. For example, lengths 2, 1, 3 give 794, then 795,
            // then 795*397 = 315615, and 315615 ^ 3 = 315612.
            unchecked
            {
                var hashCode = (SubscriptionProjects != null ? SubscriptionProjects.Length : 0);
                hashCode = (hashCode * 397) ^ (PlantDescriptions != null ? PlantDescriptions.Length : 0);
                hashCode = (hashCode * 397) ^ (MNodes != null ? MNodes.Length : 0);
                return hashCode;
            }
        }
    }
}
