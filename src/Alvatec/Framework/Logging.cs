/*
 * Static debug logging. The level-taking Debug builds a line from the stopwatch's elapsed seconds,
 * the formatted message and a newline. It writes that line to the debug listeners and hands the
 * same text to every LogEntryAdded subscriber. Every Debug* method carries Conditional attributes,
 * so its calls compile away unless DEBUG or DEBUG_LOGGING is defined.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Alvatec.Framework
{
	public class LogEntryEventArgs : EventArgs {
		public string Entry { get; set; }
	}

	public class Log
    {
        /// <summary>
        /// The empty delegate initializer keeps the event non-null, so Debug can raise it without a
        /// null check even when nobody has subscribed; handlers receive a null sender.
        /// </summary>
        public static event EventHandler<LogEntryEventArgs> LogEntryAdded = delegate { };

        protected static bool m_enabled = true;
        public static bool Enabled { 
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public enum eLogLevel
		{
			Normal,
			Success,
			Warning,
			Error,
			Advice,
		}

		static StreamWriter _Writer = null;

		static Stopwatch stopwatch = new Stopwatch();

		/// <summary>
		/// The two Conditional attributes are OR'd, so the call is kept if either symbol is
		/// defined. When it is removed, the argument expressions are not evaluated either.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("DEBUG_LOGGING")]
		public static void Debug(Log.eLogLevel level, string Format, params object[] objs)
		{
			var debugString = new StringBuilder ();
			var time = stopwatch.Elapsed.TotalSeconds;
			// "#0.00000" gives at least one integer digit and five decimals, so 3.2 seconds
			// becomes "3.20000 : ".
			debugString.AppendFormat("{0:#0.00000} : ", time);
			// A placeholder index beyond the length of objs makes AppendFormat throw a
			// FormatException.
			debugString.AppendFormat(Format, objs);
			debugString.Append(Environment.NewLine );
			// The tag is the category the debug listeners print.
			System.Diagnostics.Debug.WriteLine (debugString.ToString (), "RenleLix");
			// Subscribers get the same text as the debug output, including the trailing newline.
			LogEntryAdded (null, new LogEntryEventArgs { Entry = debugString.ToString () });
		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void CopyToClipboard()
		{
		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void DebugOrange(string Format, params object[] objs)
		{
		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void DebugGreen(string Format, params object[] objs)
		{

		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void DebugRed(string Format, params object[] objs)
		{

		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void DebugBlue(string Format, params object[] objs)
		{
		}

		[System.Diagnostics.Conditional("DEBUG_LOGGING"), System.Diagnostics.Conditional("DEBUG")]
		public static void Debug(string Format, params object[] objs)
		{
		}

		public static void ShowException(Exception Ex)
		{
			do
			{
				Ex = Ex.InnerException;
			}
			while (Ex != null);
		}
    }
}
