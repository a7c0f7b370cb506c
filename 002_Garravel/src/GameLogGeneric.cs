/*
 * Gives a subclass T static Log overloads that forward to GameLog with default tags and a default
 * priority kept separately for each T, because static fields belong to each closed generic type.
 * On first use of any static member, the static constructor creates one T. T's constructor can
 * then call SetDefaultTags and SetDefaultPriority. Without GF_GAME_LOG, that creation and every
 * Log call are removed, so defaults stay null tags and Info. Overloads given a priority use it;
 * the others use defaultPriority.
 */
using System;
using System.Diagnostics;

namespace Garravel
{
	public class GameLogGeneric<T> where T : GameLogGeneric<T>, new()
	{
		private static string[] defaultTags;
		private static LogPriority defaultPriority = LogPriority.Info;

		// ++ static constructor, allows to set default tags and priority for logs without certain priority
		static GameLogGeneric()
		{
			GameLogGeneric_Conditional();
		}

		[Conditional("GF_GAME_LOG")]
		private static void GameLogGeneric_Conditional()
		{
			// Run only for the side effect of T's constructor setting the defaults; the instance
			// itself is discarded.
			new T();
		}

		public GameLogGeneric()
		{
		}

		[Conditional("GF_GAME_LOG")]
		protected static void SetDefaultTags(params string[] value)
		{
			// Stored as given; every later Log call from this T passes this same array to GameLog.
			defaultTags = value;
		}

		[Conditional("GF_GAME_LOG")]
		protected static void SetDefaultPriority(LogPriority value)
		{
			defaultPriority = value;
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1)
		{
			// Passing 2 skips this method and GameLog's own frame, so any stack trace starts at
			// the caller.
			GameLog.Log(2, defaultTags, priority, string.Format(messageFormat, formatArgument1));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2)
		{
			GameLog.Log(2, defaultTags, priority, string.Format(messageFormat, formatArgument1, formatArgument2));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
		{
			GameLog.Log(2, defaultTags, priority, string.Format(messageFormat, formatArgument1, formatArgument2, formatArgument3));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string messageFormat, params object[] formatArguments)
		{
			GameLog.Log(2, defaultTags, priority, string.Format(messageFormat, formatArguments));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, string message)
		{
			GameLog.Log(2, defaultTags, priority, message);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1)
		{
			GameLog.Log(2, defaultTags, defaultPriority, string.Format(messageFormat, formatArgument1));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1, object formatArgument2)
		{
			GameLog.Log(2, defaultTags, defaultPriority, string.Format(messageFormat, formatArgument1, formatArgument2));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
		{
			GameLog.Log(2, defaultTags, defaultPriority, string.Format(messageFormat, formatArgument1, formatArgument2, formatArgument3));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string messageFormat, params object[] formatArguments)
		{
			GameLog.Log(2, defaultTags, defaultPriority, string.Format(messageFormat, formatArguments));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string message)
		{
			GameLog.Log(2, defaultTags, defaultPriority, message);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(Exception exception)
		{
			// With no priority given, GameLog records the exception at Exception priority.
			GameLog.Log(2, defaultTags, exception);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(LogPriority priority, Exception exception)
		{
			GameLog.Log(2, defaultTags, priority, exception);
		}
	}
}
