/*
 * Holds the editable, serializable description of one wing part: its span limits, root and tip
 * twist, thickness and camber, chord, control-surface choice, multipliers and optional root and
 * tip lift tables. The attributes let both DataContract serializers and protobuf-net read and
 * write it. The two tables are sorted whenever they are assigned. Enabled carries neither
 * attribute, so it is left out of both formats.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alvatec.Framework;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    [ProtoContract]
    public class WingPartDefinition :
        NotifyPropertyChangedObject
    {
        #region Private fields

        string name;
        bool useLiftTable;
        int innerSectionCount;
        eSections controlSurface;
        bool inverseControls;
        double liftMultiplier;
        double controlLimiterReferenceSpeed;
        double start;
        double end;
        double tipTwist;
        double rootTwist;
        double tipThickness;
        double rootThickness;
        double tipCamber;
        double rootCamber;
        double chord;
        double flapDragCoeficient;
        /// <summary>
        /// Both tables are kept sorted by RawAngleOf, highest first, through their property
        /// setters; assigning the field directly skips that sort.
        /// </summary>
        List<PartLiftParameters> rootLiftParametersTable;
        List<PartLiftParameters> tipLiftParametersTable;
        bool enabled;
        double groundEffectCoeficient;

        #endregion

        #region Public properties

        /// <summary>
        /// The ProtoMember numbers are the protobuf field tags, and stored data is matched by them,
        /// so an existing number must not be reused or changed.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string Name { get => name; set => name = value; }
        /// <summary>
        /// IsRequired makes protobuf-net write this flag even when it is false, a default it would
        /// otherwise leave out.
        /// </summary>
        [DataMember, ProtoMember(2, IsRequired = true)]
        public bool UseLiftTable { get => useLiftTable; set => useLiftTable = value; }
        [DataMember, ProtoMember(3)]
        public int InnerSectionCount { get => innerSectionCount; set => innerSectionCount = value; }
        [DataMember, ProtoMember(4)]
        public eSections ControlSurface { get => controlSurface; set => controlSurface = value; }
        [DataMember, ProtoMember(5, IsRequired = true)]
        public bool InverseControls { get => inverseControls; set => inverseControls = value; }
        [DataMember, ProtoMember(6)]
        public double LiftMultiplier { get => liftMultiplier; set => liftMultiplier = value; }
        [DataMember, ProtoMember(7)]
        public double ControlLimiterReferenceSpeed { get => controlLimiterReferenceSpeed; set => controlLimiterReferenceSpeed = value; }
        [DataMember, ProtoMember(8)]
        public double Start { get => start; set => start = value; }
        [DataMember, ProtoMember(9)]
        public double End { get => end; set => end = value; }
        [DataMember, ProtoMember(10)]
        public double TipTwist { get => tipTwist; set => tipTwist = value; }
        [DataMember, ProtoMember(11)]
        public double RootTwist { get => rootTwist; set => rootTwist = value; }
        [DataMember, ProtoMember(12)]
        public double TipThickness { get => tipThickness; set => tipThickness = value; }
        [DataMember, ProtoMember(13)]
        public double RootThickness { get => rootThickness; set => rootThickness = value; }
        [DataMember, ProtoMember(14)]
        public double TipCamber { get => tipCamber; set => tipCamber = value; }
        [DataMember, ProtoMember(15)]
        public double RootCamber { get => rootCamber; set => rootCamber = value; }
        [DataMember, ProtoMember(16)]
        public double Chord { get => chord; set => chord = value; }
        [DataMember, ProtoMember(17)]
        public double FlapDragCoeficient { get => flapDragCoeficient; set => flapDragCoeficient = value; }
        [DataMember, ProtoMember(18)]
        public List<PartLiftParameters> RootLiftParametersTable
        {
            get { return rootLiftParametersTable; }
            // The list passed in is kept, not copied, and List.Sort reorders it in place, so the
            // caller's own list is reordered too.
            set
            {
                rootLiftParametersTable = value;
                SortTable(rootLiftParametersTable);
            }
        }
        [DataMember, ProtoMember(19)]
        public List<PartLiftParameters> TipLiftParametersTable
        {
            get { return tipLiftParametersTable; }
            set
            {
                tipLiftParametersTable = value;
                SortTable(tipLiftParametersTable);
            }
        }
        [DataMember, ProtoMember(20)]
        public double GroundEffectCoeficient { get => groundEffectCoeficient; set => groundEffectCoeficient = value; }

        /// <summary>
        /// Orders a lift table by RawAngleOf from highest to lowest. The comparer returns 1 when a
        /// has the lower angle, which places it after b, so angles -5, 10, 0 become 10, 0, -5. A
        /// null table is left alone.
        /// </summary>
        void SortTable(List<PartLiftParameters> table)
        {
            if (table == null) return;
            table.Sort((a, b) => a.RawAngleOf < b.RawAngleOf ? 1 : -1);
        }

        /// <summary>
        /// Has no DataMember or ProtoMember, so a part freshly read from storage has this false.
        /// </summary>
        public bool Enabled { get => enabled; set => enabled = value; }

        #endregion

    }

}
