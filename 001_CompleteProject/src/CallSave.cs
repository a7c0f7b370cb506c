/*
 * Builds and handles the request that saves a finished game. The constructor fills the save URL
 * and its parameters, signs them with a SHA-512 hash and prepares the JSON body; ParseData later
 * reads the reply. A reply with a response node updates the user's stats in DataBank.userModel and
 * fires successful. A reply with an exception node logs its code and message and fires failed.
 * Both callbacks receive an empty string.
 */
using UnityEngine;
using SimpleJSON;

public class CallSave : Call
{
	public CallSave (string typeId, int softValue, int result)
	{ 
		apiUrl = CommunicationManager.API_URL + "Game/save" + CommunicationManager.SESSION_ID;
		callParams.Add("typeId", typeId);
		callParams.Add("reward", softValue+string.Empty);
        callParams.Add("result", result + string.Empty);
        // GenerateHash sets the inherited hash field, so it has to run before the next line adds
        // hash to the parameters.
        GenerateHash(typeId, softValue, result);
        callParams.Add("hash", hash);
        PrepareJson ();
	}
	
	protected override void ParseData (string data)
	{
		base.ParseData (data);

        JSONNode json = JSON.Parse(data);
        // A reply with neither a response nor an exception node fires no callback.
        if (json[UserModelConst.RESPONSE] != null) {
            var statsData = json[UserModelConst.RESPONSE][UserModelConst.STATS];
            if (statsData != null) {
                DataBank.userModel.CurrentStats = new Stats(statsData[UserModelConst.STATS_WIN].AsInt, statsData[UserModelConst.STATS_GAME].AsInt, statsData[UserModelConst.STATS_FINISH].AsInt);
            }
			
			if (successful != null) {
				successful(string.Empty);
            }
        } else if (json[UserModelConst.EXCEPTION] != null) {
            Debug.Log(this.GetType().Name + " error code : " + json[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + json[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);
            if (failed != null) {
                failed(string.Empty);
            }
        }
	}

	/// <summary>
	/// The digest covers this exact order of pairs, with the salt pair and the session pair each
	/// appearing twice. Any change to the order or count of pairs changes the hash.
	/// </summary>
	private void GenerateHash(string typeId, int softValue, int result)
	{
		string sessionId = GetSessionId();
		var valuePairs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string>("result", result.ToString()));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string> (SHAHelper.SALT_KEY, SHAHelper.SALT_VALUE));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string>("session", sessionId));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string>("typeId", typeId));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string> (SHAHelper.SALT_KEY, SHAHelper.SALT_VALUE));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string>("reward", softValue.ToString()));
		valuePairs.Add(new System.Collections.Generic.KeyValuePair<string, string>("session", sessionId));

		hash = SHAHelper.GenerateHash(valuePairs.ToArray());
	}
}
