/*
 * Interfaces for tag packages, tag values and tag descriptions, plus the subscription state enum.
 * A package groups ITagDescription items under an Id and Name, together with a DesignTime or
 * RunTime state.
 */
using System;

namespace FieldDataServer.ManagementContract
{
    public interface ITagPackage
    {
        Guid Id { get; }

        string Name { get; }

        ITagDescription[] Tags { get; }

        SubscriptionStateEnum State { get; }
    }

    [Serializable]
    public enum SubscriptionStateEnum
    {
        /// <summary>
        /// XML serialization writes DesignTime as "SubscriptionState", so XML data must use that
        /// text for this member.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("SubscriptionState")]
        DesignTime,
        RunTime
    }

    public interface ITagValue
    {
        Guid Id { get; }

        Guid DescriptionId { get; }

        string Name { get; }

        string ValueType { get; }

        object ValueBase { get; }

        QualityEnum Quality { get; }
    }

    public interface ITagDescription
    {
        Guid Id { get; }

        string Name { get; }

        string ValueType { get; }

        /// <summary>
        /// Every object already has ToString, so implementers satisfy this member without
        /// overriding it.
        /// </summary>
        string ToString();
    }
}
