/*
 * Exposes the Java enum GetUserIdRequestStatus, which is nested in GetUserIdResponse. Its two
 * constants are read from and written to Java static fields, and its valueOf and values methods
 * are called statically. Every member resolves its field or method ID against class_ref on first
 * use and caches it. Wrappers built from returned references take ownership of those references.
 */
using System;
using Android.Runtime;

namespace Amazon.InApp.Purchasing {
	public partial class GetUserIdResponse {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.inapp.purchasing']/class[@name='GetUserIdResponse.GetUserIdRequestStatus']"
		[global::Android.Runtime.Register ("com/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus", DoNotGenerateAcw=true)]
		public sealed partial class GetUserIdRequestStatus : global::Java.Lang.Enum {

			/// <summary>
			/// Field ID cached and shared by the getter and setter of Failed.
			/// </summary>
			static IntPtr FAILED_jfieldId;

			[Register ("FAILED")]
			public static GetUserIdRequestStatus Failed {
				get {
					if (FAILED_jfieldId == IntPtr.Zero)
						FAILED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FAILED", "Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
					IntPtr native_value = JNIEnv.GetStaticObjectField (class_ref, FAILED_jfieldId);
					// TransferLocalRef hands the local reference from GetStaticObjectField to the
					// wrapper, so this code does not delete it.
					return Java.Lang.Object.GetObject<GetUserIdRequestStatus> (native_value, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (FAILED_jfieldId == IntPtr.Zero)
						FAILED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FAILED", "Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
					// Once set, the static field keeps its own reference, so the temporary local
					// handle is deleted right after the write.
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, FAILED_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			static IntPtr SUCCESSFUL_jfieldId;

			[Register ("SUCCESSFUL")]
			public static GetUserIdRequestStatus Successful {
				get {
					if (SUCCESSFUL_jfieldId == IntPtr.Zero)
						SUCCESSFUL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUCCESSFUL", "Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
					IntPtr native_value = JNIEnv.GetStaticObjectField (class_ref, SUCCESSFUL_jfieldId);
					return Java.Lang.Object.GetObject<GetUserIdRequestStatus> (native_value, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (SUCCESSFUL_jfieldId == IntPtr.Zero)
						SUCCESSFUL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUCCESSFUL", "Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
					// Same steps as the Failed setter: a temporary local handle is written to the
					// field and then released.
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, SUCCESSFUL_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get { return JNIEnv.FindClass ("com/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (GetUserIdRequestStatus); }
			}

			/// <summary>
			/// Internal, so instances come only from Java references, as in the properties and
			/// methods of this class.
			/// </summary>
			internal GetUserIdRequestStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			static IntPtr id_valueOf_Ljava_lang_String_;

			[Register ("valueOf", "(Ljava/lang/String;)Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;", "")]
			public static GetUserIdRequestStatus ValueOf (string name)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
				// The Java string is a local reference owned here and deleted once valueOf has
				// returned, while the result wrapper takes the reference that valueOf returned.
				IntPtr native_name = JNIEnv.NewString (name);
				GetUserIdRequestStatus result = Java.Lang.Object.GetObject<GetUserIdRequestStatus> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_name)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_name);
				return result;
			}

			static IntPtr id_values;

			[Register ("values", "()[Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;", "")]
			public static GetUserIdRequestStatus[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
				// GetArray turns the returned Java array into a managed array of wrappers and
				// takes the array's local reference.
				return (GetUserIdRequestStatus[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (GetUserIdRequestStatus));
			}

		} /* class GetUserIdResponse.GetUserIdRequestStatus */
	}
}
