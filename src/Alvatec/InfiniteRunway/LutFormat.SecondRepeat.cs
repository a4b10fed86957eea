/*
 * Formats with non-consecutive values: Png 0, Char 8, HalfFloat 16 and Float 32. They are not
 * usable as array indexes.
 */
namespace Alvatec.InfiniteRunway {
    public enum LutFormat {
        Png = 0,
        Char = 8,
        HalfFloat = 16,
        Float = 32
    }
}
