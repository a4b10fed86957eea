/*
 * Adds a ToString overload whose flag chooses between two text forms of the implementer.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public interface ISynthesizable
    {
        string ToString(bool synthesizable);
    }
}
