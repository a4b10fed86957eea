/*
 * Arithmetic operations a binding can apply; None is zero, the default for an unset value.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway {    
    [DataContract]
    public enum BindingOperation
    {
        None,
        [EnumMember]
        Modulo,
        [EnumMember] 
        Divide,
        [EnumMember] 
        Multiply,
        [EnumMember] 
        Add
    }
}
