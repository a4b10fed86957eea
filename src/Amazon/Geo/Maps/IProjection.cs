/*
 * Declares the managed view of a Java projection object that converts between screen pixel
 * coordinates and GeoPoint values. Each Register attribute binds a member to its Java method name
 * and JNI signature, and names the handler on IProjectionInvoker that services it.
 */
using Android.Runtime;

namespace Amazon.Geo.Maps {
	[Register ("com/amazon/geo/maps/Projection", "", "Amazon.Geo.Maps.IProjectionInvoker")]
	public interface IProjection : IJavaObject {
		[Register ("fromPixels", "(II)Lcom/amazon/geo/maps/GeoPoint;", "GetFromPixels_IIHandler:Amazon.Geo.Maps.IProjectionInvoker, Amazon.Maps")]
		GeoPoint FromPixels (int p0, int p1);
		[Register ("metersToEquatorPixels", "(F)F", "GetMetersToEquatorPixels_FHandler:Amazon.Geo.Maps.IProjectionInvoker, Amazon.Maps")]
		float MetersToEquatorPixels (float p0);
		[Register ("toPixels", "(Lcom/amazon/geo/maps/GeoPoint;Landroid/graphics/Point;)Landroid/graphics/Point;", "GetToPixels_Lcom_amazon_geo_maps_GeoPoint_Landroid_graphics_Point_Handler:Amazon.Geo.Maps.IProjectionInvoker, Amazon.Maps")]
		global::Android.Graphics.Point ToPixels (GeoPoint p0, global::Android.Graphics.Point p1);
	}
}
