/*
 * Resolves the directories used for persistent data and cache. On Android, the internal files
 * directory and the app's external storage directory are looked up once through JNI and cached. On
 * every other platform, both come from Application.persistentDataPath and are treated as the same.
 * Each Android lookup falls back step by step, ending at persistentDataPath, so the properties
 * never return null or empty.
 */
using System.IO;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Garravel
{
	public static class PathsHelper
	{
		#region Private static fields

		/// <summary>
		/// Set at the start of Initialize, so the lookup is tried only once, even if part of it
		/// fails.
		/// </summary>
		private static bool initialized;
		private static bool internalAndExternalAreTheSame;
		private static string internalStoragePersistantPath;
		private static string externalStoragePersistantPath;

		#endregion

		#region Public static properties

		public static string InternalStoragePersistantPath
		{
			get
			{
				// Both checks must hold; any other platform skips the JNI lookup entirely.
				if (UnityEngine.Application.isMobilePlatform
					&& UnityEngine.Application.platform == RuntimePlatform.Android)
				{
					Initialize();
					return internalStoragePersistantPath;
				}
				else
				{
					return UnityEngine.Application.persistentDataPath;
				}
			}
		}
		public static string ExternalStoragePersistantPath
		{
			get
			{
				if (UnityEngine.Application.isMobilePlatform
					&& UnityEngine.Application.platform == RuntimePlatform.Android)
				{
					Initialize();
					return externalStoragePersistantPath;
				}
				else
				{
					return UnityEngine.Application.persistentDataPath;
				}
			}
		}
		public static string InternalStorageCachePath
		{
			get
			{
				// The cache path needs no Android lookup and comes from Unity on every platform.
				return UnityEngine.Application.temporaryCachePath;
			}
		}
		public static bool InternalAndExternalAreTheSame
		{
			get
			{
				if (UnityEngine.Application.isMobilePlatform
					&& UnityEngine.Application.platform == RuntimePlatform.Android)
				{
					Initialize();
					return internalAndExternalAreTheSame;
				}
				else
				{
					// Off Android, both persistent properties return persistentDataPath, so they
					// are always the same.
					return true;
				}
			}
		}

		#endregion

		#region Private static methods

		private static void Initialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			// The bundle identifier is needed to build the fallback paths below.
			string bundle = VersionInfo.GetDefaultVersionInfo().bundleIdentifier;
			
			string rez = null;
			try
			{
				// Calls getFilesDir on the current Unity activity through raw JNI, then
				// getAbsolutePath on the File it returns.
				var ContextWrapper = UnityEngine.AndroidJNI.FindClass("android/content/ContextWrapper");
				var mGetFilesDir = UnityEngine.AndroidJNIHelper.GetMethodID(ContextWrapper, "getFilesDir", "()Ljava/io/File;");
				using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					// http://developer.android.com/reference/android/app/Activity.html#getFilesDir()
					using (UnityEngine.AndroidJavaObject jo = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
					{
						System.IntPtr filesDir = UnityEngine.AndroidJNI.CallObjectMethod(jo.GetRawObject(), mGetFilesDir, new UnityEngine.jvalue[0]);
						var file = UnityEngine.AndroidJNI.FindClass("java/io/File");
						var mGetAbsolutePath = UnityEngine.AndroidJNIHelper.GetMethodID(file, "getAbsolutePath", "()Ljava/lang/String;");
						rez = UnityEngine.AndroidJNI.CallStringMethod(filesDir, mGetAbsolutePath, new UnityEngine.jvalue[0]);
					}
				}
			}
			catch (System.Exception exc)
			{
				Debug.Log(exc.ToString());
			}
			// The fixed fallback under /data/data is used only if the directory already exists; it
			// is never created here.
			if (string.IsNullOrEmpty(rez))
			{
				rez = string.Format("/data/data/{0}/files", bundle);
				if (!Directory.Exists(rez))
				{
					Debug.Log(string.Format("Can't obtain internal storage directory, fallback directory '{0}' doesn't exists.", rez));
					rez = null;
				}
			}
			if (string.IsNullOrEmpty(rez))
			{
				rez = UnityEngine.Application.persistentDataPath;
			}
			internalStoragePersistantPath = rez;

			rez = null;
			try
			{
				var environment = UnityEngine.AndroidJNI.FindClass("android/os/Environment");
				var file = UnityEngine.AndroidJNI.FindClass("java/io/File");

				// http://developer.android.com/reference/android/os/Environment.html#getExternalStorageDirectory()
				System.IntPtr methodId = UnityEngine.AndroidJNI.GetStaticMethodID(environment, "getExternalStorageDirectory", "()Ljava/io/File;");
				var javaObj = UnityEngine.AndroidJNI.CallStaticObjectMethod(environment, methodId, new UnityEngine.jvalue[0]);
				var mGetAbsolutePath = UnityEngine.AndroidJNIHelper.GetMethodID(file, "getAbsolutePath", "()Ljava/lang/String;");
				rez = UnityEngine.AndroidJNI.CallStringMethod(javaObj, mGetAbsolutePath, new UnityEngine.jvalue[0]);
			}
			catch (System.Exception exc)
			{
				UnityEngine.Debug.LogException(exc);
			}

			if (!string.IsNullOrEmpty(rez))
			{
				// For a root such as /storage/emulated/0, this gives
				// /storage/emulated/0/Android/data/<bundle>/files, which is created if it is
				// missing.
				rez = Path.Combine(rez, string.Format("Android/data/{0}/files", bundle));
				try
				{
					IOUtils.CreateDirectory(rez);
				}
				catch (System.Exception exc)
				{
					UnityEngine.Debug.LogException(exc);
				}
				// If the directory could not be created, the known roots below are tried instead.
				if (!Directory.Exists(rez))
				{
					rez = null;
				}
			}
			if (string.IsNullOrEmpty(rez))
			{
				// Tried in order; the first root whose app directory exists after creation wins,
				// and an exception on one root moves on to the next.
				var externalStorageRootDirs = new string[]{
					"/sdcard",
					"/mnt/sdcard",
					"/storage/sdcard0",
					"/storage/emulated/0",
					"/storage/emulated/legacy"
				};
				foreach (var extRoot in externalStorageRootDirs)
				{
					var path = string.Format("{0}/Android/data/{1}/files", extRoot, bundle);
					try
					{
						IOUtils.CreateDirectory(path);
						if (Directory.Exists(path))
						{
							rez = path;
							break;
						}
					}
					catch (System.Exception exc)
					{
						UnityEngine.Debug.LogException(exc);
					}
				}
			}
			if (string.IsNullOrEmpty(rez))
			{
				rez = UnityEngine.Application.persistentDataPath;
			}
			externalStoragePersistantPath = rez;

			// An ordinal comparison, so paths that differ only in case or a trailing slash count
			// as different.
			internalAndExternalAreTheSame = string.Equals(internalStoragePersistantPath, externalStoragePersistantPath, System.StringComparison.Ordinal);

			Initialize_Debug();
		}

		[Conditional("DEBUG")]
		private static void Initialize_Debug()
		{
			UnityEngine.Debug.Log(string.Format("Internal storage path: '{0}'", internalStoragePersistantPath));
			UnityEngine.Debug.Log(string.Format("External storage path: '{0}'", externalStoragePersistantPath));
		}

		#endregion
	}
}
