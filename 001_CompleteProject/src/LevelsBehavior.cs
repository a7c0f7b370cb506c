/*
 * Groups level names by category from a JSON array whose entries each carry an id and a levels
 * list. Within each category, levels keep the order they appear in.
 */
using UnityEngine;
using System.Collections.Generic;
using GarravelEditor;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelsBehavior
{
    public static string LEVELS = "levels";
    public static string ID = "id";

    public Dictionary<string, List< string> > levelListByCategory = new Dictionary<string, List<string>>();

    public LevelsBehavior (JSONObject initialObject)
    {
        foreach (JSONObject json in initialObject.list) 
        {
            // Stays empty if the entry has no id, so those levels land under the empty-string
            // category.
            string category= string.Empty;
            
            json.GetField(ref category, ID, null);
            JSONObject levels = json[LEVELS];
            
            foreach (JSONObject jLevelname in levels.list) 
            {
                // Dashes become slashes, so "w1-l3" is stored as "w1/l3".
                string formattedLevelName = jLevelname.str.Replace ('-', '/');
                AddLevel(category, formattedLevelName);
            }
        }
    }

    public void AddLevel(string category, string levelName)
    {
        // Errors such as a null category are logged, and that one level is skipped instead of
        // stopping the load.
        try{

            if(!levelListByCategory.ContainsKey(category))
            {
                levelListByCategory.Add(category, new List<string>());
            }
            
            levelListByCategory[category].Add(levelName);
        }
        catch(System.Exception e)
        {
            UnityEngine.Debug.LogError("Add level in data bank error " + e.Message);
        }
    }
}
