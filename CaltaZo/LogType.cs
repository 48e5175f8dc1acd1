/*
 * Severity levels passed to the logger alongside each logged message.
 */
using System;

namespace CaltaZo
{
	public enum LogType
	{
		Debug,
		Info,
		Error,
		Exception
	}
}
