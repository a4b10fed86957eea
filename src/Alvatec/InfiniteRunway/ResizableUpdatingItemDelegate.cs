/*
 * Callback taking p and item; it cannot be assigned to UpdatingItemDelegate even though the
 * signatures are the same.
 */
namespace Alvatec.InfiniteRunway {
    public delegate void ResizableUpdatingItemDelegate(float p, object item);
}
