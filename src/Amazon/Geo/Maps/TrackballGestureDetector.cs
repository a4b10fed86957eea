/*
 * Binds a Java gesture-detector class to managed code in both directions. A managed call on any
 * member looks up and caches a JNI method ID on first use, then calls the Java method on Handle.
 * That call is virtual for this exact type and non-virtual on the bound class for a managed
 * subclass. Java calls into managed overrides enter through the static n_ methods, reached by
 * delegates that the Get...Handler methods named in each Register attribute build once; each n_
 * method finds the managed wrapper and forwards to the public member. Every path rests on
 * class_ref, which resolves the Java class and caches it.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Amazon.Geo.Maps
{
	[global::Android.Runtime.Register ("com/amazon/geo/maps/TrackballGestureDetector", DoNotGenerateAcw=true)]
	public class TrackballGestureDetector : global::Java.Lang.Object
	{
		/// <summary>
		/// Cache for the resolved Java class reference; JNIEnv.FindClass fills it on the first read
		/// of class_ref and returns it on later reads.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("com/amazon/geo/maps/TrackballGestureDetector", ref java_class_handle); }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the boundary between this bound class and managed
		/// subclasses; every member compares GetType() with ThresholdType to choose its call path.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (TrackballGestureDetector); }
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one; transfer tells the base how to
		/// treat ownership of javaReference.
		/// </summary>
		protected TrackballGestureDetector (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID of the Java no-argument constructor, looked up once and reused by each later
		/// direct construction.
		/// </summary>
		static IntPtr id_ctor;
		[Register (".ctor", "()V", "")]
		public TrackballGestureDetector ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached, so no second Java instance
			// is created.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs an instance of its own generated Java type, so creation
			// goes through GetType() rather than class_ref, which would build a plain instance
			// without the subclass's overrides.
			if (GetType () != typeof (TrackballGestureDetector)) {
				// StartCreateInstance allocates the Java object and TransferLocalRef hands its
				// local reference to this wrapper. FinishCreateInstance then runs the ()V
				// constructor, so Handle is already set if that constructor calls back into
				// managed code.
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
				return;
			}

			// Only the exact bound type reaches this point; it uses the cached constructor ID on
			// class_ref.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
		}

		/// <summary>
		/// Delegate handed to the JNI registration machinery so Java calls to getCurrentDownX can
		/// reach a managed override.
		/// </summary>
		static Delegate cb_getCurrentDownX;
		/// <summary>
		/// Named in the Register attribute on CurrentDownX; creates the delegate on first request
		/// and returns the cached one afterwards.
		/// </summary>
		static Delegate GetGetCurrentDownXHandler ()
		{
			if (cb_getCurrentDownX == null)
				cb_getCurrentDownX = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetCurrentDownX);
			return cb_getCurrentDownX;
		}

		/// <summary>
		/// Entry point from Java: finds the managed wrapper for native__this without taking
		/// ownership of that reference, then reads the virtual CurrentDownX so that an override
		/// runs.
		/// </summary>
		static float n_GetCurrentDownX (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.CurrentDownX;
		}

		/// <summary>
		/// JNI method ID for getCurrentDownX, resolved against class_ref on the first read and
		/// reused afterwards.
		/// </summary>
		static IntPtr id_getCurrentDownX;
		public virtual float CurrentDownX {
			[Register ("getCurrentDownX", "()F", "GetGetCurrentDownXHandler")]
			get {
				if (id_getCurrentDownX == IntPtr.Zero)
					id_getCurrentDownX = JNIEnv.GetMethodID (class_ref, "getCurrentDownX", "()F");

				// For this exact type a normal virtual call is enough. For a managed subclass, a
				// virtual call could dispatch to the subclass's Java override and from there back
				// into this getter. The non-virtual call on ThresholdClass reaches the Java
				// implementation directly; that path looks up its method ID on every call instead
				// of using the cache.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod (Handle, id_getCurrentDownX);
				else
					return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCurrentDownX", "()F"));
			}
		}

		/// <summary>
		/// Same delegate, callback and lookup pattern as CurrentDownX, here for getCurrentDownY.
		/// </summary>
		static Delegate cb_getCurrentDownY;
		static Delegate GetGetCurrentDownYHandler ()
		{
			if (cb_getCurrentDownY == null)
				cb_getCurrentDownY = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetCurrentDownY);
			return cb_getCurrentDownY;
		}

		static float n_GetCurrentDownY (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.CurrentDownY;
		}

		static IntPtr id_getCurrentDownY;
		public virtual float CurrentDownY {
			[Register ("getCurrentDownY", "()F", "GetGetCurrentDownYHandler")]
			get {
				if (id_getCurrentDownY == IntPtr.Zero)
					id_getCurrentDownY = JNIEnv.GetMethodID (class_ref, "getCurrentDownY", "()F");

				// The float returned by Java passes through unchanged on both dispatch paths.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod (Handle, id_getCurrentDownY);
				else
					return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCurrentDownY", "()F"));
			}
		}

		/// <summary>
		/// Handler for Java calls to getFirstDownX, created on first request and then reused.
		/// </summary>
		static Delegate cb_getFirstDownX;
		static Delegate GetGetFirstDownXHandler ()
		{
			if (cb_getFirstDownX == null)
				cb_getFirstDownX = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFirstDownX);
			return cb_getFirstDownX;
		}

		static float n_GetFirstDownX (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FirstDownX;
		}

		static IntPtr id_getFirstDownX;
		public virtual float FirstDownX {
			[Register ("getFirstDownX", "()F", "GetGetFirstDownXHandler")]
			get {
				if (id_getFirstDownX == IntPtr.Zero)
					id_getFirstDownX = JNIEnv.GetMethodID (class_ref, "getFirstDownX", "()F");

				// Virtual call for the exact type, non-virtual call on the bound Java class for
				// subclasses, as in CurrentDownX.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod (Handle, id_getFirstDownX);
				else
					return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFirstDownX", "()F"));
			}
		}

		/// <summary>
		/// Delegate and handler for getFirstDownY, following the same once-only creation.
		/// </summary>
		static Delegate cb_getFirstDownY;
		static Delegate GetGetFirstDownYHandler ()
		{
			if (cb_getFirstDownY == null)
				cb_getFirstDownY = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetFirstDownY);
			return cb_getFirstDownY;
		}

		static float n_GetFirstDownY (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.FirstDownY;
		}

		static IntPtr id_getFirstDownY;
		public virtual float FirstDownY {
			[Register ("getFirstDownY", "()F", "GetGetFirstDownYHandler")]
			get {
				if (id_getFirstDownY == IntPtr.Zero)
					id_getFirstDownY = JNIEnv.GetMethodID (class_ref, "getFirstDownY", "()F");

				// Same two-way dispatch; the subclass path resolves getFirstDownY again on every
				// call.
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod (Handle, id_getFirstDownY);
				else
					return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFirstDownY", "()F"));
			}
		}

		/// <summary>
		/// The boolean members use a Func returning bool, and CallBooleanMethod with the JNI return
		/// code Z; otherwise they match the float getters.
		/// </summary>
		static Delegate cb_isDoubleTap;
		static Delegate GetIsDoubleTapHandler ()
		{
			if (cb_isDoubleTap == null)
				cb_isDoubleTap = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDoubleTap);
			return cb_isDoubleTap;
		}

		static bool n_IsDoubleTap (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDoubleTap;
		}

		static IntPtr id_isDoubleTap;
		public virtual bool IsDoubleTap {
			[Register ("isDoubleTap", "()Z", "GetIsDoubleTapHandler")]
			get {
				if (id_isDoubleTap == IntPtr.Zero)
					id_isDoubleTap = JNIEnv.GetMethodID (class_ref, "isDoubleTap", "()Z");

				// Virtual call for the exact type, non-virtual on ThresholdClass for subclasses.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isDoubleTap);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isDoubleTap", "()Z"));
			}
		}

		/// <summary>
		/// Handler and callback for isScroll, built the same way as the other boolean members.
		/// </summary>
		static Delegate cb_isScroll;
		static Delegate GetIsScrollHandler ()
		{
			if (cb_isScroll == null)
				cb_isScroll = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsScroll);
			return cb_isScroll;
		}

		static bool n_IsScroll (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsScroll;
		}

		static IntPtr id_isScroll;
		public virtual bool IsScroll {
			[Register ("isScroll", "()Z", "GetIsScrollHandler")]
			get {
				if (id_isScroll == IntPtr.Zero)
					id_isScroll = JNIEnv.GetMethodID (class_ref, "isScroll", "()Z");

				// Same dispatch choice as the other getters, keyed on GetType() against
				// ThresholdType.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isScroll);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isScroll", "()Z"));
			}
		}

		/// <summary>
		/// Handler and callback for isTap, created once and cached.
		/// </summary>
		static Delegate cb_isTap;
		static Delegate GetIsTapHandler ()
		{
			if (cb_isTap == null)
				cb_isTap = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsTap);
			return cb_isTap;
		}

		static bool n_IsTap (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsTap;
		}

		static IntPtr id_isTap;
		public virtual bool IsTap {
			[Register ("isTap", "()Z", "GetIsTapHandler")]
			get {
				if (id_isTap == IntPtr.Zero)
					id_isTap = JNIEnv.GetMethodID (class_ref, "isTap", "()Z");

				// Same dispatch choice; the cached id_isTap is used only on the virtual path.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isTap);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isTap", "()Z"));
			}
		}

		/// <summary>
		/// Typed as an Action because the Java method returns void and takes one object reference
		/// after the environment and target pointers.
		/// </summary>
		static Delegate cb_analyze_Landroid_view_MotionEvent_;
		static Delegate GetAnalyze_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_analyze_Landroid_view_MotionEvent_ == null)
				cb_analyze_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Analyze_Landroid_view_MotionEvent_);
			return cb_analyze_Landroid_view_MotionEvent_;
		}

		static void n_Analyze_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The MotionEvent is wrapped without taking ownership, so its reference stays with the
			// JNI call that passed it; the event then goes to the virtual Analyze, where an
			// override can handle it.
			MotionEvent p0 = global::Java.Lang.Object.GetObject<MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Analyze (p0);
		}

		static IntPtr id_analyze_Landroid_view_MotionEvent_;
		[Register ("analyze", "(Landroid/view/MotionEvent;)V", "GetAnalyze_Landroid_view_MotionEvent_Handler")]
		public virtual void Analyze (MotionEvent p0)
		{
			if (id_analyze_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_analyze_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "analyze", "(Landroid/view/MotionEvent;)V");

			// The event travels as a one-element JValue array that matches the single parameter in
			// the (Landroid/view/MotionEvent;)V signature.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_analyze_Landroid_view_MotionEvent_, new JValue [] { new JValue (p0) });
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "analyze", "(Landroid/view/MotionEvent;)V"), new JValue [] { new JValue (p0) });
		}

		static Delegate cb_registerLongPressCallback_Ljava_lang_Runnable_;
		static Delegate GetRegisterLongPressCallback_Ljava_lang_Runnable_Handler ()
		{
			if (cb_registerLongPressCallback_Ljava_lang_Runnable_ == null)
				cb_registerLongPressCallback_Ljava_lang_Runnable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RegisterLongPressCallback_Ljava_lang_Runnable_);
			return cb_registerLongPressCallback_Ljava_lang_Runnable_;
		}

		/// <summary>
		/// Java callback: resolves the target and the Runnable argument to managed wrappers without
		/// taking ownership, then forwards to the virtual RegisterLongPressCallback.
		/// </summary>
		static void n_RegisterLongPressCallback_Ljava_lang_Runnable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			IRunnable p0 = global::Java.Lang.Object.GetObject<IRunnable> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RegisterLongPressCallback (p0);
		}

		static IntPtr id_registerLongPressCallback_Ljava_lang_Runnable_;
		[Register ("registerLongPressCallback", "(Ljava/lang/Runnable;)V", "GetRegisterLongPressCallback_Ljava_lang_Runnable_Handler")]
		public virtual void RegisterLongPressCallback (IRunnable p0)
		{
			if (id_registerLongPressCallback_Ljava_lang_Runnable_ == IntPtr.Zero)
				id_registerLongPressCallback_Ljava_lang_Runnable_ = JNIEnv.GetMethodID (class_ref, "registerLongPressCallback", "(Ljava/lang/Runnable;)V");

			// The runnable goes to Java as the only JValue argument, on whichever of the two
			// dispatch paths applies.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_registerLongPressCallback_Ljava_lang_Runnable_, new JValue [] { new JValue (p0) });
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "registerLongPressCallback", "(Ljava/lang/Runnable;)V"), new JValue [] { new JValue (p0) });
		}

		/// <summary>
		/// ScrollX and ScrollY are bound as methods rather than properties, but their handlers and
		/// callbacks match the float getters.
		/// </summary>
		static Delegate cb_scrollX;
		static Delegate GetScrollXHandler ()
		{
			if (cb_scrollX == null)
				cb_scrollX = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_ScrollX);
			return cb_scrollX;
		}

		static float n_ScrollX (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ScrollX ();
		}

		static IntPtr id_scrollX;
		[Register ("scrollX", "()F", "GetScrollXHandler")]
		public virtual float ScrollX ()
		{
			if (id_scrollX == IntPtr.Zero)
				id_scrollX = JNIEnv.GetMethodID (class_ref, "scrollX", "()F");

			// Cached ID on the virtual path; on the subclass path scrollX is looked up each time.
			if (GetType () == ThresholdType)
				return JNIEnv.CallFloatMethod (Handle, id_scrollX);
			else
				return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "scrollX", "()F"));
		}

		static Delegate cb_scrollY;
		static Delegate GetScrollYHandler ()
		{
			if (cb_scrollY == null)
				cb_scrollY = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_ScrollY);
			return cb_scrollY;
		}

		static float n_ScrollY (IntPtr jnienv, IntPtr native__this)
		{
			TrackballGestureDetector __this = global::Java.Lang.Object.GetObject<TrackballGestureDetector> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ScrollY ();
		}

		static IntPtr id_scrollY;
		[Register ("scrollY", "()F", "GetScrollYHandler")]
		public virtual float ScrollY ()
		{
			if (id_scrollY == IntPtr.Zero)
				id_scrollY = JNIEnv.GetMethodID (class_ref, "scrollY", "()F");

			// Same dispatch choice as ScrollX, returning the Java float as is.
			if (GetType () == ThresholdType)
				return JNIEnv.CallFloatMethod (Handle, id_scrollY);
			else
				return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "scrollY", "()F"));
		}
	}
}
