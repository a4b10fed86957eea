/*
 * Callback taking p and item; it is a distinct type from ResizableUpdatingItemDelegate.
 */
namespace Alvatec.InfiniteRunway {
	public delegate void UpdatingItemDelegate(float p, object item);
}
