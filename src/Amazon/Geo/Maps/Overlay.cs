/*
 * Wraps the Java map Overlay class so managed code can call its methods and can also subclass it
 * to receive draw, key, tap, touch and trackball callbacks. Each virtual method follows one
 * pattern. It caches a JNI method ID on first use and calls into Java through the object's Handle.
 * A paired static n_ callback and Get…Handler are registered by the runtime, so that Java calls on
 * a managed subclass reach the managed override. The class_ref property is the shared class
 * reference behind every method-ID lookup and the static drawAt call. The nested ISnappable
 * interface and its invoker let Java objects implementing Overlay$Snappable be used from managed
 * code in the same way.
 */
using System;
using Android.Runtime;

namespace Amazon.Geo.Maps
{
	/// <summary>
	/// <para>The Overlay class defines interface that may be optionally implemented by a MapActivity derived class. The abstraction implements methods that allow an application to override MapActivity.onKeyDown(int, KeyEvent) and MapActivity.onKeyUp(int, KeyEvent) generic key press event listeners. Also it implements methods that allow an application to override MapActivity.onTouchEvent(MotionEvent) and MapActivity.onTrackballEvent(MotionEvent) motion event listeners. </para>
	/// <para>An Overlay class typically combines the overriding methods using a Template pattern to create complex behaviors. For example, the Overlay abstraction implements the onTap(GeoPoint, MapView) method that notification that a tap has occurred on the map. The Overlay.onTap(GeoPoint, MapView) method may be overriden by an application to performs hit detection in the derivative class. If a hit is detected, that class may perform specialized code. Otherwise, the method simply returns false and allows other overlays to process the tap.</para>
	/// </summary>
	/// <java-name>
	/// com/amazon/geo/maps/Overlay
	/// </java-name>
	[global::Android.Runtime.Register ("com/amazon/geo/maps/Overlay", DoNotGenerateAcw=true)]
	public abstract class Overlay : global::Java.Lang.Object
	{
		/// <summary>
		/// Holds the JNI class reference once FindClass has resolved it, so later reads of
		/// class_ref reuse it instead of looking the class up again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Resolves the Java class on first use through the ref overload of FindClass, which fills
		/// java_class_handle. The new modifier hides the base member of the same name, so lookups
		/// in this class use the Overlay class rather than the base one.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/amazon/geo/maps/Overlay", ref java_class_handle);
			}
		}
		/// <summary>
		/// The Java class whose implementation runs when a managed subclass calls a base method;
		/// the wrapper methods pass it to the nonvirtual JNI calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each virtual wrapper compares this with GetType(). Only an exact match takes the virtual
		/// JNI call, and any derived managed type takes the nonvirtual call against ThresholdClass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Overlay); }
		}

		/// <summary>
		/// Wraps an existing Java object. The transfer argument says whether this wrapper takes
		/// over the given JNI reference or leaves it with the caller.
		/// </summary>
		protected Overlay(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID of the Java no-argument constructor. It is filled on the first construction of
		/// an exact Overlay and reused after that, since a JNI method ID stays valid while its
		/// class is loaded.
		/// </summary>
		static IntPtr id_ctor;
		// The following are fields from: com.amazon.geo.maps.Overlay

		/// <summary>
		/// <para>The skew used for drawing a shadow of a drawable. This is a ratio of the amount of skew relative to the height of the drawable. Thus, if the drawable is 16 pixels tall, the shadow will be skewed -14.4 (= -0.9 * 16) pixels.</para>
		/// </summary>
		/// <java-name>
		/// SHADOW_X_SKEW
		/// </java-name>
		[Register ("SHADOW_X_SKEW")]
		protected const float ShadowXSkew = -0.9f;
		/// <summary>
		/// <para>The scale used for drawing a shadow of a drawable. This is a ratio of the vertical size of a shadow relative to the height of the drawable. Thus, if the drawable is 16 pixels tall, the shadow will be ~8 pixels (= 0.5 * 16) tall.</para>
		/// </summary>
		/// <java-name>
		/// SHADOW_Y_SCALE
		/// </java-name>
		[Register ("SHADOW_Y_SCALE")]
		protected const float ShadowYScale = 0.5f;
		/// <summary>
		/// Fields come in pairs per Java method. The cb_ field holds the native-callback delegate
		/// built by the matching Get…Handler, and the id_ field holds the JNI method ID found on
		/// first call; both start null or IntPtr.Zero and are filled once.
		/// </summary>
		static Delegate cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z;
		static IntPtr id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z;
		static Delegate cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ;
		static IntPtr id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ;
		/// <summary>
		/// Only an id_ field here: drawAt is static, has no override to route back from Java, and
		/// its Register attribute names no handler.
		/// </summary>
		static IntPtr id_drawAt_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IIZ;
		static Delegate cb_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		static IntPtr id_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		static Delegate cb_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		static IntPtr id_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		static Delegate cb_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_;
		static IntPtr id_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_;
		static Delegate cb_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;
		static IntPtr id_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;
		static Delegate cb_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;
		static IntPtr id_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.geo.maps']/class[@name='Overlay']/constructor[@name='Overlay' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public Overlay () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java object is already bound to this instance, so the
			// constructor must not create a second one.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, StartCreateInstance is given the managed type, so the Java
			// object is made from the class registered for that subclass and Java calls on it can
			// reach the managed overrides; "()V" selects the no-argument constructor.
			if (GetType () != typeof (Overlay)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				// Allocation and construction are split with SetHandle between them, so this
				// managed instance already holds the handle when the Java constructor runs.
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Reached only when the runtime type is exactly Overlay; the constructor ID is looked
			// up once against class_ref and cached.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// TransferLocalRef makes the wrapper take over the local reference returned by
			// StartCreateInstance.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Named by Draw's Register attribute, and called by the runtime when it registers native
		/// methods for a managed subclass. The delegate is built on the first call and kept in the
		/// static field, so every registration reuses the same instance and it stays reachable.
		/// </summary>
		static Delegate GetDraw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZHandler ()
		{
			if (cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z == null)
				cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_Draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z);
			return cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z;
		}

		/// <summary>
		/// Entry point when Java calls draw(Canvas, MapView, boolean) on an object backed by a
		/// managed subclass. GetObject with DoNotTransfer finds or makes managed wrappers without
		/// taking ownership of the caller's JNI references. The virtual Draw call then runs the
		/// subclass override.
		/// </summary>
		static void n_Draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, bool p2)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p1 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.Draw (p0, p1, p2);
		}

		/// <summary>
		/// Binds the Java name and the JNI signature (Canvas, MapView, boolean, returning void) to
		/// this method and to its registration handler.
		/// </summary>
		[Register ("draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;Z)V", "GetDraw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZHandler")]
		public virtual unsafe void Draw (global::Android.Graphics.Canvas p0, global::Amazon.Geo.Maps.MapView p1, bool p2)
		{
			if (id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z == IntPtr.Zero)
				id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z = JNIEnv.GetMethodID (class_ref, "draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;Z)V");
			// If a subclass MyOverlay calls base.Draw, GetType() is MyOverlay rather than Overlay,
			// so the else branch calls Java's Overlay.draw nonvirtually. A virtual call there
			// would dispatch to the Java subclass, back into n_Draw and into MyOverlay.Draw again,
			// without end. The else branch looks up the method ID on ThresholdClass on every call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_Z, new JValue (p0), new JValue (p1), new JValue (p2));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;Z)V"), new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Registration handler for the four-argument draw. Its delegate adds a long parameter and
		/// returns bool, matching the "ZJ)Z" signature.
		/// </summary>
		static Delegate GetDraw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJHandler ()
		{
			if (cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ == null)
				cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool, long, bool>) n_Draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ);
			return cb_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ;
		}

		/// <summary>
		/// Forwards Java's four-argument draw to the managed override and hands the override's bool
		/// back to Java as the JNI return value.
		/// </summary>
		static bool n_Draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, bool p2, long p3)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p1 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Draw (p0, p1, p2, p3);
			return __ret;
		}

		/// <summary>
		/// Overload that returns the Java method's boolean; the long argument is passed through
		/// unchanged as a JNI long.
		/// </summary>
		[Register ("draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;ZJ)Z", "GetDraw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJHandler")]
		public virtual unsafe bool Draw (global::Android.Graphics.Canvas p0, global::Amazon.Geo.Maps.MapView p1, bool p2, long p3)
		{
			if (id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ == IntPtr.Zero)
				id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ = JNIEnv.GetMethodID (class_ref, "draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;ZJ)Z");
			try {
				// Same dispatch rule as the void Draw: an exact Overlay is called virtually, and a
				// derived type calls ThresholdClass's draw nonvirtually.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_draw_Landroid_graphics_Canvas_Lcom_amazon_geo_maps_MapView_ZJ, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "draw", "(Landroid/graphics/Canvas;Lcom/amazon/geo/maps/MapView;ZJ)Z"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
			} finally {
			}
		}

		/// <summary>
		/// Static Java helper. With no instance there is no virtual dispatch, so it always calls
		/// through class_ref; the two ints go as JNI ints and the bool as a JNI boolean.
		/// </summary>
		[Register ("drawAt", "(Landroid/graphics/Canvas;Landroid/graphics/drawable/Drawable;IIZ)V", "")]
		protected static unsafe void DrawAt (global::Android.Graphics.Canvas p0, global::Android.Graphics.Drawables.Drawable p1, int p2, int p3, bool p4)
		{
			// Uses GetStaticMethodID because drawAt is static, and JNI's instance lookup
			// GetMethodID does not find static methods.
			if (id_drawAt_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IIZ == IntPtr.Zero)
				id_drawAt_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IIZ = JNIEnv.GetStaticMethodID (class_ref, "drawAt", "(Landroid/graphics/Canvas;Landroid/graphics/drawable/Drawable;IIZ)V");
			JNIEnv.CallStaticVoidMethod  (class_ref, id_drawAt_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IIZ, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4));
		}

		/// <summary>
		/// Registration handler for onKeyDown. Its delegate takes the key code as a plain int and
		/// the KeyEvent and MapView as JNI references.
		/// </summary>
		static Delegate GetOnKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_Handler ()
		{
			if (cb_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ == null)
				cb_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, bool>) n_OnKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_);
			return cb_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		}

		/// <summary>
		/// Wraps the KeyEvent and MapView references as managed objects, runs the override, and
		/// returns its bool to Java unchanged.
		/// </summary>
		static bool n_OnKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.KeyEvent p1 = global::Java.Lang.Object.GetObject<global::Android.Views.KeyEvent> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p2 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p2, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnKeyDown (p0, p1, p2);
			return __ret;
		}

		/// <summary>
		/// The int key code is passed to Java as-is. The result comes from Java's onKeyDown, or for
		/// a subclass from the base Java implementation.
		/// </summary>
		[Register ("onKeyDown", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z", "GetOnKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_Handler")]
		public virtual unsafe bool OnKeyDown (int p0, global::Android.Views.KeyEvent p1, global::Amazon.Geo.Maps.MapView p2)
		{
			if (id_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
				id_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onKeyDown", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z");
			try {
				// An exact Overlay dispatches virtually; any subclass reaches the Java base
				// implementation nonvirtually, which avoids re-entering its own override.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_onKeyDown_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1), new JValue (p2));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onKeyDown", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z"), new JValue (p0), new JValue (p1), new JValue (p2));
			} finally {
			}
		}

		/// <summary>
		/// Registration handler for onKeyUp, built once and cached like the others.
		/// </summary>
		static Delegate GetOnKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_Handler ()
		{
			if (cb_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ == null)
				cb_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, bool>) n_OnKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_);
			return cb_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_;
		}

		/// <summary>
		/// Java-to-managed path for key release; it mirrors the key-down callback and returns the
		/// override's bool to Java.
		/// </summary>
		static bool n_OnKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.KeyEvent p1 = global::Java.Lang.Object.GetObject<global::Android.Views.KeyEvent> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p2 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p2, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnKeyUp (p0, p1, p2);
			return __ret;
		}

		/// <summary>
		/// Same argument layout and dispatch as OnKeyUp's counterpart OnKeyDown; only the Java
		/// method name differs.
		/// </summary>
		[Register ("onKeyUp", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z", "GetOnKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_Handler")]
		public virtual unsafe bool OnKeyUp (int p0, global::Android.Views.KeyEvent p1, global::Amazon.Geo.Maps.MapView p2)
		{
			if (id_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
				id_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onKeyUp", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z");
			try {
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_onKeyUp_ILandroid_view_KeyEvent_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1), new JValue (p2));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onKeyUp", "(ILandroid/view/KeyEvent;Lcom/amazon/geo/maps/MapView;)Z"), new JValue (p0), new JValue (p1), new JValue (p2));
			} finally {
			}
		}

		/// <summary>
		/// Registration handler for onTap. Its delegate takes two object references, the GeoPoint
		/// and the MapView, and returns bool.
		/// </summary>
		static Delegate GetOnTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_Handler ()
		{
			if (cb_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_ == null)
				cb_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_);
			return cb_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_;
		}

		/// <summary>
		/// Wraps the tapped GeoPoint and the MapView, then returns the subclass's hit-detection
		/// result straight to Java.
		/// </summary>
		static bool n_OnTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.GeoPoint p0 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.GeoPoint> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p1 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnTap (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Calls Java's onTap with the point and map view; for subclasses this runs the Java base
		/// behaviour.
		/// </summary>
		[Register ("onTap", "(Lcom/amazon/geo/maps/GeoPoint;Lcom/amazon/geo/maps/MapView;)Z", "GetOnTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_Handler")]
		public virtual unsafe bool OnTap (global::Amazon.Geo.Maps.GeoPoint p0, global::Amazon.Geo.Maps.MapView p1)
		{
			if (id_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
				id_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onTap", "(Lcom/amazon/geo/maps/GeoPoint;Lcom/amazon/geo/maps/MapView;)Z");
			try {
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_onTap_Lcom_amazon_geo_maps_GeoPoint_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onTap", "(Lcom/amazon/geo/maps/GeoPoint;Lcom/amazon/geo/maps/MapView;)Z"), new JValue (p0), new JValue (p1));
			} finally {
			}
		}

		/// <summary>
		/// Registration handler for onTouchEvent, with the same two-reference delegate shape as
		/// onTap.
		/// </summary>
		static Delegate GetOnTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_Handler ()
		{
			if (cb_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ == null)
				cb_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_);
			return cb_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;
		}

		/// <summary>
		/// Wraps the MotionEvent and MapView and returns the override's bool to Java.
		/// </summary>
		static bool n_OnTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.MotionEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p1 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnTouchEvent (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Passes the MotionEvent and MapView to Java's onTouchEvent using the shared
		/// virtual-versus-nonvirtual rule.
		/// </summary>
		[Register ("onTouchEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z", "GetOnTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_Handler")]
		public virtual unsafe bool OnTouchEvent (global::Android.Views.MotionEvent p0, global::Amazon.Geo.Maps.MapView p1)
		{
			if (id_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
				id_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onTouchEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z");
			try {
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_onTouchEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onTouchEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z"), new JValue (p0), new JValue (p1));
			} finally {
			}
		}

		/// <summary>
		/// Registration handler for onTrackballEvent, with the same delegate shape as the touch
		/// handler.
		/// </summary>
		static Delegate GetOnTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_Handler ()
		{
			if (cb_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ == null)
				cb_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_);
			return cb_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_;
		}

		/// <summary>
		/// Java-to-managed path for trackball motion; the result is returned to Java unchanged.
		/// </summary>
		static bool n_OnTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Amazon.Geo.Maps.Overlay __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.MotionEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Amazon.Geo.Maps.MapView p1 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnTrackballEvent (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Last of the overridable wrappers; it follows the same cached-ID and dispatch pattern as
		/// OnTouchEvent.
		/// </summary>
		[Register ("onTrackballEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z", "GetOnTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_Handler")]
		public virtual unsafe bool OnTrackballEvent (global::Android.Views.MotionEvent p0, global::Amazon.Geo.Maps.MapView p1)
		{
			if (id_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
				id_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onTrackballEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z");
			try {
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_onTrackballEvent_Landroid_view_MotionEvent_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1));
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onTrackballEvent", "(Landroid/view/MotionEvent;Lcom/amazon/geo/maps/MapView;)Z"), new JValue (p0), new JValue (p1));
			} finally {
			}
		}

		/// <summary>
		/// Wraps a Java object that implements Overlay$Snappable but has no managed class of its
		/// own, so it can be handed out as ISnappable. Unlike Overlay, its ThresholdClass is the
		/// object's actual runtime class, held as a per-instance global reference.
		/// </summary>
		[global::Android.Runtime.Register ("com/amazon/geo/maps/Overlay$Snappable", DoNotGenerateAcw=true)]
		internal class ISnappableInvoker : global::Java.Lang.Object, ISnappable {
			/// <summary>
			/// Resolved once when the invoker type is initialised, and used only by Validate for
			/// the instance-of check.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/amazon/geo/maps/Overlay$Snappable");

			/// <summary>
			/// Global reference to this object's own Java class. It is kept per instance because
			/// wrapped objects can have different implementing classes.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Validate runs as the base-constructor argument, so an object that does not implement
			/// Snappable throws before the wrapper takes the handle.
			/// </summary>
			public ISnappableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is valid only in the current JNI
				// frame. Promoting it to a global reference and deleting the local keeps the class
				// usable for later calls.
				var type = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (type);
				JNIEnv.DeleteLocalRef (type);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ISnappableInvoker); }
			}

			/// <summary>
			/// Returns an existing managed peer for the handle or builds one; the interface's
			/// Register attribute names this invoker as the type to build.
			/// </summary>
			public static ISnappable GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ISnappable> (handle, transfer);
			}

			/// <summary>
			/// For example, a handle to an object whose class lacks Overlay$Snappable fails
			/// IsInstanceOf, and the exception message names that class and the Snappable type.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format (
							"Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle),
							"com.amazon.geo.maps.Overlay.Snappable"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference at most once, since zeroing it makes a second
			/// Dispose skip the delete. Base disposal then handles the object handle itself.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// The delegate is static as in Overlay, but the method ID is an instance field because
			/// it is looked up on this instance's class_ref, which can differ between wrapped
			/// objects.
			/// </summary>
			static Delegate cb_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_;
			IntPtr id_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_;
			/// <summary>
			/// Registration handler named in ISnappable.OnSnapToItem's Register attribute, so
			/// managed implementations of the interface are reached through it.
			/// </summary>
			static Delegate GetOnSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_Handler ()
			{
				if (cb_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_ == null)
					cb_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, int, IntPtr, IntPtr, bool>) n_OnSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_);
				return cb_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_;
			}

			/// <summary>
			/// Java-to-managed path that forwards to the managed ISnappable behind the object. The
			/// two ints pass unchanged, and the Point and MapView are wrapped.
			/// </summary>
			static bool n_OnSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, IntPtr native_p2, IntPtr native_p3)
			{
				global::Amazon.Geo.Maps.Overlay.ISnappable __this = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.Overlay.ISnappable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Graphics.Point p2 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Point> (native_p2, JniHandleOwnership.DoNotTransfer);
				global::Amazon.Geo.Maps.MapView p3 = global::Java.Lang.Object.GetObject<global::Amazon.Geo.Maps.MapView> (native_p3, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.OnSnapToItem (p0, p1, p2, p3);
				return __ret;
			}

			/// <summary>
			/// Always calls virtually into Java, because the invoker only stands for Java
			/// implementations and has no managed override to bypass.
			/// </summary>
			public bool OnSnapToItem (int p0, int p1, global::Android.Graphics.Point p2, global::Amazon.Geo.Maps.MapView p3)
			{
				if (id_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_ == IntPtr.Zero)
					id_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_ = JNIEnv.GetMethodID (class_ref, "onSnapToItem", "(IILandroid/graphics/Point;Lcom/amazon/geo/maps/MapView;)Z");
				bool __ret = JNIEnv.CallBooleanMethod (Handle, id_onSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
				return __ret;
			}

		}
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.amazon.geo.maps']/class[@name='Overlay']/interface[@name='Snappable']"
		[global::Android.Runtime.Register ("com/amazon/geo/maps/Overlay$Snappable", "", "Amazon.Geo.Maps.Overlay/ISnappableInvoker")]
		public interface ISnappable : IJavaObject {
			/// <summary>
			/// The Register attribute names the handler together with the invoker type and its
			/// assembly, so a managed class implementing ISnappable has OnSnapToItem registered
			/// through that handler. The bool result goes back to Java.
			/// </summary>
			[Register ("onSnapToItem", "(IILandroid/graphics/Point;Lcom/amazon/geo/maps/MapView;)Z", "GetOnSnapToItem_IILandroid_graphics_Point_Lcom_amazon_geo_maps_MapView_Handler:Amazon.Geo.Maps.Overlay/ISnappableInvoker, Amazon.Maps")]
			bool OnSnapToItem (int p0, int p1, global::Android.Graphics.Point p2, global::Amazon.Geo.Maps.MapView p3);
		} // ISnappable
	} // Overlay
}
