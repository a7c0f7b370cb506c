/*
 * Holds a purchasable item's costs, rewards and unlock requirements parsed from JSON, and runs a
 * purchase by queuing a call with the communication manager. Soft-currency purchases go through
 * CallProcess, and real-money ones go through CallPayment with the store receipt. When a call
 * finishes, its handler detaches both events, updates the data bank on success and reports the
 * outcome through the finished delegate.
 */
using UnityEngine;
using System.Collections.Generic;
using Garravel;
using CodeStage.AntiCheat.ObscuredTypes;

public class PurchaseBehavior 
{

    public static string PURCHASE_COST = "PurchaseCost";
    public static string PURCHASE_REWARD = "PurchaseReward";
    public static string UNLOCK_REQUIREMENTS = "UnlockRequirements";

    public List<PurchaseCost> purchaseCost = new List<PurchaseCost>();

    public List<PurchaseReward> purchaseReward = new List<PurchaseReward>();

    public static string TYPE_ID = "typeId";
    public static string VALUE = "value";
    public static string ORDER = "order";
    public static string PURCHASE_AMOUNT = "purchaseAmount";
    public static string MAX_PURCHASE_AMOUNT = "maxPurchaseAmount";

    public List<UnlockRequirements> unlockRequirements = new List<UnlockRequirements>();

    /// <summary>
    /// Taken from the resource description's own externalShopId key, not from this behavior object.
    /// </summary>
    public string externalShopId;

    public int order;

    public int purchaseAmount;

    public int maxPurchaseAmount;

    /// <summary>
    /// Hold the pending call so the handlers can read its description and detach from it.
    /// </summary>
    private CallProcess callProcess;
    private CallPayment callPurchase;

    /// <summary>
    /// Called with the success flag and the purchased item's description; when it is null, results
    /// go unreported.
    /// </summary>
    public PurchaseFinished finished;
    public delegate void PurchaseFinished(bool success, ResourceDescription id);

    /// <summary>
    /// Value of the Stats.finish unlock requirement, or 0 when there is none.
    /// </summary>
    public int levelUnlock;

    public PurchaseBehavior (JSONObject initialObject, string pExternalShopId)
    {
        externalShopId = pExternalShopId;
        
        initialObject.GetField(ref order, ORDER, null);
        initialObject.GetField(ref purchaseAmount, PURCHASE_AMOUNT, null);
        initialObject.GetField(ref maxPurchaseAmount, MAX_PURCHASE_AMOUNT, null);

        // PurchaseCost, PurchaseReward and UnlockRequirements must each be present, since their
        // lists are walked without a null check.
        JSONObject costList = initialObject[PURCHASE_COST];
        
        foreach (JSONObject jCost in costList.list)
        {
            PurchaseCost cost = new PurchaseCost();
            jCost.GetField(ref cost.typeId, TYPE_ID, null);
            jCost.GetField(ref cost.value, VALUE, null);
            purchaseCost.Add(cost);
        }

        JSONObject rewardList = initialObject[PURCHASE_REWARD];
        foreach (JSONObject jReward in rewardList.list)
        {
            PurchaseReward reward = new PurchaseReward();
            jReward.GetField(ref reward.typeId, TYPE_ID, null);
            jReward.GetField(ref reward.value, VALUE, null);
            purchaseReward.Add(reward);
        }
        
        JSONObject unlockRequirementsList = initialObject[UNLOCK_REQUIREMENTS];
        foreach(JSONObject jUnlock in unlockRequirementsList.list)
        {
            UnlockRequirements unlockRequirement = new UnlockRequirements();
            jUnlock.GetField(ref unlockRequirement.typeId, TYPE_ID, null);
            jUnlock.GetField(ref unlockRequirement.value, VALUE, null);
            
            // A finish-count requirement is also copied to levelUnlock; if several appear, the
            // last one wins.
            if(unlockRequirement.typeId == "Stats.finish"){
                levelUnlock = unlockRequirement.value;
            }
            
            unlockRequirements.Add(unlockRequirement);
        }
    }

    /// <summary>
    /// amount goes only to the soft-currency call; receipt and transactionID go only to the payment
    /// call.
    /// </summary>
    public void purchaseItem(ResourceDescription desc, int amount = 1, bool realCurrency = false, string receipt = "", string transactionID = "")
    {
        Debug.Log("Purchase item "+desc.typeId);
        if(!realCurrency)
        {
            this.callProcess = new CallProcess(desc, amount);
            this.callProcess.successful += OnProcessSuccessfulHandler;
            this.callProcess.failed += OnProcessFailedHandler;
            
            ApplicationManager.instance.CommunicationManager.AddToQueue(this.callProcess);
        }
        else
        {
            this.callPurchase = new CallPayment(desc, transactionID, receipt);
            this.callPurchase.successful += OnPaymentSuccessfulHandler;
            this.callPurchase.failed += OnPaymentFailedHandler;
            
            ApplicationManager.instance.CommunicationManager.AddToQueue(this.callPurchase);
        }
    }

    /// <summary>
    /// Both handlers are detached first, so this call can't reach this behavior again.
    /// </summary>
    void OnPaymentSuccessfulHandler(string result)
    {
        callPurchase.successful -= OnPaymentSuccessfulHandler;
        callPurchase.failed -= OnPaymentFailedHandler;

        Debug.Log("OnPaymentSuccessfulHandler "+result);

        // Only the reward is granted here; unlike the soft-currency path, no cost is deducted.
        ApplicationManager.instance.DataBank.addReward( callPurchase.desc.typeId);

        if(finished != null)
        {
            finished(true, callPurchase.desc);
        }
    }

    void OnPaymentFailedHandler(string result)
    {
        callPurchase.successful -= OnPaymentSuccessfulHandler;
        callPurchase.failed -= OnPaymentFailedHandler;

        Debug.Log("OnPaymentFailedHandler "+result);

        if(finished != null)
        {
            finished(false, callPurchase.desc);
        }
    }

    void OnProcessSuccessfulHandler(string result)
    {
        callProcess.successful -= OnProcessSuccessfulHandler;
        callProcess.failed -= OnProcessFailedHandler;

        // The cost is deducted before the reward is granted.
        ApplicationManager.instance.DataBank.payWithCost(callProcess.desc.typeId);

        ApplicationManager.instance.DataBank.addReward(callProcess.desc.typeId);

        Debug.Log("OnProcessSuccessfulHandler ");

        if(finished != null)
        {
            finished(true, callProcess.desc);
        }
    }

    /// <summary>
    /// Nothing is deducted or granted on failure; listeners just get false.
    /// </summary>
    void OnProcessFailedHandler(string result)
    {
        callProcess.successful -= OnProcessSuccessfulHandler;
        callProcess.failed -= OnProcessFailedHandler;

        Debug.Log("OnProcessFailedHandler");

        if(finished != null)
        {
            finished(false, callProcess.desc);
        }
    }
}
