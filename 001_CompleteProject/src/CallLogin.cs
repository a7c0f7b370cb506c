/*
 * Logs in by device or user name without a session, passing the raw response to successful or
 * failed.
 */
using Ecom;
using SimpleJSON;
using UnityEngine;

public class CallLogin : Call
{
    public CallLogin(string userName, string deviceId = "")
    {
        apiUrl = CommunicationManager.API_URL + "User/login";
        requiredSession = false;
        // An empty userName falls back to deviceId as the login; a null userName does not equal
        // string.Empty, so it is sent as is.
        if (userName == string.Empty)
        {
            callParams.Add("login", deviceId);
        }
        else
        {
            callParams.Add("login", userName);
        }

        callParams.Add("deviceId", deviceId);

        // The name field is sent only when the local model already holds a non-empty user name.
        if (DataBank.userModel.UserName != null && DataBank.userModel.UserName.Length > 0)
        {
            callParams.Add("name", DataBank.userModel.UserName);
        }
        PrepareJson();
    }

    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data);
        // Exceptions with code 0 never reach here, because EndCall stops them first; any other
        // exception passes the full raw data to failed.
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
