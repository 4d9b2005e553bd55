using System;

namespace Cyvaro.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Exception raised by the framework for its own failures.
	/// </summary>
	public class MPTException : ApplicationException
	{
		public MPTException()
		{}
	}
}
