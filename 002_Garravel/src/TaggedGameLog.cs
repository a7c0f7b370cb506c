/*
 * An instance logger with a fixed, non-empty tag set and a default priority. Each Log overload
 * formats the message and passes it to GameLog with these tags. Overloads without a priority use
 * the default. Calls are removed when GF_GAME_LOG is not defined.
 */
using System;
using System.Diagnostics;

namespace Garravel
{
	public sealed class TaggedGameLog
	{
		private string[] tags;
		private LogPriority priority;

		/// <summary>
		/// Defaults to Info priority.
		/// </summary>
		public TaggedGameLog(params string[] tags)
			: this(LogPriority.Info, tags)
		{
		}

		public TaggedGameLog(LogPriority defaultPriority, params string[] tags)
		{
			// Null or empty tags are rejected up front, so every entry written through this
			// instance carries at least one tag.
			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}
			if (tags.Length == 0)
			{
				throw new ArgumentException("is empty", "tags");
			}
			// The array is kept by reference, so a caller who passed an explicit array and later
			// changes it also changes the tags on later entries.
			this.tags = tags;
			priority = defaultPriority;
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(LogPriority priority, string messageFormat, object formatArgument1)
		{
			// Passing 2 makes a captured stack trace start at the code that called this method.
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2, formatArgument3));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(LogPriority priority, string messageFormat, params object[] formatArguments)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArguments));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(LogPriority priority, string message)
		{
			GameLog.Log(2, tags, priority, message);
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(string messageFormat, object formatArgument1)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(string messageFormat, object formatArgument1, object formatArgument2)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2, formatArgument3));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(string messageFormat, params object[] formatArguments)
		{
			GameLog.Log(2, tags, priority, string.Format(messageFormat, formatArguments));
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(string message)
		{
			GameLog.Log(2, tags, priority, message);
		}

		[Conditional("GF_GAME_LOG")]
		public void Log(Exception exception)
		{
			// There is no default priority here; GameLog records the exception at Exception
			// priority.
			GameLog.Log(2, tags, exception);
		}
	}
}
