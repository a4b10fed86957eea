/*
 * Binds the Java class BasePurchasingObserver to a managed class, so that Java can deliver its
 * five callbacks to managed overrides. Each callback uses three static members that work together:
 * a cached delegate, a handler getter named in the Register attribute, and an n_ entry point. The
 * n_ entry point wraps the raw JNI pointers and calls the virtual managed method. The managed
 * methods go the other way and call the Java method through a method ID that is looked up on first
 * use. Every call shares class_ref, ThresholdClass and ThresholdType, which decide whether a call
 * dispatches virtually or goes straight to the Java base implementation.
 */
using System;
using Android.Content;
using Android.Runtime;

namespace Amazon.InApp.Purchasing {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.inapp.purchasing']/class[@name='BasePurchasingObserver']"
	[global::Android.Runtime.Register ("com/amazon/inapp/purchasing/BasePurchasingObserver", DoNotGenerateAcw=true)]
	public class BasePurchasingObserver : global::Amazon.InApp.Purchasing.PurchasingObserver {

		/// <summary>
		/// Holds the Java class handle; it starts as IntPtr.Zero, and class_ref fills it on first
		/// use and reuses it afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("com/amazon/inapp/purchasing/BasePurchasingObserver", ref java_class_handle); }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType set the rule for every method below: an instance of
		/// exactly this type dispatches virtually, while any subclass instance calls this class's
		/// Java method non-virtually.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (BasePurchasingObserver); }
		}

		/// <summary>
		/// Wraps an existing Java object and creates none; transfer says whether this wrapper takes
		/// over the given reference.
		/// </summary>
		protected BasePurchasingObserver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Constructor method ID, looked up on the first construction of a plain
		/// BasePurchasingObserver and reused after that.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_;

		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public BasePurchasingObserver (Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already present when the object was bound before this body ran, and
			// creating a second Java object for it would be wrong.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the Java object is created from the Java type registered for
			// GetType() rather than from class_ref, so Java calls on it reach the subclass
			// overrides. Setting the handle between StartCreateInstance and FinishCreateInstance
			// binds this wrapper to the Java object before the Java constructor runs.
			if (GetType () != typeof (BasePurchasingObserver)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (context)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", new JValue (context));
				return;
			}

			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			// Plain instances use the cached constructor ID, and TransferLocalRef lets the wrapper
			// take the local reference that the allocation returns.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, new JValue (context)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, new JValue (context));
		}

		/// <summary>
		/// Delegate built once and handed to the runtime when it binds Java's onGetUserIdResponse
		/// to managed code; each callback below repeats this pattern.
		/// </summary>
		static Delegate cb_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_;

