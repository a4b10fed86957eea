/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace Alvatec.InfiniteRunway
{
    public class AviationDataLoader
    {
    }
}
