/*
 * Buffers log entries in memory and has a background thread write each one as a JSON line to a
 * shared log file, plus a second file when running in the Unity editor. The static constructor
 * runs once: it turns logging off on web players or outside play mode, renames any existing log to
 * a timestamped backup, fills the entry pool, opens the files, hooks the Unity console, starts the
 * writer thread and registers Quit. Entries move from the Log overloads into `log`, then through
 * Save into `threadLog`, which SaveWorker writes. Used entries go back through `threadPool` to
 * `pool` for reuse. Two events link the threads: one wakes the writer, and the other lets
 * Synchronize wait until the writer is done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Garravel
{
	public static class GameLog
	{
		private const string DATE_TIME_FORMAT = "yyyy.MM.dd_HH.mm.ss";
		private const int LOG_FILES_MAX_BACKUPS_COUNT = 30;
		private const int LOG_INITIAL_SIZE = 128;
		/// <summary>
		/// Once this many entries are buffered, the private Log starts a non-blocking Save, even if
		/// no flush is scheduled.
		/// </summary>
		private const int LOG_SIZE_TO_SYNC_POINT = 64;
		/// <summary>
		/// When both pools are empty, GetLogEntry returns one new entry and adds this count minus
		/// one more to the pool, so 16 entries are allocated in all.
		/// </summary>
		private const int LOG_POOL_INCREASE_COUNT = 16;

		private static readonly string[] UNITY_LOG_TAGS = { "unity" };

		/// <summary>
		/// `log` and `pool` belong to the logging side. `threadLog` and `threadPool` are shared
		/// with the writer thread and are only touched under their own locks.
		/// </summary>
		private static readonly List<LogEntry> log = new List<LogEntry>(LOG_INITIAL_SIZE);
		private static readonly List<LogEntry> pool = new List<LogEntry>(LOG_INITIAL_SIZE);

		private static StreamWriter logFile;
		private static StreamWriter editorLogFile;
		private static Thread saveThread;
		private static readonly List<LogEntry> threadLog = new List<LogEntry>(LOG_INITIAL_SIZE);
		private static readonly List<LogEntry> threadPool = new List<LogEntry>(LOG_INITIAL_SIZE);
		private static ManualResetEvent newLogPushedToSave;
		private static ManualResetEvent processingLogSaveCompleted;
		private static bool ignoreUnityLog;
		private static bool isEditor;

		static GameLog()
		{
			isEditor = Application.isEditor;
			// Logging is also off in edit mode (not playing), so nothing below runs there and
			// editor calls go to the console instead.
			GameLogConstants.isDisabled = Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || !Application.isPlaying;
			if (GameLogConstants.isDisabled)
			{
				return;
			}
			Debug.Log("Game Log initialised.");
			var logPath = GameLogConstants.SharedLogPath;
			if (File.Exists(logPath))
			{
				try
				{
					FileInfo fileInfo = new FileInfo(logPath);
					// The backup goes into the external persistent directory and is named from the
					// log name plus the old file's UTC creation time, with an underscore between
					// the date and time parts.
					string newPath = Path.Combine(PathsHelper.ExternalStoragePersistantPath, string.Format("{0}_{1}.{2}", GameLogConstants.LOG_FILE_NAME, fileInfo.CreationTimeUtc.ToString(DATE_TIME_FORMAT), GameLogConstants.LOG_FILE_EXT));
					File.Move(logPath, newPath);
				}
				catch (Exception exc)
				{
					Debug.LogException(exc);
				}
				// Runs even when the move failed, and passes 30 as the number of backups to keep.
				IOUtils.LimitFilesToLatest(GameLogConstants.AllSharedLogBackupPaths, LOG_FILES_MAX_BACKUPS_COUNT);
			}
			if (Scheduler.Instance)
			{
				// Without a Scheduler instance, buffered entries are handed to the writer only at
				// the 64-entry threshold, on explicit Flush or Synchronize calls, or at quit.
				Scheduler.Instance.Schedule(InternalFlush, 0.5f);
			}
			for (int i = 0; i < LOG_INITIAL_SIZE; ++i)
			{
				pool.Add(new LogEntry());
			}
			OpenLogFile();
			ConsoleLogPropagator.Register(HandleUnityLog);
			newLogPushedToSave = new ManualResetEvent(false);
			// Starts signalled, so a Synchronize call made before anything has been saved returns
			// at once.
			processingLogSaveCompleted = new ManualResetEvent(true);
			saveThread = new Thread(SaveWorker);
			// A background thread does not keep the process alive; quitting stops it and closes the
			// files.
			saveThread.IsBackground = true;
			saveThread.Start();
			Application.quitting += Quit;
			{
				// Skipping one frame leaves this constructor out of the trace. This call goes to
				// the private Log, so it is kept even when GF_GAME_LOG is not defined.
				var trace = new StackTrace(1);
				Log(new string[0], LogPriority.Info, string.Format("Game Log Start: {0}", DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss")), trace.ToString());
			}
		}

		[Conditional("GF_GAME_LOG")]
		public static void Synchronize()
		{
			Save(true);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Flush()
		{
			Save(false);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1)
		{
			Log(2, tags, priority, string.Format(messageFormat, formatArgument1));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2)
		{
			Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
		{
			Log(2, tags, priority, string.Format(messageFormat, formatArgument1, formatArgument2, formatArgument3));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, string messageFormat, params object[] formatArguments)
		{
			Log(2, tags, priority, string.Format(messageFormat, formatArguments));
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, string message)
		{
			Log(2, tags, priority, message);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(int stackFramesToSkip, string[] tags, LogPriority priority, string message)
		{
			string stackTrace = null;
			// A trace is captured only when the priority shares a bit with
			// keepStackTraceForPriority. The public overloads pass 2, which skips this method and
			// the overload that called it, so the trace starts at the user's call.
			if ((priority & GameLogConstants.keepStackTraceForPriority) != 0)
			{
				stackTrace = new StackTrace(stackFramesToSkip).ToString();
			}
			Log(tags, priority, message, stackTrace);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, Exception exception)
		{
			Log(2, tags, LogPriority.Exception, exception);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(string[] tags, LogPriority priority, Exception exception)
		{
			Log(2, tags, priority, exception);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(int stackFramesToSkip, string[] tags, Exception exception)
		{
			Log(stackFramesToSkip, tags, LogPriority.Exception, exception);
		}

		[Conditional("GF_GAME_LOG")]
		public static void Log(int stackFramesToSkip, string[] tags, LogPriority priority, Exception exception)
		{
			// Builds one message from the exception chain and keeps the innermost exception's
			// trace. For example, an InvalidOperationException wrapping an IOException gives
			// "InvalidOperationException: a\nCaused by IOException: b" with the IOException's
			// stack trace.
			string stackTrace = exception.StackTrace;
			var builder = new StringBuilder();
			builder.AppendFormat("{0}: {1}", exception.GetType().Name, exception.Message);
			for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
			{
				stackTrace = inner.StackTrace;
				builder.AppendFormat("\nCaused by {0}: {1}", inner.GetType().Name, inner.Message);
			}
			Log(tags, priority, builder.ToString(), stackTrace);
		}

		private static void InternalFlush()
		{
			Save(false);
		}

		private static void Quit()
		{
			// Writes what is buffered, then disables logging so the writer leaves its loop before
			// the files are closed.
			Save(true);
			GameLogConstants.isDisabled = true;
			// Wakes the writer if it is waiting for new entries, so it re-checks isDisabled,
			// leaves its loop and lets Join return.
			newLogPushedToSave.Set();
			saveThread.Join();
			if (logFile != null)
			{
				logFile.Close();
			}
			if (editorLogFile != null)
			{
				editorLogFile.Close();
			}
		}

		private static void OpenLogFile()
		{
			// Closes any earlier writer first, so calling this again does not leave two writers
			// open on the same file.
			if (logFile != null)
			{
				logFile.Close();
				logFile = null;
			}
			try
			{
				// The constructor has already moved any old file away, so writes start on an empty
				// file; if that move failed, they follow the old lines instead of overwriting them.
				logFile = new StreamWriter(new FileStream(GameLogConstants.SharedLogPath, FileMode.Append, FileAccess.Write, FileShare.Read));
			}
			catch (Exception exc)
			{
				Debug.LogException(new Exception("Can't initialize log file.", exc));
			}
			if (Application.isEditor)
			{
				if (editorLogFile != null)
				{
					editorLogFile.Flush();
					editorLogFile = null;
				}
				try
				{
					editorLogFile = new StreamWriter(new FileStream(GameLogConstants.EditorLogPath, FileMode.Append, FileAccess.Write, FileShare.Read));
				}
				catch (Exception exc)
				{
					Debug.LogException(new Exception("Can't initialize editor log file.", exc));
				}
			}
		}

		private static LogEntry GetLogEntry()
		{
			// Takes entries from the end of the list so removal does not shift the other items.
			// The lock order here is pool, then threadPool; the writer only ever locks threadPool,
			// so the two cannot deadlock.
			lock (pool)
			{
				int count = pool.Count;
				if (count <= 0)
				{
					lock (threadPool)
					{
						// Takes back every entry the writer has finished with, before allocating
						// anything new.
						pool.AddRange(threadPool);
						threadPool.Clear();
						count = pool.Count;
					}
				}
				LogEntry ret;
				if (count > 0)
				{
					int index = count - 1;
					ret = pool[index];
					pool.RemoveAt(index);
				}
				else
				{
					ret = new LogEntry();
					for (int i = 1; i < LOG_POOL_INCREASE_COUNT; ++i)
					{
						pool.Add(new LogEntry());
					}
				}
				return ret;
			}
		}

		private static void Save(bool sync)
		{
			if (GameLogConstants.isDisabled)
			{
				return;
			}
			// The lock order is log, then threadLog. Completion is reset before the writer is
			// woken, so a Synchronize call that follows waits for this batch.
			lock (log)
			{
				lock (threadLog)
				{
					if (log.Count > 0)
					{
						threadLog.AddRange(log);
						log.Clear();
						processingLogSaveCompleted.Reset();
						newLogPushedToSave.Set();
					}
				}
			}
			if (sync)
			{
				// If nothing new was buffered, this still waits for any batch the writer is
				// already working on.
				processingLogSaveCompleted.WaitOne();
			}
		}

		private static void SaveWorker()
		{
			var toWrite = new List<LogEntry>(LOG_INITIAL_SIZE);
			while (!GameLogConstants.isDisabled)
			{
				lock (threadLog)
				{
					// The reset happens under the same lock Save uses to push entries, so a Save
					// that runs after this point sets the event again and its wake-up is not lost.
					newLogPushedToSave.Reset();
					if (threadLog.Count > 0)
					{
						toWrite.AddRange(threadLog);
						threadLog.Clear();
					}
					else
					{
						// Completion is signalled only on a pass that finds nothing left. The pass
						// after a batch has been written and flushed therefore releases
						// Synchronize.
						processingLogSaveCompleted.Set();
					}
				}
				if (toWrite.Count > 0)
				{
					if (logFile != null)
					{
						WriteLogs(logFile, toWrite);
					}
					if (editorLogFile != null)
					{
						WriteLogs(editorLogFile, toWrite);
					}
					lock (threadPool)
					{
						// Written entries go back for reuse; GetLogEntry moves them into `pool`
						// once that is empty.
						threadPool.AddRange(toWrite);
					}
					toWrite.Clear();
				}
				else
				{
					try
					{
						if (logFile != null)
						{
							logFile.Flush();
						}
						if (editorLogFile != null)
						{
							editorLogFile.Flush();
						}
					}
					catch (Exception)
					{
					}
					// Sleeps until Save or Quit sets the event.
					newLogPushedToSave.WaitOne();
				}
			}
		}

		private static void WriteLogs(StreamWriter stream, List<LogEntry> entries)
		{
			// One dictionary is reused for every entry. Each entry becomes one line with the keys
			// time, tags, prio, msg and, when present, stack.
			var json = new Dictionary<string, object>(4);
			for (int i = 0, iend = entries.Count; i < iend; ++i)
			{
				LogEntry entry = entries[i];
				json["time"] = entry.timestamp;
				json["tags"] = entry.tags;
				json["prio"] = (int)entry.priority;
				json["msg"] = entry.message;
				if (!string.IsNullOrEmpty(entry.stackTrace))
				{
					json["stack"] = entry.stackTrace;
				}
				else
				{
					// Removing the key keeps the previous entry's trace from showing up on an
					// entry that has none.
					json.Remove("stack");
				}
				try
				{
					// A failed write drops only this entry; the loop goes on with the rest.
					stream.WriteLine(JSON.Encode(json, false, false));
				}
				catch (Exception)
				{
				}
			}
			try
			{
				// Flushed before the worker can signal completion, so Synchronize returns only once
				// the entries are in the file.
				stream.Flush();
			}
			catch (Exception)
			{
			}
		}

		private static void HandleUnityLog(string message, string stacktrace, LogType logtype)
		{
			if (GameLogConstants.isDisabled)
			{
				return;
			}
			// Set while GameLog itself prints to the console, so its own echoes are not recorded a
			// second time.
			if (ignoreUnityLog)
			{
				return;
			}
			LogPriority priority;
			switch (logtype)
			{
			// Plain LogType.Log messages fall here and are stored as Verbose. Assert is stored as
			// Exception.
			default:
				{
					priority = LogPriority.Verbose;
					break;
				}
			case LogType.Error:
				{
					priority = LogPriority.Error;
					break;
				}
			case LogType.Warning:
				{
					priority = LogPriority.Warning;
					break;
				}
			case LogType.Exception:
				{
					priority = LogPriority.Exception;
					break;
				}
			case LogType.Assert:
				{
					priority = LogPriority.Exception;
					break;
				}
			}
			// Marked as a Unity message so the private Log does not echo it back to the console.
			Log(UNITY_LOG_TAGS, priority, message, stacktrace, true);
		}

		private static void Log(string[] tags, LogPriority priority, string message, string stackTrace, bool isUnityLog = false)
		{
			// Entries whose priority shares a bit with ignoreLogWithPriority are dropped before
			// anything else happens.
			if ((priority & GameLogConstants.ignoreLogWithPriority) != 0)
			{
				return;
			}
			if (GameLogConstants.isDisabled)
			{
				// When logging is off, the editor still shows the message in the Unity console. It
				// picks the console level by exact priority value; other builds drop the message.
				if (isEditor)
				{
					string newMessage = string.Format("{0}\n\nStack trace:{1}", message, stackTrace);
					switch (priority)
					{
					case LogPriority.Exception:
					case LogPriority.Error:
					case LogPriority.Assert:
						Debug.LogError(newMessage);
						break;
					case LogPriority.Warning:
						Debug.LogWarning(newMessage);
						break;
					default:
						Debug.Log(newMessage);
						break;
					}
				}
				return;
			}
			LogEntry entry = GetLogEntry();
			entry.tags = tags;
			entry.message = message;
			entry.priority = priority;
			// Timestamp in milliseconds from UTC now, written to JSON as "time".
			entry.timestamp = TimeUtils.DateTimeToTimestampInMiliseconds(DateTime.UtcNow);
			entry.stackTrace = stackTrace;
			lock (log)
			{
				// In the editor, error, assert and exception priorities are echoed as console
				// errors and warnings as console warnings; other priorities are only written to
				// file.
				if (isEditor && !isUnityLog)
				{
					if ((priority & LogPriority.Error) != 0 || (priority & LogPriority.Assert) != 0 || (priority & LogPriority.Exception) != 0)
					{
						ignoreUnityLog = true;
						Debug.LogError(string.Format("{0}\n\nStack trace:\n{1}\n", message, stackTrace));
						ignoreUnityLog = false;
					}
					else if ((priority & LogPriority.Warning) != 0)
					{
						ignoreUnityLog = true;
						Debug.LogWarning(string.Format("{0}\n\nStack trace:\n{1}\n", message, stackTrace));
						ignoreUnityLog = false;
					}
				}
				log.Add(entry);
			}
			// For example, the 64th buffered entry triggers a non-blocking Save that hands the
			// whole batch to the writer.
			if (log.Count >= LOG_SIZE_TO_SYNC_POINT)
			{
				Save(false);
			}
		}

		private class LogEntry
		{
			public string[] tags;
			public string message;
			public LogPriority priority;
			public string stackTrace;
			public double timestamp;
		}
	}
}
