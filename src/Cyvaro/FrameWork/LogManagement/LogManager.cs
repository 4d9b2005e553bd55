using System;
using System.Security;
using System.Diagnostics;
using Cyvaro.FrameWork.ExceptionManagement;

namespace Cyvaro.FrameWork.LogManagement
{
	#region Enums

	/// <summary>
	/// Category of Trace Message sent to the log file
	/// </summary>
	public enum TraceCategoryType
	{
		/// <summary>Error</summary>
		Error = 0,
		/// <summary>Information</summary>
		Information = 1,
		/// <summary>Handled exception</summary>
		Exception = 2,
		/// <summary>Extended (all info about the trace).</summary>
		Extended = 3,
		/// <summary>Normal progress of an operation</summary>
		Normal = 4,
		/// <summary>Debug</summary>
		Debug = 5
	}

	/// <summary>
	/// Different types of Log Files that the system
	/// can log data to.
	/// </summary>
	internal enum ELogFileType
	{
		/// <summary>Standard</summary>
		Standard = 0,
		/// <summary>Windows</summary>
		Windows = 1
	}

	#endregion

	/// <summary>
	/// Writes trace and error lines through System.Diagnostics.Trace, so the application's
	/// configured trace listeners receive them.
	/// </summary>
	public sealed class LogManager
	{
		private LogManager()
		{}

		/// <summary>
		/// Logs an exception raised in source.
		/// </summary>
		public static void Trace(string source, Exception ex)
		{
			System.Diagnostics.Trace.WriteLine(source + ": " + ex, TraceCategoryType.Exception.ToString());
		}

		/// <summary>
		/// Logs the messages of source, joined by spaces, under the given category.
		/// </summary>
		public static void Trace(string source, TraceCategoryType category, params string[] messages)
		{
			System.Diagnostics.Trace.WriteLine(source + ": " + string.Join(" ", messages), category.ToString());
		}
	}
}
