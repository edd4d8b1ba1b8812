/*
 * Data contract carrying a resident's numeric index and the plant identifiers it serves.
 */
using System;
using System.Runtime.Serialization;

namespace FieldResident
{
	[DataContract]
	public class FieldDataServerConfig
	{
		[DataMember]
		public int Idx { get; set; }
		[DataMember]
		public Guid[] PlantIds { get; set; }
	}
}