		/// <summary>
		/// The runtime finds this getter because it is named as the third argument of the Register
		/// attribute on OnGetUserIdResponse.
		/// </summary>
		static Delegate GetOnGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_Handler ()
		{
			if (cb_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_ == null)
				cb_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_);
			return cb_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_;
		}

		/// <summary>
		/// Entry point from Java. Both pointers are wrapped with DoNotTransfer because the Java
		/// caller owns the references, and the call goes through the virtual method so that a
		/// subclass override receives it.
		/// </summary>
		static void n_OnGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_ (IntPtr jnienv, IntPtr native__this, IntPtr native_getUserIdResponse)
		{
			var observer = Java.Lang.Object.GetObject<BasePurchasingObserver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var response = Java.Lang.Object.GetObject<GetUserIdResponse> (native_getUserIdResponse, JniHandleOwnership.DoNotTransfer);
			observer.OnGetUserIdResponse (response);
		}

		static IntPtr id_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_;

		[Register ("onGetUserIdResponse", "(Lcom/amazon/inapp/purchasing/GetUserIdResponse;)V", "GetOnGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_Handler")]
		public override void OnGetUserIdResponse (GetUserIdResponse getUserIdResponse)
		{
			if (id_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_ == IntPtr.Zero)
				id_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_ = JNIEnv.GetMethodID (class_ref, "onGetUserIdResponse", "(Lcom/amazon/inapp/purchasing/GetUserIdResponse;)V");

			// Example: a subclass MyObserver overrides this method and calls
			// base.OnGetUserIdResponse. GetType() is MyObserver, not ThresholdType, so the else
			// branch calls the Java base method non-virtually. A virtual call would reach
			// MyObserver's Java override, come back through n_OnGetUserIdResponse and run the
			// managed override again without end.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onGetUserIdResponse_Lcom_amazon_inapp_purchasing_GetUserIdResponse_, new JValue (getUserIdResponse));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onGetUserIdResponse", "(Lcom/amazon/inapp/purchasing/GetUserIdResponse;)V"), new JValue (getUserIdResponse));
		}

		static Delegate cb_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_;

		static Delegate GetOnItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_Handler ()
		{
			if (cb_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_ == null)
				cb_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_);
			return cb_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_;
		}

		/// <summary>
		/// Same flow as the user ID callback: it wraps the caller-owned references without taking
		/// them and calls the virtual OnItemDataResponse.
		/// </summary>
		static void n_OnItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_ (IntPtr jnienv, IntPtr native__this, IntPtr native_itemDataResponse)
		{
			var observer = Java.Lang.Object.GetObject<BasePurchasingObserver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var response = Java.Lang.Object.GetObject<ItemDataResponse> (native_itemDataResponse, JniHandleOwnership.DoNotTransfer);
			observer.OnItemDataResponse (response);
		}

		static IntPtr id_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_;

		[Register ("onItemDataResponse", "(Lcom/amazon/inapp/purchasing/ItemDataResponse;)V", "GetOnItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_Handler")]
		public override void OnItemDataResponse (ItemDataResponse itemDataResponse)
		{
			if (id_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_ == IntPtr.Zero)
				id_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_ = JNIEnv.GetMethodID (class_ref, "onItemDataResponse", "(Lcom/amazon/inapp/purchasing/ItemDataResponse;)V");

			// Same split as in OnGetUserIdResponse: the exact type dispatches virtually, and a
			// subclass reaches the Java base method directly.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onItemDataResponse_Lcom_amazon_inapp_purchasing_ItemDataResponse_, new JValue (itemDataResponse));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onItemDataResponse", "(Lcom/amazon/inapp/purchasing/ItemDataResponse;)V"), new JValue (itemDataResponse));
		}

		static Delegate cb_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_;

		static Delegate GetOnPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_Handler ()
		{
			if (cb_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_ == null)
				cb_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_);
			return cb_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_;
		}

		/// <summary>
		/// Java's onPurchaseResponse arrives here, and the response wrapper does not own its
		/// reference.
		/// </summary>
		static void n_OnPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_ (IntPtr jnienv, IntPtr native__this, IntPtr native_purchaseResponse)
		{
			var observer = Java.Lang.Object.GetObject<BasePurchasingObserver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var response = Java.Lang.Object.GetObject<PurchaseResponse> (native_purchaseResponse, JniHandleOwnership.DoNotTransfer);
			observer.OnPurchaseResponse (response);
		}

		static IntPtr id_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_;

		[Register ("onPurchaseResponse", "(Lcom/amazon/inapp/purchasing/PurchaseResponse;)V", "GetOnPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_Handler")]
		public override void OnPurchaseResponse (PurchaseResponse purchaseResponse)
		{
			if (id_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_ == IntPtr.Zero)
				id_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_ = JNIEnv.GetMethodID (class_ref, "onPurchaseResponse", "(Lcom/amazon/inapp/purchasing/PurchaseResponse;)V");

			// A subclass that calls base here reaches the Java implementation non-virtually, which
			// keeps the call from looping back into the override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onPurchaseResponse_Lcom_amazon_inapp_purchasing_PurchaseResponse_, new JValue (purchaseResponse));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onPurchaseResponse", "(Lcom/amazon/inapp/purchasing/PurchaseResponse;)V"), new JValue (purchaseResponse));
		}

		static Delegate cb_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_;

		static Delegate GetOnPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_Handler ()
		{
			if (cb_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_ == null)
				cb_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_);
			return cb_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_;
		}

		/// <summary>
		/// The purchase-updates callback follows the same wrap-and-dispatch steps as the other
		/// object callbacks.
		/// </summary>
		static void n_OnPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_ (IntPtr jnienv, IntPtr native__this, IntPtr native_purchaseUpdatesResponse)
		{
			var observer = Java.Lang.Object.GetObject<BasePurchasingObserver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var response = Java.Lang.Object.GetObject<PurchaseUpdatesResponse> (native_purchaseUpdatesResponse, JniHandleOwnership.DoNotTransfer);
			observer.OnPurchaseUpdatesResponse (response);
		}

		static IntPtr id_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_;

		[Register ("onPurchaseUpdatesResponse", "(Lcom/amazon/inapp/purchasing/PurchaseUpdatesResponse;)V", "GetOnPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_Handler")]
		public override void OnPurchaseUpdatesResponse (PurchaseUpdatesResponse purchaseUpdatesResponse)
		{
			if (id_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_ == IntPtr.Zero)
				id_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_ = JNIEnv.GetMethodID (class_ref, "onPurchaseUpdatesResponse", "(Lcom/amazon/inapp/purchasing/PurchaseUpdatesResponse;)V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onPurchaseUpdatesResponse_Lcom_amazon_inapp_purchasing_PurchaseUpdatesResponse_, new JValue (purchaseUpdatesResponse));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onPurchaseUpdatesResponse", "(Lcom/amazon/inapp/purchasing/PurchaseUpdatesResponse;)V"), new JValue (purchaseUpdatesResponse));
		}

		/// <summary>
		/// This callback takes a JNI boolean rather than an object, so its delegate type is
		/// Action&lt;IntPtr, IntPtr, bool&gt; and the argument needs no wrapping.
		/// </summary>
		static Delegate cb_onSdkAvailable_Z;

		static Delegate GetOnSdkAvailable_ZHandler ()
		{
			if (cb_onSdkAvailable_Z == null)
				cb_onSdkAvailable_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_OnSdkAvailable_Z);
			return cb_onSdkAvailable_Z;
		}

		static void n_OnSdkAvailable_Z (IntPtr jnienv, IntPtr native__this, bool isSandboxMode)
		{
			var observer = Java.Lang.Object.GetObject<BasePurchasingObserver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			observer.OnSdkAvailable (isSandboxMode);
		}

		static IntPtr id_onSdkAvailable_Z;

		[Register ("onSdkAvailable", "(Z)V", "GetOnSdkAvailable_ZHandler")]
		public override void OnSdkAvailable (bool isSandboxMode)
		{
			if (id_onSdkAvailable_Z == IntPtr.Zero)
				id_onSdkAvailable_Z = JNIEnv.GetMethodID (class_ref, "onSdkAvailable", "(Z)V");

			// The bool is passed as a JValue, and dispatch uses the same exact-type test as the
			// other callbacks.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onSdkAvailable_Z, new JValue (isSandboxMode));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onSdkAvailable", "(Z)V"), new JValue (isSandboxMode));
		}

	} /* class BasePurchasingObserver */
}
