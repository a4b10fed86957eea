using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Alvatec.Framework {
	/// <summary>
	/// Static helpers for the desktop host, the members of Platform.Android.cs that neutral code
	/// calls. Secure storage keeps one file a key under the app data folder.
	/// </summary>
	public static class Platform {
		public static Version AppVersion { get; } = typeof(Platform).Assembly.GetName().Version;
		public static string UserAgent { get; } = $"Desktop/{AppVersion} ({RuntimeInformation.OSDescription})";

		private static string SecureStoragePath(string key) {
			return Path.Combine(FileSystem.AppDataRoot, "SecureStorage", key);
		}

		/// <summary>
		/// Hands the address to the desktop's default handler (a browser for web addresses).
		/// </summary>
		public static bool OpenUrl(string url) {
			try {
				Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			} catch { return false; }
			return true;
		}

		public static bool CanOpenUrl(string url) {
			return true;
		}

		/// <summary>
		/// The desktop has no share sheet: the file is opened with its default application.
		/// </summary>
		public static void ShareFileAsync(string path, string mimeType) {
			OpenUrl(path);
		}

		/// <summary>
		/// The desktop build has no system file picker, so none is shown.
		/// </summary>
		/// <returns>Whether the picker was shown</returns>
		public static Task<bool> OpenFilePickerAsync(string[] fileTypes, string pickerTitle = null) {
			return Task.FromResult(false);
		}

		public static string SecureStorageGet(string key) {
			string path = SecureStoragePath(key);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		/// <summary>
		/// A null value removes the key, so a later get returns null as for a key never set.
		/// </summary>
		public static void SecureStorageSet(string key, string value) {
			if (value == null) {
				SecureStorageRemove(key);
				return;
			}
			string path = SecureStoragePath(key);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, value);
			if (!OperatingSystem.IsWindows()) {
				File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
			}
		}

		public static bool SecureStorageRemove(string key) {
			string path = SecureStoragePath(key);
			if (!File.Exists(path)) {
				return false;
			}
			File.Delete(path);
			return true;
		}

		/// <summary>
		/// There is no store review prompt on the desktop.
		/// </summary>
		public static void RequestReview() {
		}
	}
}
