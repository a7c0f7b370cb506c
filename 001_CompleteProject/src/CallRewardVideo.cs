/*
 * Reports a rewarded-video value to the server and passes the full raw response to successful or
 * failed.
 */
using System.Diagnostics;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CallRewardVideo : Call
{
    public CallRewardVideo(int value)
    {
        // Unlike the other session calls, no SESSION_ID is appended to this URL, though
        // requiredSession stays true.
        apiUrl = CommunicationManager.API_URL + "User/rewardVideo";
        requiredSession = true;
        callParams.Add("value", value.ToString());

        PrepareJson();
    }

    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data);
        // A response node means success; an exception node (other than code 0, handled in EndCall)
        // means failure.
        if (n[UserModelConst.RESPONSE] != null)
        {
            if (successful != null)
            {
                successful(data);
            }
        }
        else if (n[UserModelConst.EXCEPTION] != null)
        {
            Debug.Log(GetType().Name + " error code : " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);

            if (failed != null)
            {
                failed(data);
            }
        }
    }

   
}
