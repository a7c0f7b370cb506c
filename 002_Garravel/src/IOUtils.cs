using System;
using System.IO;
using System.Linq;

namespace Garravel
{
	/// <summary>
	/// File helpers that do not throw where a missing folder only means "nothing there".
	/// </summary>
	public static class IOUtils
	{
		public static void CreateDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// The files matching the pattern, none when the folder does not exist.
		/// </summary>
		public static string[] SafeGetDirectoryFiles(string path, string searchPattern, bool recursive)
		{
			if (!Directory.Exists(path))
			{
				return new string[0];
			}
			return Directory.GetFiles(path, searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}

		/// <summary>
		/// Deletes all but the newest files (by last write time) beyond the given count.
		/// </summary>
		public static void LimitFilesToLatest(string[] files, int count)
		{
			foreach (string file in files.OrderByDescending(f => File.GetLastWriteTimeUtc(f)).Skip(count))
			{
				try
				{
					File.Delete(file);
				}
				catch (Exception exc)
				{
					UnityEngine.Debug.LogException(exc);
				}
			}
		}
	}
}
