/*
 * Holds log file names and process-wide logger switches: which priorities are ignored, which keep
 * stack traces, and whether logging is disabled. Priorities are bit flags, so checks AND a mask
 * with a priority and any overlap counts as a match. The path properties build log locations from
 * the shared persistent storage path or, in the editor only, from the parent folder of
 * persistentDataPath.
 */
namespace Garravel
{
	public static class GameLogConstants
	{
		public const string LOG_FILE_NAME = "game_log";
		public const string LOG_FILE_EXT = "txt";
		public const string LOG_FILE_NAME_WITH_EXT = "game_log.txt";
		
		/// <summary>
		/// The default mask is 32 | 64 = 96, so Info (16) gives 16 &amp; 96 = 0 and stays enabled.
		/// </summary>
		internal static LogPriority ignoreLogWithPriority = LogPriority.Debug | LogPriority.Verbose;

		internal static LogPriority keepStackTraceForPriority = LogPriority.Assert | LogPriority.Exception | LogPriority.Error;

		/// <summary>
		/// Starts true; IsLoggerDisabled only reports it.
		/// </summary>
		internal static bool isDisabled = true;
		
		public static bool IsLoggerDisabled()
		{
			return isDisabled;
		}
		
		public static bool IsLogPriorityEnabled(LogPriority priority)
		{
			return (ignoreLogWithPriority & priority) == 0;
		}
		
		public static bool IsLogPriorityDisabled(LogPriority priority)
		{
			return (ignoreLogWithPriority & priority) != 0;
		}
		
		public static string SharedLogPath
		{
			get {
				return System.IO.Path.Combine(PathsHelper.ExternalStoragePersistantPath, LOG_FILE_NAME_WITH_EXT);
			}
		}
		
		public static string[] AllSharedLogBackupPaths
		{
			get {
				// Matches backups named like game_log_<anything>.txt in the folder that holds
				// SharedLogPath.
				return IOUtils.SafeGetDirectoryFiles(PathsHelper.ExternalStoragePersistantPath, string.Format("{0}_*.{1}", LOG_FILE_NAME, LOG_FILE_EXT), false);
			}
		}
		
		public static string EditorLogPath
		{
			get {
				if (UnityEngine.Application.isEditor)
					return System.IO.Path.Combine(
						System.IO.Path.GetDirectoryName(UnityEngine.Application.persistentDataPath),
						LOG_FILE_NAME_WITH_EXT);
				// Outside the editor this is null, so callers must check before using it.
				return null;
			}
		}
		
		public static void EnableStackTraceForAllPriorities()
		{
			// 0xFFFF sets every flag bit, covering all seven priorities.
			keepStackTraceForPriority = (LogPriority)0xFFFF;
		}
		
		public static void EnableStackTraceForDefaultPriorities()
		{
			keepStackTraceForPriority = LogPriority.Assert | LogPriority.Exception | LogPriority.Error;
		}
		
		public static void DisableStackTraceForAllPriorities()
		{
			keepStackTraceForPriority = (LogPriority)0x0;
		}
		
		public static void SetIgnoreLogWithPriority(LogPriority value)
		{
			ignoreLogWithPriority = value;
		}
	}
}
