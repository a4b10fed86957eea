/*
 * Starts the iOS application and holds small platform helpers. Main passes control to UIKit, which
 * creates Program as the delegate because its Register name matches the name given to
 * UIApplication.Main. FinishedLaunching builds and runs the game, then detects the iPad Pro and
 * sets safe-area insets. ReceiveMemoryWarning turns the screen height into a warning tolerance for
 * OnMemoryWarning. FilePicker's nested delegate reports every document-picker outcome as one
 * handler call with a URL collection. Device records one hardware model's traits, and
 * DeviceHardware keeps the current model statically alongside a native sysctlbyname import.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Foundation;
using UIKit;
using Alvatec.InfiniteRunway.Utils;
using System.Runtime.InteropServices;
using ObjCRuntime;
using StoreKit;
using AVFoundation;

namespace Alvatec.InfiniteRunway
{
	[Register ("AppDelegate")]
	public partial class Program : UIApplicationDelegate
	{
		// class-level declarations

		InfiniteRunwayGame game;
		private UIWindow window;
		private Int32 memoryWarningCount = 0;
		private Stopwatch memoryWarningWatch;

		/// <summary>
		/// Only the setter is overridden, and the window UIKit assigns is kept in window.
		/// </summary>
		public override UIWindow Window
		{
			set { window = value; }
		}

		public override void FinishedLaunching (UIApplication app)
		{
			this.game = new InfiniteRunwayGame(); // Creates the game object
			this.game.Run(); // Runs the game (XNA) - initializes GraphicsDevice, content and also our game components
			this.DetectIPadPro ();
			this.SetSafeAreaInsets ();
		} // Handles the launch of the AppDelegate

		static void Main (string[] args)
		{
			// The null principal class keeps the default UIApplication, and "AppDelegate" must
			// stay equal to the Register attribute on Program.
			UIApplication.Main (args, null, "AppDelegate");
		}

		/// <summary>
		/// Handles a low memory warning issued by the system. The number of tolerated warnings depends on the screen size.
		/// </summary>
		public override void ReceiveMemoryWarning (UIApplication application)
        {
			// Screens shorter than 1280 tolerate 2 warnings and taller ones 5, so a height of 1136
			// gives 2 and 2048 gives 5.
			int rhGameMemoryWarningolerance = AssetHelper.ScreenHeight() < 1280 ? 2 : 5;
			//iPad and iPhone ranges differ, so set this device specific value as appropriate.
			OnMemoryWarning(rhGameMemoryWarningolerance);
        }
	}

	public static class FilePicker
	{
		/// <summary>
		/// Each callback calls pickHandler exactly once, so PickHandler must be set before the
		/// picker reports, or the call throws NullReferenceException.
		/// </summary>
		private class PickerDelegate : UIDocumentPickerDelegate
		{
			private Action<IEnumerable<NSUrl>> pickHandler;

			public Action<IEnumerable<NSUrl>> PickHandler
			{
				set { pickHandler = value; }
			}

			public override void WasCancelled (UIDocumentPickerViewController controller)
			{
				// Cancellation is reported as an empty array rather than null, so handlers can
				// iterate the result without a null check.
				this.pickHandler (new NSUrl []{});
			}
			
			public override void DidPickDocument (UIDocumentPickerViewController controller, NSUrl[] urls)
			{
				this.pickHandler (urls);
			}
			
			/// <summary>
			/// A single picked URL is wrapped in a one-element array, so handlers see the same
			/// shape as the multi-URL overload.
			/// </summary>
			public override void DidPickDocument (UIDocumentPickerViewController controller, NSUrl url)
			{
				this.pickHandler (new NSUrl []{url});
			}
		}
	}

	public class MarketplaceReviewTask
    {
		public void Show ()
		{
		}
    }

    /// <summary>
    /// Displays a message box with a message, optional title, and optional buttons.
    /// </summary>
    public class MessageBox
    {
		/// <summary>
		/// Obsolete without the error flag lets existing calls still compile, with only a warning.
		/// </summary>
		[Obsolete ("Obsolete - use ModalAlert.Show() instead")]
		public static void Show (String message)
		{
		}
		
		[Obsolete ("Obsolete - use ModalAlert.Show() instead")]
		public static void Show (String message, String title)
		{
		}

		[Obsolete ("Obsolete - use ModalAlert.Show() instead")]
		public static void Show (String message, String title, MessageBoxButton buttons)
		{
		}
		
		[Obsolete ("Obsolete - use ModalAlert.Show() instead")]
		public static void Show (String message, String title, MessageBoxButton buttons, Action<MessageBoxResult> completed)
		{
		}
	}

    public class WebBrowserTask
    {
		private Uri uri;

		public Uri Uri
		{
			set { uri = value; }
		}
		
		public void Show ()
		{
		}
	}

	public struct Device
	{
		/// <summary>
		/// The last two parameters are optional, so a zoom multiplier of 0.5 and a custom
		/// multiplier of 1 apply unless given.
		/// </summary>
		public Device (
				String deviceName, 
				String deviceIdentifier, 
				Boolean hasNotch, 
				Boolean hasRoundedCorners, 
				Int32 dpi, 
				Double screenInches, 
				float zoomMultiplier = 0.5f,
				float customMultiplier = 1) 
		{
			DeviceName = deviceName;
			DeviceIdentifier = deviceIdentifier;
			HasNotch = hasNotch;
			HasRoundedCorners = hasRoundedCorners;
			Dpi = dpi;
			ScreenInches = screenInches;
			CustomMultiplier = customMultiplier;
			ZoomMultiplier = zoomMultiplier;
		}

		/// <summary>
		/// These are public fields on a struct, so assigning a Device copies every value, and later
		/// edits to the copy do not affect the original.
		/// </summary>
		public String DeviceName;
		public String DeviceIdentifier;
		public Boolean HasNotch;
		public Boolean HasRoundedCorners;
		public Int32 Dpi;
		public Double ScreenInches;
		public float CustomMultiplier;
		public float ZoomMultiplier;
    }

    /// <summary>
    /// Attempts to identify the particular hardware configuration the game is running on
    /// </summary>
    public class DeviceHardware
    {
		public DeviceHardware ()
		{
		}

        /// <summary>
        /// hw.machine is the sysctl name that reports the device's model identifier string.
        /// </summary>
        public const String HardwareProperty = "hw.machine";

        private static String hardwareString;
        private static Device device;

        public static String HardwareString {
			set {
				hardwareString = value;
			}
		}

        public static Device Device {
			set {
				device = value;
			}
		}

        /// <summary>
        /// The output buffer and its length are passed as native-sized raw pointers, so a caller
        /// must allocate and read unmanaged memory itself. A return value of 0 means success.
        /// </summary>
        [DllImport ("/usr/lib/libSystem.dylib", EntryPoint="sysctlbyname")]
		internal static extern int sysctlbyname ([MarshalAs (UnmanagedType.LPStr)] string property, nint output, nint oldLen, nint newp, uint newlen);

        public static void UpdateDeviceHardware ()
		{
		}
    }

    public class UnrecognizedDeviceException : Exception
    {
		public UnrecognizedDeviceException()
		{
		}
	
		public UnrecognizedDeviceException(string message)
			: base(message)
		{
		}
		
		public UnrecognizedDeviceException(string message, Exception inner)
			: base(message, inner)
		{
		}
    }
}
