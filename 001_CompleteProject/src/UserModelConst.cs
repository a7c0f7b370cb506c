/*
 * Holds preference keys and JSON response keys, and turns a user reply into game state.
 * ParseUserJson reads the login, version, resource amounts, active pen and stats into the user
 * model and the DataBank. It then marks finished levels through parseUnlockedLevels and writes the
 * raw reply to userConfig.json in the persistent data folder, which LoadLocalConfig reads back. If
 * parsing throws, levels are rebuilt from the names the user model already holds. When there are
 * no finished levels, the first level becomes current.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using SimpleJSON;

public class UserModelConst {

	//prefs key
	public static string USER_NAME_PREFS = "userName"; 

	public static string USER_LOGIN_PREFS = "userLogin";

	public static string USER_LOCAL_LOGIN_PREFS = "userLocalLogin";

	public static string SOFT_CURRENCY_PREFS = "softCurrency";

	public static string ACTIVE_PEN = "ActivePen";

	public static string  CRATE_LOCAL_ACCOUNT_PREFS = "localAccount";

	public static string VIDEO_RECORDING_AVALIABLE = "VIDEO_RECORDING_AVALIABLE";

	public static string VERSION_PREFS = "version";

	public static string GAME_CENTER_AVAILABLE = "GAME_CENTER_AVAILABLE";

	public static string NO_MORE_ADS_BOUGHT = "NO_MORE_ADS_BOUGHT";
	
	//response 
	public static string RESPONSE = "response";
		
	public static string USER = "user";
		
	public static string EXCEPTION = "exception";
		
	public static string EXCEPTION_CODE = "code";
		
	public static string EXCEPTION_MESSAGE = "message";
		
	public static string LOGIN = "l";

	public static string USER_NAME = "na";
	
	public static string STATS = "Stats";
	
	public static string STATS_WIN = "win";

	public static string STATS_GAME = "game";
	
	public static string STATS_FINISH ="finish";

	public static string LEVELS = "Levels";
	
	public static string RES = "Res";
	
	public static string SOFT_CURRENCY = "Sc";
	
	public static string AMOUNT = "a";

	public static string EQUIP = "Equip";
	
	public static string TYPE_ID = "typeId";
	
	public static string VERSION = "version";

	public static void ParseUserJson(string jsonString)
	{
		try {
			// Two stores are used: the static DataBank.userModel for user values and the DataBank
			// instance on ApplicationManager for resources and levels.
			UserModel userModel = DataBank.userModel;

			DataBank dataBank = ApplicationManager.instance.DataBank;

			JSONNode info = JSON.Parse(jsonString);

			var responseJson = info[RESPONSE];
			// A reply without a response node changes nothing and is not saved.
			if (responseJson != null) 
            {
				var userJson = responseJson[USER];

				userModel.UserLocalLogin = userJson[LOGIN].Value;

				userModel.Version = responseJson[VERSION].AsInt;

				var resourceJson = userJson[RES];

				// Each key under Res is a resource type id, and only entries that have an amount
				// are passed on. For example, {"Sc":{"a":50}} passes type Sc with 50.
				foreach(var resourceKey in resourceJson.Keys)
				{
					if(resourceJson[resourceKey][AMOUNT]!=null)
						ApplicationManager.instance.DataBank.AddResourceItemByTypeId(resourceKey, resourceJson[resourceKey][AMOUNT].AsInt);
				}

				// The active pen's type id sits at Res, then ActivePen, then Equip, then typeId.
				if(resourceJson[ACTIVE_PEN] != null)
				{
					userModel.ActivePen = resourceJson[ACTIVE_PEN][EQUIP][TYPE_ID].Value;
                    
                }

				var statsData = userJson[STATS];

                if (statsData != null)
                {
                    userModel.CurrentStats = new Stats(statsData[STATS_WIN].AsInt, statsData[STATS_GAME].AsInt, statsData[STATS_FINISH].AsInt);
                }

				// Levels are read with a second parser, JSONObject, whose keys list holds the
				// level names passed to parseUnlockedLevels; the null check below handles a
				// missing Levels node.
				var levelsJson =new JSONObject(jsonString).GetField(RESPONSE).GetField(USER).GetField(LEVELS);
                if (levelsJson != null)
                {
                    if (levelsJson.Count > 0)
                    {
                        parseUnlockedLevels(levelsJson.keys);
                    }
                    else
                    {
                        // An empty Levels object, like a missing one, makes the first level
                        // current. Errors from that lookup, such as when no levels are loaded, are
                        // ignored.
                        try
                        {
                            dataBank.GetLevelObjectByIndex(0).isCurrent = true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else {
                        try
                        {
                            dataBank.GetLevelObjectByIndex(0).isCurrent = true;
                        }
                    catch (Exception)
                    {
                     }
                }

                // The reply is saved only when every step above has completed without throwing.
                SaveLocalConfing(jsonString);
			}

		} catch (Exception e) 
        {
            Debug.LogError("Parse User data ERROR ");
            // On any exception, levels are rebuilt from the names the user model already holds.
            parseUnlockedLevels(DataBank.userModel.UnlockedLevelNames);
		}
	}
    
    /// <summary>
    /// For each known name, marks the level finished and not current, and makes its next level
    /// current. The level itself stays current when it has no next level or the next one is
    /// unknown. The name is then recorded as unlocked, and unknown names are skipped. Order
    /// matters: with A→B and B→C both finished, A makes B current, then B is finished and C becomes
    /// current. Listed the other way round, B would end up current again. currentWorldIndex ends at
    /// the world of the last known name.
    /// </summary>
    public static void parseUnlockedLevels(List<string> levelNames)
    {
        DataBank dataBank = ApplicationManager.instance.DataBank;
        
        if (levelNames!=null && levelNames.Count > 0)
        {
            foreach (string levelName in levelNames)
            {
                if (dataBank.levelObjecByName.ContainsKey(levelName))
                {
                    LevelObject levelObject = dataBank.levelObjecByName[levelName];
                    levelObject.finished = true;
                    levelObject.isCurrent = false;

                    MainMenuController.currentWorldIndex = levelObject.levelDefinition.worldIndex;

                    if (levelObject.levelDefinition.nextLevel.Length > 0)
                    {
                        if (dataBank.levelObjecByName.ContainsKey(levelObject.levelDefinition.nextLevel))
                        {
                            LevelObject nextLevelObject = dataBank.levelObjecByName[levelObject.levelDefinition.nextLevel];
                            nextLevelObject.isCurrent = true;
                        }
                        else
                        {
                            levelObject.isCurrent = true;
                        }
                    }
                    else
                    {
                        levelObject.isCurrent = true;
                    }

                    DataBank.userModel.AddUnlockedLevelName(levelName);
                }
            }
        }
        else {
            // A null or empty list makes the first level current; a failing lookup is ignored.
            try
              {
                  dataBank.GetLevelObjectByIndex(0).isCurrent = true;
              }
            catch (Exception)
            {
            }

        }
    }
    
    /// <summary>
    /// Reads the whole file, so a profile JSON with line breaks loads whole. Returns null if the
    /// file is missing or unreadable.
    /// </summary>
    public static string LoadLocalConfig()
    {
        try
        {
            String pathToFile = GetAssetPath() + "userConfig.json";
            FileStream fileIn = new FileStream(pathToFile, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fileIn);

            String currentData = null;
            currentData = sr.ReadToEnd();

            sr.Close();
            fileIn.Close();

            return currentData;
        } catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// FileMode.Create replaces any earlier file, and WriteLine adds a line break after the JSON;
    /// failures are only logged.
    /// </summary>
    public static void SaveLocalConfing(String currentData)
    {

        try
        {
            String pathToFile = GetAssetPath() + "userConfig.json";
            using (FileStream fileOut = new FileStream(pathToFile, FileMode.Create, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fileOut))
            {
                sw.WriteLine(currentData);
            }
        }
        catch (Exception e)
        {
            Debug.Log("SaveLocalDataConfing Exeption");
        }
    }

    private static String GetAssetPath()
    {
        // Load and save both join this folder with userConfig.json, so they use the same file.
        return Application.persistentDataPath + "/";
    }

}
