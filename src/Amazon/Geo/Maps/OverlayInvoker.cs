/*
 * Wraps an existing Java Overlay handle by passing the handle and its ownership mode to the
 * Overlay base, and reports this class as its ThresholdType.
 */
using System;
using Android.Runtime;

namespace Amazon.Geo.Maps {
	[global::Android.Runtime.Register ("com/amazon/geo/maps/Overlay", DoNotGenerateAcw=true)]
	internal class OverlayInvoker : Overlay {
		public OverlayInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (OverlayInvoker); }
		}
	}
}
