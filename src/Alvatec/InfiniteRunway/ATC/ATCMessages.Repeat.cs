/*
 * Declares the ATC data model: two attributes for tagging message types with entity types, a label
 * and the message type they answer, plus runway, airport, procedure and frequency records.
 * Procedures and frequencies are protobuf-net contracts whose numbered members fix their wire
 * layout. Runways and airports carry no serialization attributes. An airport holds lists of
 * runways and procedures, and a runway can point back to its airport, so the two can reference
 * each other.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    public class MessageMetadataAttribute : Attribute
    {
        /// <summary>
        /// This overload and the array overload let the attribute be applied with a single entity
        /// type or with several.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public MessageMetadataAttribute(ATCEntityType type)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public MessageMetadataAttribute(ATCEntityType[] types)
        {
        }

        /// <summary>
        /// Label has a public setter, so it can be given as a named argument when the attribute is
        /// applied.
        /// </summary>
        public string Label { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public bool HasOptions { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

        internal ATCEntityType[] ATCTypes { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

    /// <summary>
    /// The answered message type is passed to the constructor; because Type has a public setter, it
    /// can also be given as a named argument.
    /// </summary>
    public class ResponseToAttribute : Attribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ResponseToAttribute(Type type)
        {
        }

        public Type Type { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

    /// <summary>
    /// Identifier, heading and ILS flag are stored separately for each end, so code reading one end
    /// must pick the matching Low or High set.
    /// </summary>
    public class ATCRunway
    {

        public string HighEndIdentifier { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public string LowEndIdentifier { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public float LowEndHeading { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public float HighEndHeading { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Back-reference to the owning airport, whose Runways list may hold this runway; walking
        /// both directions without a guard can revisit the same objects.
        /// </summary>
        public ATCAirportDefinition Airport { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public bool LowEndILS { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public bool HighEndILS { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

    /// <summary>
    /// The ProtoMember numbers are the protobuf wire tags, so renumbering a member stops data
    /// written under the old numbering from reading back into the same property.
    /// </summary>
    [ProtoContract()]
    public class ATCProcedureDefinition
    {
        [ProtoMember(1)]
        public ATCProcedureType Type { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(2)]
        public string Identifier { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(3)]
        public string RunwayIdentifier { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(4)]
        public int Index { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

    /// <summary>
    /// Runways and Procedures are auto-properties with no initializer, so they stay null until
    /// assigned and callers must check before enumerating.
    /// </summary>
    public class ATCAirportDefinition
    {
        public List<ATCRunway> Runways { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public List<ATCProcedureDefinition> Procedures { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public Coordinate Location { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public string ICAO { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Id is unsigned, so it cannot hold negative values.
        /// </summary>
        public uint Id { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public string CapitalizedName { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public string SynthesizedName { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public double ElevationInFeet { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

    /// <summary>
    /// As with procedures, tags 1 to 5 fix the wire layout; new members need unused numbers.
    /// </summary>
    [ProtoContract()]
    public class ATCFrequencyDefinition
    {
        [ProtoMember(1)]
        public int IntegerFrequency { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(2)]
        public ATCEntityType Type { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(3)]
        public string Name { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(4)]
        public Guid FrequencyID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [ProtoMember(5)]
        public string AirportName { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }
}
