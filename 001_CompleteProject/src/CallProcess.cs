/*
 * Asks the server to process a purchase of the given amount of a resource type, then copies any
 * returned stats into the local user model and fires successful or failed with an empty string.
 */
using System.Diagnostics;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CallProcess : Call
{
    public ResourceDescription desc { get; private set; }

    public CallProcess(ResourceDescription pDesc, int amount)
    {
        desc = pDesc;
        apiUrl = CommunicationManager.API_URL + "PurchaseBehavior/process" + CommunicationManager.SESSION_ID;
        callParams.Add("typeId", desc.typeId);
        // The amount is sent as its decimal string, e.g. 3 becomes "3", like every other value in
        // callParams.
        callParams.Add("amount", amount.ToString());
        PrepareJson();
    }
    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data);
        if (n[UserModelConst.RESPONSE] != null)
        {
            // Stats are optional; their absence still leads to successful.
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
            Debug.Log("Call Process error code : " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);

            if (failed != null)
            {
                failed(string.Empty);
            }
        }

    }

}
