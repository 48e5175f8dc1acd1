/*
 * Base class for loggers that filters messages by level before passing them to the subclass Log
 * overrides. The public Debug through Fatal methods go through _Log, which checks IsEnabled
 * against Level and swallows any exception from the override. The Format variants build the text
 * with string.Format first. Static prefix helpers give subclasses a level tag and a UTC timestamp,
 * and WriteLine is a separate output path with no filtering.
 */
using System;

namespace VALMEBEX
{
	public abstract class LogProvider
	{
		public LogProvider()
		{
			// None is the lowest level, so every message is enabled by default.
			this.Level = LogLevel.None;
		}
		
		protected abstract void Log(LogLevel level, string message);
		protected abstract void Log(LogLevel level, string message, Exception ex);
		
		public abstract void WriteLine(string text);

		public LogLevel Level{ get; set; }
		/// <summary>
		/// A message passes when its level compares at or above Level, so raising Level filters out
		/// every level ordered below it.
		/// </summary>
		protected bool IsEnabled(LogLevel level)
		{
			return (level >= Level);
		}
		
		public bool IsDebugEnabled{ get { return this.IsEnabled(LogLevel.Debug); } private set{} }
		public bool IsInfoEnabled{ get { return this.IsEnabled(LogLevel.Info); } private set{} }
		public bool IsWarnEnabled{ get { return this.IsEnabled(LogLevel.Warn); } private set{} }
		public bool IsErrorEnabled{ get { return this.IsEnabled(LogLevel.Error); } private set{} }
		public bool IsFatalEnabled{ get { return this.IsEnabled(LogLevel.Fatal); } private set{} }
		
		/// <summary>
		/// Exceptions from the subclass Log are caught and discarded, so a failing sink does not
		/// propagate into calling code.
		/// </summary>
		private void _Log(LogLevel level, string message)
		{
			if (this.IsEnabled(level))
			{
				try
				{
					Log(level,message);
				}
				catch
				{
				}
			}
		}

		private void _Log(LogLevel level, string message, Exception ex)
		{
			if (this.IsEnabled(level))
			{
				try
				{
					Log(level,message,ex);
				}
				catch
				{
				}
			}
		}

		public void Debug(string message)  { this._Log(LogLevel.Debug, message); }
		public void Info(string message)   { this._Log(LogLevel.Info, message); }
		public void Warn(string message)   { this._Log(LogLevel.Warn, message); }
		public void Error(string message)  { this._Log(LogLevel.Error, message); }
		public void Fatal(string message)  { this._Log(LogLevel.Fatal, message); }

		public void Debug(string message, Exception ex)  { this._Log(LogLevel.Debug, message, ex); }
		public void Info(string message, Exception ex)   { this._Log(LogLevel.Info, message, ex); }
		public void Warn(string message, Exception ex)   { this._Log(LogLevel.Warn, message, ex); }
		public void Error(string message, Exception ex)  { this._Log(LogLevel.Error, message, ex); }
		public void Fatal(string message, Exception ex)  { this._Log(LogLevel.Fatal, message, ex); }
		
		/// <summary>
		/// Formatting runs before the level check inside _Log, so the string is built even for a
		/// disabled level. A format error, such as a placeholder with no matching argument, is
		/// swallowed and nothing is logged.
		/// </summary>
		public void DebugFormat(string format, params string[] args) { try { Debug(string.Format(format, args)); } catch {} }
		public void InfoFormat(string format, params string[] args)  { try { Info(string.Format(format, args)); } catch {} }
		public void WarnFormat(string format, params string[] args)  { try { Warn(string.Format(format, args)); } catch {} }
		public void ErrorFormat(string format, params string[] args) { try { Error(string.Format(format, args)); } catch {} }
		public void FatalFormat(string format, params string[] args) { try { Fatal(string.Format(format, args)); } catch {} }
		
		// for use by subclasses
		public static string GetPrefix(LogLevel level, bool includeTimestamp)
		{
			string result = GetPrefixLevel(level);
			
			// The timestamp comes from DateTime.UtcNow, so prefixes are in UTC, and it is joined
			// to the level tag by one space.
			if (includeTimestamp)
				result = string.Format("{0} {1}", result, GetPrefixTimestamp(DateTime.UtcNow));
			
			return result;
		}

		// for use by subclasses
		public static string GetPrefixLevel(LogLevel level)
		{
			// Each tag is exactly five characters, padded with a trailing space where needed, so
			// messages line up; an unlisted value gives "?????".
			switch (level)
			{
				case LogLevel.None: return "NONE ";
				case LogLevel.Debug: return "DEBUG";
				case LogLevel.Info: return "INFO ";
				case LogLevel.Warn: return "WARN ";
				case LogLevel.Error: return "ERROR";
				case LogLevel.Fatal: return "FATAL";
			}

			return "?????";
		}
		
		// for use by subclasses
		public static string GetPrefixTimestamp(DateTime timestamp)
		{
			string year = timestamp.Year.ToString();
			string month = timestamp.Month.ToString();
			string day = timestamp.Day.ToString();
			string hour = timestamp.Hour.ToString();
			string minute = timestamp.Minute.ToString();
			string second = timestamp.Second.ToString();

			// Zero-pads each component to a fixed width, for example month 3 becomes "03" and year
			// 987 becomes "0987".
			while (year.Length < 4)
				year = "0" + year;
			while (month.Length < 2)
				month = "0" + month;
			while (day.Length < 2)
				day = "0" + day;
			while (hour.Length < 2)
				hour = "0" + hour;
			while (minute.Length < 2)
				minute = "0" + minute;
			while (second.Length < 2)
				second = "0" + second;
				
			return string.Format("{0}/{1}/{2}-{3}:{4}:{5}",year,month,day,hour,minute,second);
		}
		
        /// <summary>
        /// Writes straight to WriteLine with no level check, and a failing format or WriteLine is
        /// swallowed.
        /// </summary>
        public void FormatAndWriteLine(string format, params string[] args)
		{
			try
			{
				WriteLine(string.Format(format, args));
			}
			catch
			{
			}
		}
	}
}
