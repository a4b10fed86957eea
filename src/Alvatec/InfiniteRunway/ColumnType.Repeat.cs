/*
 * Seven column kinds valued 0 to 6, with WPT as the default.
 */
namespace Alvatec.InfiniteRunway {
    public enum ColumnType {
        WPT,
        DTK,
        DST,
        CUMDST,
        ETE,
        CUMETE,
        Altitude
    }
}
