/*
 * Discards all output: WriteLine and both Log overloads are empty, so every logging call does
 * nothing.
 */
using System;

namespace VALMEBEX
{
	public class NullLogProvider : LogProvider
	{
		public NullLogProvider() : base()
		{
		}
		
		public override void WriteLine(string text)
		{
		}

		protected override void Log(LogLevel level, string message)
		{
		}

		protected override void Log(LogLevel level, string message, Exception ex)
		{
		}
	}
}
