using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
    /// <summary>
    /// A reply of the services API to a connected device; the replies derive from it.
    /// </summary>
    [DataContract]
    public class APIResponse
    {
    }
}
