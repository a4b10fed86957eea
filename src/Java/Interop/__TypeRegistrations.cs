/*
 * Registers a lookup that maps Java class names in one package to managed type names.
 * RegisterPackages pairs the package prefix with its lookup delegate. The lookup builds its name
 * table on its first call and resolves the matched entry through Type.GetType.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new string [] {
						"com/amazon/geo/maps",
					},
					new Converter<string, Type> [] {
						lookup_com_amazon_geo_maps_package,
					});
		}

		static Type Lookup (string [] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// A class that has no entry in the table yields null rather than an exception.
			if (t == null)
				return null;
			return Type.GetType (t);
		}

		static string [] package_com_amazon_geo_maps_mappings;

		static Type lookup_com_amazon_geo_maps_package (string klass)
		{
			// Each entry gives a Java name, with $ marking a nested class, and then the managed
			// name after the colon; the table is built on the first lookup and kept.
			if (package_com_amazon_geo_maps_mappings == null)
				package_com_amazon_geo_maps_mappings = new string[] {
					"com/amazon/geo/maps/GeoPoint:Amazon.Geo.Maps.GeoPoint",
					"com/amazon/geo/maps/ItemizedOverlay:Amazon.Geo.Maps.ItemizedOverlay",
					"com/amazon/geo/maps/MapActivity:Amazon.Geo.Maps.MapActivity",
					"com/amazon/geo/maps/MapController:Amazon.Geo.Maps.MapController",
					"com/amazon/geo/maps/MapView:Amazon.Geo.Maps.MapView",
					"com/amazon/geo/maps/MapView$LayoutParams:Amazon.Geo.Maps.MapView/LayoutParams",
					"com/amazon/geo/maps/MapView$ReticleDrawMode:Amazon.Geo.Maps.MapView/ReticleDrawMode",
					"com/amazon/geo/maps/MyLocationOverlay:Amazon.Geo.Maps.MyLocationOverlay",
					"com/amazon/geo/maps/Overlay:Amazon.Geo.Maps.Overlay",
					"com/amazon/geo/maps/OverlayItem:Amazon.Geo.Maps.OverlayItem",
					"com/amazon/geo/maps/TrackballGestureDetector:Amazon.Geo.Maps.TrackballGestureDetector"
				};
			return Lookup (package_com_amazon_geo_maps_mappings, klass);
		}
	}
}
