/*
 * Uploads offline play results (games, wins, currency and finished levels) with a hash computed
 * from those values and the session id. The constructor computes the hash before adding it to
 * callParams, then builds the JSON body with its own PrepareJson overload that appends a levels
 * array. On a response, the stats sent back replace the local model's stats, and successful or
 * failed fire with an empty string.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class CallOffline : Call
{
    public CallOffline(int games, int wins, int currency, List<FinishLevel> levels)
    {
        apiUrl = CommunicationManager.API_URL + "User/offline" + CommunicationManager.SESSION_ID;
        callParams.Add("games", games.ToString());
        callParams.Add("wins", wins.ToString());
        callParams.Add("currency", currency.ToString());
        // Must run before the hash is added, since that step fills the hash field used on the next
        // line.
        GenerateHash(games, wins, currency);
        callParams.Add("hash", hash);
        PrepareJson(levels);
    }

    /// <summary>
    /// Same as the base PrepareJson, plus a "levels" array with one entry of levelName and
    /// timestamp for each finished level.
    /// </summary>
    private void PrepareJson(List<FinishLevel> levels)
    {
        JSONObject jsonObject = new JSONObject();

        foreach (KeyValuePair<string, string> valuePair in callParams)
        {
            jsonObject.AddField(valuePair.Key, valuePair.Value);
        }

        #region arrays

        JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);

        jsonObject.AddField("levels", jsonArray);

        foreach (FinishLevel level in levels)
        {
            jsonArray.AddField(level.levelName, level.timestamp);
        }

        #endregion

        jsonString = jsonObject.ToString();
    }

    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data);
        if (n[UserModelConst.RESPONSE] != null)
        {
            // A response without stats still counts as success; only the stored stats update is
            // skipped.
            JSONNode stats = n[UserModelConst.RESPONSE][UserModelConst.STATS];

            if (stats != null)
            {
                DataBank.userModel.CurrentStats = new Stats(stats[UserModelConst.STATS_WIN].AsInt, stats[UserModelConst.STATS_GAME].AsInt, stats[UserModelConst.STATS_FINISH].AsInt);
            }


            if (successful != null)
            {
                successful(string.Empty);
            }
        }
        else if (n[UserModelConst.EXCEPTION] != null)
        {
            Debug.Log("Call Offline error code : " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);

            if (failed != null)
            {
                failed(string.Empty);
            }
        }
    }


    /// <summary>
    /// Builds the ordered key/value list handed to SHAHelper.GenerateHash: the session, the salt
    /// pair, currency, the session again, games, the salt pair again and wins. Any change to this
    /// order or these entries changes the input, so it must be kept exactly as is.
    /// </summary>
    private void GenerateHash(int games, int wins, int currency)
    {
        string session = GetSessionId();

        List<KeyValuePair<string, string>> valuePairs = new List<KeyValuePair<string, string>>();
        valuePairs.Add(new KeyValuePair<string, string>("session", session));
        valuePairs.Add(new KeyValuePair<string, string>(SHAHelper.SALT_KEY, SHAHelper.SALT_VALUE));
        valuePairs.Add(new KeyValuePair<string, string>("currency", currency.ToString()));
        valuePairs.Add(new KeyValuePair<string, string>("session", session));
        valuePairs.Add(new KeyValuePair<string, string>("games", games.ToString()));
        valuePairs.Add(new KeyValuePair<string, string>(SHAHelper.SALT_KEY, SHAHelper.SALT_VALUE));
        valuePairs.Add(new KeyValuePair<string, string>("wins", wins.ToString()));

        hash = SHAHelper.GenerateHash(valuePairs.ToArray());
    }

}
