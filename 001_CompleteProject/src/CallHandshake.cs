/*
 * Sends a parameterless handshake with loadJson set, then reads the version from the response.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class CallHandshake : Call
{
    public CallHandshake()
    {
        apiUrl = CommunicationManager.API_URL + "Init/handshake" + CommunicationManager.SESSION_ID;

        // No parameters are added and PrepareJson is not called, so jsonString stays null.
        loadJson = true;

    }

    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data)[UserModelConst.RESPONSE];

        // Compares the server's version with the local user model's version only when the response
        // contains one.
        if (n[UserModelConst.VERSION] != null)
        {
            int version = n[UserModelConst.VERSION].AsInt;

            if (version != DataBank.userModel.Version)
            {
                Debug.Log("REFRESH MODEL TODO");
            }
        }
    }

}
