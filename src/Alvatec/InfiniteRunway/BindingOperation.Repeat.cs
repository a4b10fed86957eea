/*
 * Arithmetic for a binding; None has no EnumMember, so it is outside the data contract.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;

    [DataContract]
    public enum BindingOperation {
        None, [EnumMember] Modulo, [EnumMember] Divide, [EnumMember] Multiply, [EnumMember] Add
    }
}
