/*
 * Enumerates approach procedure categories for protobuf-net serialization. Each member takes its
 * implicit value from its position, so ApproachTransition is 0 and MissedApproach, the last, is
 * 21.
 */
using ProtoBuf;

namespace Alvatec.Framework.AviationData
{
    /// <summary>
    /// Adding a member anywhere but the end shifts every later number, so data already serialized
    /// would decode to different categories.
    /// </summary>
    [ProtoContract]
    public enum ApproachType
    {
        /// <summary>
        /// Approach Type 0 in the spec is the "approach transition" so we use
        /// MissedApproach for our own internal category
        /// </summary>
        [ProtoEnum]
        ApproachTransition,
        [ProtoEnum]
        LocalizerBackcourseApproach,
        [ProtoEnum]
        VORDMEApproach,
        [ProtoEnum]
        FMSApproach,
        [ProtoEnum]
        IGSApproach,
        [ProtoEnum]
        ILSApproach,
        [ProtoEnum]
        GLSApproach,
        [ProtoEnum]
        RNAVApproachRNP,
        [ProtoEnum]
        LOCApproach,
        [ProtoEnum]
        MLSApproach,
        [ProtoEnum]
        NBDApproach,
        [ProtoEnum]
        GPSApproach,
        [ProtoEnum]
        NDBDMEApproach,
        [ProtoEnum]
        RNAVApproach,
        [ProtoEnum]
        VORApproachusingVORDMEVORTAC,
        [ProtoEnum]
        TACANApproach,
        [ProtoEnum]
        SFDApproach,
        [ProtoEnum]
        VORApproach,
        [ProtoEnum]
        MLSApproachTypeA,
        [ProtoEnum]
        LDAApproach,
        [ProtoEnum]
        MLSApproachTypeBandC,
        [ProtoEnum]
        MissedApproach
    }
}
