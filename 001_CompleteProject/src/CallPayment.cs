/*
 * Verifies an Android purchase with the server. The constructor takes the store receipt, whose
 * "Payload" field is itself a JSON string, and pulls the signature and json values out of that
 * payload. It wraps them in an entry object, escapes it and sends it next to the transaction id.
 * On a response, the stats are refreshed and the purchase counts as bought only if the boughtItems
 * list contains this resource's external shop id. If the call itself fails, the transaction is
 * stored for later.
 */
using System.Diagnostics;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CallPayment : Call
{
    public ResourceDescription desc { get; private set; }
    private const string BOUGHT_ITEMS = "boughtItems";
    /// <summary>
    /// The transaction id and raw receipt are kept so CallError can record them after a failed
    /// call.
    /// </summary>
    private string _transactionId;
    private string _receipt;

    public CallPayment(ResourceDescription pDesc, string transactionId, string receipt)
    {
        desc = pDesc;
        _transactionId = transactionId;
        _receipt = receipt;
        apiUrl = CommunicationManager.API_URL + "payment/android" + CommunicationManager.SESSION_ID;

        callParams.Add("id", transactionId);
        // Payload is parsed twice: first the receipt, then the string held in its Payload field.
        JSONNode receiptJson = SimpleJSON.JSON.Parse(receipt);
        JSONNode payload = SimpleJSON.JSON.Parse(receiptJson["Payload"].Value);
        JSONNode entry = new JSONClass();
        entry.Add("signature", payload["signature"].Value);
        entry.Add("jsonData", payload["json"].Value);
        // The entry object is serialized and escaped so it travels as one string value inside the
        // request JSON.
        callParams.Add("entry", JSONNode.Escape(entry.ToString()));
        PrepareJson();
    }


    protected override void ParseData(string data)
    {
        base.ParseData(data);
        JSONNode n = SimpleJSON.JSON.Parse(data);
        if (n[UserModelConst.RESPONSE] != null)
        {
            JSONNode stats = n[UserModelConst.RESPONSE][UserModelConst.STATS];

            if (stats != null)
            {
                DataBank.userModel.CurrentStats = new Stats(stats[UserModelConst.STATS_WIN].AsInt, stats[UserModelConst.STATS_GAME].AsInt, stats[UserModelConst.STATS_FINISH].AsInt);
            }

            if (n[UserModelConst.RESPONSE][BOUGHT_ITEMS] != null)
            {
                JSONArray boughtItems = n[UserModelConst.RESPONSE][BOUGHT_ITEMS].AsArray;
                bool bought = false;
                // Scans every returned item; one match with externalShopId is enough to mark the
                // purchase as bought.
                foreach (JSONNode item in boughtItems)
                {
                    if (item.Value == desc.purchaseBehavior.externalShopId)
                    {
                        bought = true;
                    }
                }

                if (bought && successful != null)
                {
                    successful(string.Empty);
                }
                else if (failed != null)
                {
                    failed(string.Empty);
                }
            }
            else if (failed != null)
            {
                Debug.Log("Call Payment error - no bought items");
                failed(string.Empty);
            }
        }
        else if (n[UserModelConst.EXCEPTION] != null)
        {
            Debug.Log("Call Payment error code : " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_CODE] + " message " + n[UserModelConst.EXCEPTION][UserModelConst.EXCEPTION_MESSAGE]);

            if (failed != null)
            {
                failed(string.Empty);
            }
        }

    }

    protected override void CallError()
    {
        base.CallError();
        // Records the transaction, receipt and type for the offline manager; EndCall then reports
        // the failure.
        UnityHelpers.MonoSingleton<ApplicationManager>.instance.OfflineManager.AddTransactionFailed(_transactionId, _receipt, desc.typeId);
    }
}
