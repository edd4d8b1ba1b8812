/*
 * Serializable command messages, each addressed to a plant by its id, carrying either a string tag
 * value with a command type or a complex command.
 */
using System;
using System.Runtime.Serialization;
using FieldDataServiceContract;
using ReceivePart;

namespace FieldCache.DataContract
{
	[DataContract]
	public class CommandRequestStr
	{
		/// <summary>
		/// Reuses the command type enum of CommandRequest, so both request kinds share the same set
		/// of command kinds.
		/// </summary>
		[DataMember]
		public CommandRequest.CommandTypeEnum CommandType { get; set; }
		[DataMember]
		public SvTagStringValue TagValue { get; set; }
		[DataMember]
		public Guid PlantId { get; set; }
	}

	[DataContract]
	public class ComplexCommandRequest
	{
		[DataMember]
		public Guid PlantId { get; set; }
		[DataMember]
		public ComplexCommand ComplexCommand { get; set; }
	}
}
