/*
 * Android implementation of a static platform layer covering several areas: device and memory
 * facts, app version and user agent, native library loading, URL opening, runtime permissions,
 * file sharing and picking, saving images to the gallery, keyboard, secure storage and in-app
 * review. The static constructor fills the device fields from the application context on first
 * use. Initialize must run with the main activity before anything that reads Activity, AppVersion
 * or UserAgent. Permission requests are tracked by request code in a shared dictionary:
 * RequestPermissionAsync awaits an entry that OnRequestPermissionsResult completes, so the
 * activity must forward its permission callback here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Systems;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Tasks;
using Java.Interop;
using Java.IO;
using Java.Lang;
using Java.Util;
using Java.Util.Concurrent;
using Microsoft.Xna.Framework;
using Alvatec.Framework.Models;

namespace Alvatec.Framework {
	public static class Platform {
		public static readonly string OperatingSystem;
		public static readonly string Device;
		public static readonly string Processor;
		public static readonly long TotalMemory;
		/// <summary>
		/// Set by Initialize and null before it; most members below dereference it.
		/// </summary>
		public static Activity Activity { get; private set; }
		/// <summary>
		/// Whitespace delimiters used by UsedMemory to split the contents of /proc/self/statm.
		/// </summary>
		private static char[] separators = new char[] { ' ', '\t', '\n' };
		/// <summary>
		/// Starts at 1 and grows by one for each request that actually prompts the user, so pending
		/// requests never share a code.
		/// </summary>
		private static int nextPermissionRequestCode = 1;
		/// <summary>
		/// Pending permission awaits keyed by request code; RequestPermissionAsync adds entries and
		/// OnRequestPermissionsResult removes them when the matching result arrives.
		/// </summary>
		private static Dictionary<int, TaskCompletionSource<bool>> permissionRequests = new();
		/// <summary>
		/// Request codes for activity results; OpenFilePickerAsync launches with
		/// RequestCodeFilePicker, so the activity's result handler must match on that value.
		/// </summary>
		public static int RequestCodeFilePicker = 11001;
		public static int RequestCodeMediaPicker = 11002;
		public static int RequestCodeMediaCapture = 11003;
		public static int RequestCodePickContact = 11004;

		/// <summary>
		/// Flag values passed straight to dlopen; LoadLibrary only ever uses the default, Lazy.
		/// </summary>
		private enum DLOpenFlags {
			Lazy = 1,
			Now = 2,
			Global = 256,
			Local = 0
		}

		/// <summary>
		/// Kinds accepted by PrepareHapticFeedback and PerformHapticFeedback, whose bodies are
		/// empty on this platform.
		/// </summary>
		public enum HapticFeedback {
			Selection = 0,
			ImpactLight = 1,
			ImpactMedium = 2,
			ImpactHeavy = 3
		}

		[DllImport("dl")]
		private static extern nint dlopen(string filename, DLOpenFlags flags = DLOpenFlags.Lazy);

		[DllImport("dl")]
		private static extern int dlclose(nint handle);

		[DllImport("dl")]
		private static extern nint dlsym(nint handle, string name);

		/// <summary>
		/// Opens a shared library with lazy symbol binding and returns its handle, which is zero
		/// when dlopen fails.
		/// </summary>
		public static nint LoadLibrary(string filename) {
			return dlopen(filename);
		}
		/// <summary>
		/// True only when dlclose reports success by returning 0.
		/// </summary>
		public static bool FreeLibrary(nint handle) {
			return dlclose(handle) == 0;
		}
		/// <summary>
		/// Returns zero when dlsym finds no symbol of that name.
		/// </summary>
		public static nint GetProcAddress(nint handle, string name) {
			return dlsym(handle, name);
		}
		public static Version AppVersion { get; private set; }
		public static int BuildNumber { get; private set; }
		public static string OpenGLESVersion { get; private set; }
		public static string UserAgent { get; private set; }

		/// <summary>
		/// Runs on the first access to Platform, so Application.Context must already exist;
		/// TotalMem is the device's total RAM in bytes.
		/// </summary>
		static Platform() {
			Device = $"{Build.Manufacturer} {Build.Model}";
			Processor = Build.Hardware;
			OperatingSystem = $"Android {Build.VERSION.Release}";
			ActivityManager.MemoryInfo memory = new ActivityManager.MemoryInfo();
			var am = Application.Context.GetSystemService("activity") as ActivityManager;
			am.GetMemoryInfo(memory);
			TotalMemory = memory.TotalMem;
		}

		/// <summary>
		/// Sets current, minimum and maximum to zero whatever the processor index.
		/// </summary>
		public static void GetProcessorFrequencies(int processor, out long current, out long min, out long max) {
			current = 0;
			min = 0;
			max = 0;
		}

		/// <summary>
		/// Combines AppVersion, the OS release, the build display id and the tablet check; any
		/// exception, such as one from a null AppVersion, yields an empty string.
		/// </summary>
		private static string GetUserAgent() {
			try {
				return $"RenleLix/{AppVersion.ToString()} (Linux; {OperatingSystem}; Build/{Build.Display}) {(IsTablet() ? "Tablet" : "Mobile")}";
			} catch (System.Exception) { }
			return string.Empty;
		}		

		/// <summary>
		/// Order matters: Activity and AppVersion are set before GetUserAgent runs, because it
		/// reads AppVersion and calls IsTablet, which reads Activity.
		/// </summary>
		public static void Initialize(Activity activity) {
			Activity = activity;
			PackageManager pm = activity.PackageManager;
			string packageName = activity.PackageName;
			using (var pi = pm.GetPackageInfo(packageName, PackageInfoFlags.MetaData)) {
				// The version code becomes the revision part of AppVersion and is also stored as
				// BuildNumber.
				int versionCode = (int)PackageInfoCompat.GetLongVersionCode(pi);
				string[] parts = pi.VersionName.Split('.');
				if (parts.Length == 2) {
					AppVersion = new Version(int.Parse(parts[0]), int.Parse(parts[1]), 0, versionCode);
				} else if (parts.Length == 3) {
					AppVersion = new Version(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), versionCode);
				} else {
					AppVersion = Version.Parse(pi.VersionName); //.NET will handle it...
				}
				BuildNumber = versionCode;
			}
			var am = activity.GetSystemService("activity") as ActivityManager;
			var mInfo = am.DeviceConfigurationInfo;
			OpenGLESVersion = mInfo.GlEsVersion;
			UserAgent = GetUserAgent();
		}

		/// <summary>
		/// Estimates the physical diagonal in inches from pixel counts over density dpi. Example:
		/// 1600 by 2560 pixels at 320 dpi gives 5 and 8 inches, so sqrt(25 + 64) is about 9.4 and
		/// the device counts as a tablet.
		/// </summary>
		public static bool IsTablet() {
			Display display = Activity.WindowManager.DefaultDisplay;
			DisplayMetrics displayMetrics = new DisplayMetrics();
			display.GetMetrics(displayMetrics);
			double x = Java.Lang.Math.Pow(displayMetrics.WidthPixels / (double)displayMetrics.DensityDpi, 2);
			double y = Java.Lang.Math.Pow(displayMetrics.HeightPixels / (double)displayMetrics.DensityDpi, 2);
			double screenDiagonal = Java.Lang.Math.Sqrt(x + y);
			return screenDiagonal >= 7.0; //7 is the desing for 10" but we can have a good range with 7"
		}

		/// <summary>
		/// Starts a view intent as a new task from the application context; returns false only when
		/// StartActivity throws, for example when no app handles the URL.
		/// </summary>
		public static bool OpenUrl(string url) {
			Context context = Android.App.Application.Context;
			var i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
			i.SetFlags(ActivityFlags.NewTask);
			try {
				context.StartActivity(i);
			} catch { return false; }
			return true;
		}

		/// <summary>
		/// The fallback is tried only when the first URL fails and the fallback is neither null nor
		/// empty; the fallback's own result is discarded.
		/// </summary>
		public static void OpenUrl(string url, string fallbackUrl) {
			if (!OpenUrl(url) && !string.IsNullOrEmpty(fallbackUrl)) {
				OpenUrl(fallbackUrl);
			}
		}

		/// <summary>
		/// Returns true for every URL without checking it.
		/// </summary>
		public static bool CanOpenUrl(string url) {
			return true;
		}

		public enum ThermalStateEnum {
			Unknown = 0,
			Nominal = 1,
			Fair = 2,
			Serious = 3,
			Critical = 4
		}

		/// <summary>
		/// On this platform ThermalState is fixed at Unknown and SystemUpTime at zero.
		/// </summary>
		public static ThermalStateEnum ThermalState => ThermalStateEnum.Unknown;


		public static TimeSpan SystemUpTime => TimeSpan.Zero;

		/// <summary>
		/// Gets the amount of physical memory allocated for the process, in bytes.
		/// </summary>
		public static long UsedMemory {
			get {
				long bytes = -1;
				long pagesize = Os.Sysconf(OsConstants.ScPageSize);
				string statm = System.IO.File.ReadAllText("/proc/self/statm");
				// statm lists sizes in pages, and the second field is the resident set. Example:
				// "30000 4500 ..." with 4096-byte pages gives 4500 * 4096 = 18432000 bytes; fewer
				// than two fields leaves -1.
				string[] sections = statm.Split(separators, 3);
				if (sections.Length >= 2) {
					bytes = long.Parse(sections[1]) * pagesize;
				}
				return bytes;
			}
		}

		/// <summary>
		/// Request for a specific Android permission
		/// See https://developer.android.com/guide/topics/security/permissions
		/// </summary>
		/// <param name="permission"></param>
		/// <returns></returns>
		public static async Task<bool> RequestPermissionAsync(string permission) {
			// A permission that is already granted completes the task at once without prompting.
			// Otherwise the task stays pending until OnRequestPermissionsResult receives this
			// request's code, so the await never ends if the activity does not forward the
			// callback.
			var task = new TaskCompletionSource<bool>();
			Activity activity = Activity;
			if (ContextCompat.CheckSelfPermission(activity.ApplicationContext, permission) != Permission.Granted) {
				var permissions = new string[] { permission };
				int requestCode = nextPermissionRequestCode++;
				permissionRequests.Add(requestCode, task);
				activity.RequestPermissions(permissions, requestCode);
			} else {
				task.SetResult(true);
			}
			bool result = await task.Task;
			return result;
		}

		/// <summary>
		/// This must be called from MainActivity.OnRequestPermissionsResult
		/// </summary>
		/// <param name="requestCode"></param>
		/// <param name="permissions"></param>
		/// <param name="grantResults"></param>
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) {
			// Codes not in the map are ignored. The result is false if any entry is Denied, and an
			// empty grantResults array gives true.
			if (permissionRequests.Remove(requestCode, out var task)) {
				bool result = true;
				foreach (var entry in grantResults) {
					if (entry == Permission.Denied) {
						result = false;
						break;
					}
				}
				task.SetResult(result);
			}
		}

		/// <summary>
		/// Returns as soon as the share intent is started; nothing is awaited. The path must lie in
		/// a location exposed by a FileProvider registered under "&lt;package
		/// name&gt;.fileprovider", or GetUriForFile throws; the read grant lets the receiving app
		/// open the content URI.
		/// </summary>
		public static void ShareFileAsync(string path, string mimeType) {
			Android.Net.Uri fileURI = FileProvider.GetUriForFile(Activity, $"{Activity.PackageName}.fileprovider", new Java.IO.File(path));
			Intent sendIntent = ShareCompat.IntentBuilder.From(Activity)
				.SetType(mimeType)
				.SetStream(fileURI)
				.Intent;
			sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
			ContextCompat.StartActivity(Activity, sendIntent, null);
		}

		/// <summary>
		/// Shows a single-file picker; the chosen file arrives in the activity result for RequestCodeFilePicker
		/// </summary>
		/// <param name="fileTypes">Must be valid MIME types</param>
		/// <param name="pickerTitle"></param>
		/// <returns>Whether the picker was shown</returns>
		public static async Task<bool> OpenFilePickerAsync(string[] fileTypes, string pickerTitle = null) {
			// A denied read permission returns false before any intent is built.
			bool permission = await RequestPermissionAsync(Android.Manifest.Permission.ReadExternalStorage);
			if (permission) {
				Intent intent = new Intent(Intent.ActionOpenDocument);
				// The wildcard type admits every document unless ExtraMimeTypes narrows it below;
				// a null or empty fileTypes keeps the wildcard.
				intent.SetType("*/*");
				intent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
				intent.PutExtra(Intent.ExtraAllowMultiple, false);
				string[] validMimeTypes = fileTypes;
				if (validMimeTypes?.Length > 0) {
					intent.PutExtra(Intent.ExtraMimeTypes, validMimeTypes);
				}
				Intent chooserIntent = Intent.CreateChooser(intent, pickerTitle ?? "Select file");
				try {
					Activity.StartActivityForResult(chooserIntent, RequestCodeFilePicker);
					return true;
				} catch (Android.OS.OperationCanceledException) {
					return false;
				}
			}
			return false;
		}

		public static async Task<bool> SaveImageToPhotoAlbumAsync(string imagePath, string albumName, double latitude, double longitude) {
			// Before Android 10, the file is copied into the public Pictures/albumName folder and
			// registered by path with latitude and longitude columns. From Android 10 on, the GPS
			// position goes into EXIF and the bytes go through a MediaStore entry placed by
			// relative path. Both branches return false when permission is denied or after an
			// exception is tracked.
			if (Build.VERSION.SdkInt < BuildVersionCodes.Q) {
				try {
					bool permission = await RequestPermissionAsync(Android.Manifest.Permission.WriteExternalStorage);
					if (permission) {
						var path = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath,
							albumName,
							System.IO.Path.GetFileName(imagePath)
						);
						Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
						// File.Copy does not overwrite, so a file of the same name already in the
						// album throws and the save returns false.
						System.IO.File.Copy(imagePath, path);
						var values = new ContentValues();
						values.Put(MediaStore.IMediaColumns.Data, path);
						values.Put("latitude", latitude);
						values.Put("longitude", longitude);
						Activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
						return true;
					}
				} catch (System.Exception ex) {
					Analytics.TrackError(ex);
				}
			} else {
				bool permission = await RequestPermissionAsync(Android.Manifest.Permission.WriteExternalStorage);
				if (permission) {
					try {
						var exifInterface = new ExifInterface(imagePath);
						// GPS tags are written into the source file itself before its bytes are copied
						// into the gallery entry.
						exifInterface.SetAttribute(ExifInterface.TagGpsLatitude, CoordinateUtils.DecimalToDMS(latitude));
						exifInterface.SetAttribute(ExifInterface.TagGpsLongitude, CoordinateUtils.DecimalToDMS(longitude));
						exifInterface.SaveAttributes();
						var output = exifInterface.GetAttribute(ExifInterface.TagGpsLatitude);
						var values = new ContentValues();
						values.Put(MediaStore.IMediaColumns.DisplayName, System.IO.Path.GetFileName(imagePath));
						// The entry's MIME type is fixed to image/jpeg for every source file.
						values.Put(MediaStore.IMediaColumns.MimeType, "image/jpeg");
						values.Put(MediaStore.IMediaColumns.OwnerPackageName, "com.alvatec.renlelix");
						values.Put(MediaStore.IMediaColumns.RelativePath, System.IO.Path.Combine(Android.OS.Environment.DirectoryPictures, albumName));
						Android.Net.Uri uri = Activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
						var stream = Activity.ContentResolver.OpenOutputStream(uri);
						// The file's own bytes are copied, so the EXIF tags written above reach the gallery.
						using (var source = System.IO.File.OpenRead(imagePath))
							await source.CopyToAsync(stream);
						stream.Close();
						return true;
					} catch (System.Exception ex) {
						Analytics.TrackError(ex);
					}
				}
			}
			return false;
		}

		public static void PrepareHapticFeedback(HapticFeedback hapticFeedback) {
		}

		public static void PerformHapticFeedback(HapticFeedback hapticFeedback) {
		}

		public static void ShowKeyboard(View view) {
			// Gets the input method service from Game.Activity rather than Platform.Activity. It
			// shows soft input for the view, then also toggles soft input with forced flags.
			var inputMethodManager = (InputMethodManager)Game.Activity.GetSystemService(Context.InputMethodService);
			inputMethodManager.ShowSoftInput(view, ShowFlags.Forced);
			inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
		}

		/// <summary>
		/// The secure storage members pass straight through to SecureStorage; the parameterless
		/// SecureStorageRemove calls PlatformRemoveAll instead of removing a single key.
		/// </summary>
		public static string SecureStorageGet(string key) {
			return SecureStorage.PlatformGet(key);
		}

		public static void SecureStorageSet(string key, string value) {
			SecureStorage.PlatformSet(key, value);
		}

		public static bool SecureStorageRemove(string key) {
			return SecureStorage.PlatformRemove(key);
		}

		public static void SecureStorageRemove() {
			SecureStorage.PlatformRemoveAll();
		}

		public static void RequestReview() {
			RequestReview_Android();
		}

		/// <summary>
		/// Two-step Play in-app review: RequestReviewFlow fetches a ReviewInfo, and its listener
		/// then launches the review flow with it on Platform.Activity. A failed request ends
		/// silently.
		/// </summary>
		public static void RequestReview_Android() {
			//https://developer.android.com/guide/playcore/in-app-review
			IReviewManager reviewManager = ReviewManagerFactory.Create(Activity);
			Com.Google.Android.Play.Core.Tasks.Task request = reviewManager.RequestReviewFlow();
			request.AddOnCompleteListener(new RequestReviewFlowOnCompleteListener(reviewManager));			
		}
		/// <summary>
		/// Keeps the review manager so that the completion callback can launch the flow with the
		/// ReviewInfo from the finished request.
		/// </summary>
		private class RequestReviewFlowOnCompleteListener : Java.Lang.Object, IOnCompleteListener {
			IReviewManager reviewManager;
			public RequestReviewFlowOnCompleteListener(IReviewManager reviewManager) {
				this.reviewManager = reviewManager;
			}
			public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task p0) {
				if (p0.IsSuccessful) {
					var result = p0.GetResult(Java.Lang.Class.FromType(typeof(ReviewInfo)));
					Com.Google.Android.Play.Core.Tasks.Task flow = reviewManager.LaunchReviewFlow(Platform.Activity, (ReviewInfo)result);
					flow.AddOnCompleteListener(new LaunchReviewFlowOnCompleteListener());
				}
			}
		}

		private class LaunchReviewFlowOnCompleteListener : Java.Lang.Object, IOnCompleteListener {
			public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task p0) {
				// The flow has finished. The API does not indicate whether the user
				// reviewed or not, or even whether the review dialog was shown. Thus, no
				// matter the result, we continue our app flow.
			}
		}
	}
}
