/*
 * Text form of a tag value: Value holds the invariant-culture string, and ValueType holds the .NET
 * type name that AsBase uses to parse it back into a typed value.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class ModbusTagStringValue
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid DescriptionId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public QualityEnum Quality { get; set; }

        [DataMember]
        public string ValueType { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
