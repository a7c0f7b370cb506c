/*
 * Parse reads JSON text and fills the data bank of the ApplicationManager singleton. Each entry of
 * the "resource" array becomes a ResourceDescription, and each entry of the "level" array becomes
 * a LvlDefinition. The key strings are public static and not readonly, so any code can reassign
 * them. Parse itself uses only RESOURCE and LEVEL and reads the level fields by literal keys.
 */
using Evt;


public class ResourceParser
{
    public static string RESOURCE = "resource";

    public static string TYPE_ID = "typeId";

    public static string NAME = "name";

    public static string EXTERNAL_SHOP_ID = "externalShopId";

    public static string DESCRIPTION = "description";

    public static string VALUE = "value";

    public static string ID = "id";

    public static string BEHAVIOUR_LIST = "behavior_list";

    public static string BEHAVIOUR_PEN = "Pen";

    public static string BEHAVIOUR_UNLOCK = "Unlock";

    public static string BEHAVIOUR_PURCHASE = "Purchase";

    public static string BEHAVIOUR_CONFIG = "Config";

    public static string BEHAVIOUR_INITIAL = "Initial";

    /// <summary>
    /// Same text as LEVELS.
    /// </summary>
    public static string BEHAVIOUR_LEVELS = "levels";

    /// <summary>
    /// Parse reads the level array under this key, not under LEVELS.
    /// </summary>
    public static string LEVEL = "level";

    public static string LEVELS = "levels";

    public static string PEN_ASSET_NAME = "assetName";

    public static string TYPE_CONFIG = "config";

    public static string TYPE_SC = "Sc";

    public static string ACTIVE_PEN = "ActivePen";

    public static string ADS_ACTIVE = "AdsActive";

    public static string ADS_RESULT_POPUP_MOD = "adsResultPopupMod";

    public static string ADS_LEVEL_SELECTOR_MOD = "adsLevelSelectorMod";

    public static string ADS_SETTINGS_MOD = "adsSettingsMod";

    public static string IS_CHARTBOOST_ACTIVE = "isChartboostActive";

    public static string ORDER = "order";

    public static string PURCHASE_AMOUNT = "purchaseAmount";

    public static string MAX_PURCHASE_AMOUNT = "maxPurchaseAmount";

    public static string PURCHASE_COST = "PurchaseCost";

    public static string PURCHASE_REWARD = "PurchaseReward";

    public static string UNLOCK_REQUIREMENTS = "UnlockRequirements";

    public static string DOUBLE_REWARD_WATCHED_LVLS = "doubleRewardWatchedLvls";

    public static string UNLOCKED_LVLS = "unlockedLvls";

    public static string PREFS_TRANSACTION_IDS = "transactionIds";

    public static string PREFS_RECEIPT_IDS = "receiptIds";

    public static string PREFS_TRANSACTION_TYPE_IDS = "transactionTypeIds";


    public static void Parse(string data)
    {
        var appManager = UnityHelpers.MonoSingleton<ApplicationManager>.instance;
        var dataBank = appManager.DataBank;

        JSONObject itemResourceObj = new JSONObject(data, -2, false, false);
        int index;
        int len = 0;
        // A missing section is skipped, so text holding only one of the two arrays still loads.
        if (itemResourceObj[RESOURCE] != null)
        {
            JSONObject resourceArray = itemResourceObj[RESOURCE];
            len = resourceArray.Count;
            for (index = 0; index < len; index++)
            {
                // Reading each element's fields is left to the ResourceDescription constructor.
                // The result is added as is, with no duplicate check here.
                var res = new ResourceDescription(resourceArray[index]);
                dataBank.AddResourceDescription(res);
            }
        }

        if (itemResourceObj[LEVEL] != null)
        {
            JSONObject levelArray = itemResourceObj[LEVEL];
            len = levelArray.Count;
            for (index = 0; index < len; index++)
			{
                var levelObj = levelArray[index];
				var level = new LvlDefinition();

                //setup all stuff to simple parameres
                levelObj.GetField(ref level.id, "levelId", null);
                levelObj.GetField(ref level.levelName, "name", null);
				levelObj.GetField(ref level.coins, "coins", null);
				levelObj.GetField(ref level.worldIndex, "world", null);
				levelObj.GetField(ref level.nextLevel, "next", null);
                levelObj.GetField(ref level.index, "index", null);

				dataBank.AddLevelDefinition(level);
            }

			// Logged once after the loop, even for an empty level array.
			UnityEngine.Debug.Log("Parse levels");
        }
    }
}
