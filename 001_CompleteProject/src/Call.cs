/*
 * Holds the shared shape of a server request. Each subclass sets apiUrl and callParams in its
 * constructor, and PrepareJson turns callParams into jsonString. When the response arrives,
 * EndCall routes it: a successful transport result goes to the overridable ParseData, and a failed
 * one goes to CallError and then the failed callback.
 */
using System.Collections.Generic;
using Garravel.Helpers;
using UnityEngine;
using System;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;
using SimpleJSON;
using UnityHelpers;
using Garravel.Components.Command;

/// <summary>
/// Basic structure of calls do various methods from game server 
/// </summary>
public class Call
{
    public delegate void CallResponse(string result);

    #region Fields

    //call params, that are sent to the server
    protected string hash = null;
    public CallResponse successful = null;
    public CallResponse failed = null;
    public CallResponse cancelled = null;
    /// <summary>
    /// Defaults to true; requests that go out before a session exists, such as login and config
    /// loading, set it to false.
    /// </summary>
    public bool requiredSession = true;

    public string apiUrl = string.Empty;
    public Dictionary<string, string> callParams = new Dictionary<string, string>();

    #region JSON Fields

    public bool loadJson = false;
    public string jsonString = null;

    #endregion

    #endregion

    /// <summary>
    /// Copies every callParams entry into a JSON object, so it must run after all parameters are
    /// added; the subclasses here call it last in their constructors.
    /// </summary>
    protected void PrepareJson()
    {
        JSONObject jsonObject = new JSONObject();

        foreach (KeyValuePair<string, string> valuePair in callParams)
        {
            jsonObject.AddField(valuePair.Key, valuePair.Value);
        }

        jsonString = jsonObject.ToString();
    }

    public virtual void EndCall(CommunicationManager.CallResult result, string data)
    {
        if (result == CommunicationManager.CallResult.SUCCESS)
        {
            JSONNode N = SimpleJSON.JSON.Parse(data);
            // An exception code of 0 is treated as another session being active: failed gets the
            // raw data, the multi-session popup is shown, and ParseData is skipped.
            if (N[UserModelConst.EXCEPTION] != null)
            {

                if (N[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE].AsInt == 0)
                {
                    Debug.Log(GetType().Name + " error code : " + N[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + N[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);
                    if (failed != null)
                    {
                        failed(data);
                    }
                    new ShowBasePopupCommand(PopupNames.MULTISESSION_POPUP, I2.Loc.ScriptLocalization.Get("ERROR_OTHER_SESSION_ACTIVE")).Execute(null);
                    return;
                }
            }

            ParseData(data);
        }
        else
        {
            // CallError runs before failed; failed fires here once, so overrides do not call it.
            CallError();
            Debug.Log("Error Call : " + GetType().Name);
            if (failed != null)
            {
                failed(data);
            }
        }
    }

    protected virtual void CallError()
    {
    }


    /// <summary>
    /// Empty here; overrides parse the response and decide whether successful or failed fires.
    /// </summary>
    protected virtual void ParseData(string data)
    {

    }

    /// <summary>
    /// Returns the part of SESSION_ID after its first '=', e.g. "?s=abc" gives "abc". With no '=',
    /// IndexOf yields -1, so the whole string is returned; null gives an empty string.
    /// </summary>
    protected string GetSessionId()
    {
        if (CommunicationManager.SESSION_ID == null)
            return string.Empty;
        int sessionStart = CommunicationManager.SESSION_ID.IndexOf('=') + 1;
        return CommunicationManager.SESSION_ID.Substring(sessionStart);
    }
}
