/*
 * Names three trace categories: Error, Information and Exception.
 */
using System;

namespace CyvaRo.FrameWork.LogManagement
{
	public enum TraceCategoryType
	{
		Error,
		Information,
		Exception
	}
}
