/*
 * Serializable autopilot configuration holding two arrays, standard and advanced PID controller
 * definitions. Each array is marked for both DataContract serialization and protobuf-net.
 */
using Alvatec.InfiniteRunway.Core;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class AutopilotDefinition
    {
        private PIDControllerDefinition[] controllers;
        private AdvancedPIDControllerDefinition[] advanced;

        /// <summary>
        /// protobuf-net identifies this member by tag 1 and the next by tag 2, so renumbering them
        /// stops existing data from reading back into the same properties.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public PIDControllerDefinition[] Controllers { get => this.controllers; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => this.controllers = value; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public AdvancedPIDControllerDefinition[] AdvancedDefinition { get => this.advanced; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => this.advanced = value; }
    }
}
