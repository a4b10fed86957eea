/*
 * Read-only wrapper over a Java GetUserIdResponse that gives its request ID, user ID and status
 * through Java getters. Each getter resolves its method ID on first use, then converts the
 * returned local reference and takes ownership of it. Instances are made only from Java
 * references, such as the one n_OnGetUserIdResponse receives.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Amazon.InApp.Purchasing {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.inapp.purchasing']/class[@name='GetUserIdResponse']"
	[global::Android.Runtime.Register ("com/amazon/inapp/purchasing/GetUserIdResponse", DoNotGenerateAcw=true)]
	public sealed partial class GetUserIdResponse : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("com/amazon/inapp/purchasing/GetUserIdResponse", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (GetUserIdResponse); }
		}

		internal GetUserIdResponse (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_getRequestId;

		public string RequestId {
			[Register ("getRequestId", "()Ljava/lang/String;", "GetGetRequestIdHandler")]
			get {
				if (id_getRequestId == IntPtr.Zero)
					id_getRequestId = JNIEnv.GetMethodID (class_ref, "getRequestId", "()Ljava/lang/String;");
				// GetString copies the Java string into a managed string, and TransferLocalRef
				// releases the local reference afterwards.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getRequestId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getUserId;

		public string UserId {
			[Register ("getUserId", "()Ljava/lang/String;", "GetGetUserIdHandler")]
			get {
				if (id_getUserId == IntPtr.Zero)
					id_getUserId = JNIEnv.GetMethodID (class_ref, "getUserId", "()Ljava/lang/String;");
				// Same conversion as RequestId, through the cached getUserId method ID.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getUserId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getUserIdRequestStatus;

		public GetUserIdRequestStatus UserIdRequestStatus {
			[Register ("getUserIdRequestStatus", "()Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;", "GetGetUserIdRequestStatusHandler")]
			get {
				if (id_getUserIdRequestStatus == IntPtr.Zero)
					id_getUserIdRequestStatus = JNIEnv.GetMethodID (class_ref, "getUserIdRequestStatus", "()Lcom/amazon/inapp/purchasing/GetUserIdResponse$GetUserIdRequestStatus;");
				// Returns the nested enum wrapper, which owns the reference returned by
				// getUserIdRequestStatus.
				return Java.Lang.Object.GetObject<GetUserIdRequestStatus> (JNIEnv.CallObjectMethod (Handle, id_getUserIdRequestStatus), JniHandleOwnership.TransferLocalRef);
			}
		}

	} /* class GetUserIdResponse */
}
