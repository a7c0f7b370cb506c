/*
 * Reads and writes config JSON stored as config.json in the app's persistent data folder. If the
 * file cannot be opened or read, loading falls back to the bundled Resources/Configs/config text
 * asset, so a run without a saved file still gets the default config. Saving replaces the whole
 * file and only logs a failure.
 */
using System;
using System.IO;
using UnityEngine;

public class LocalConfigController
{
	public static string LoadLocalDataConfig()
	{
		try
		{
			string filePath = GetAssetPath() + "config.json";
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			StreamReader streamReader = new StreamReader(fileStream);
			string result = null;
			// The whole file is read, so a config JSON with line breaks loads whole.
			result = streamReader.ReadToEnd();
			streamReader.Close();
			fileStream.Close();
			return result;
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log("LoadLocalDataConfig Exeption. Try load config from app");
			TextAsset textAsset = Resources.Load("Configs/config", typeof(TextAsset)) as TextAsset;
			return textAsset.text;
		}
	}

	public static void SaveLocalDataConfing(string currentData)
	{
		try
		{
			string filePath = GetAssetPath() + "config.json";
			using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			using (StreamWriter streamWriter = new StreamWriter(fileStream))
			{
				// WriteLine adds a line break after the data, so the saved file ends with a
				// newline.
				streamWriter.WriteLine(currentData);
			}
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log("SaveLocalDataConfing Exeption");
		}
	}

	private static string GetAssetPath()
	{
		// A trailing slash is added because callers append file names directly.
		return Application.persistentDataPath + "/";
	}
}
