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
		Extended = 3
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
}
