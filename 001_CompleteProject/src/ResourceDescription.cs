/*
 * Parses one resource entry from JSON: its name, type id, description and asset name, then each
 * key of its behavior_list. Config, Pen, Purchase and levels each get their own parsed behavior
 * object, Collectible only sets a flag, and other keys stay in behaviorList but are otherwise
 * ignored. Behavior properties for absent keys stay null.
 */
using UnityEngine;
using System.Collections.Generic;
using Garravel;

public class ResourceDescription  {

    public static string TYPE_ID = "typeId";
    public static string NAME = "name";
    public static string EXTERNAL_SHOP_ID = "externalShopId";
    public static string DESCRIPTION = "description";
    public static string GENERIC_VIEW = "assetName";
    public static string BEHAVIOUR_LIST = "behavior_list";

    public string typeId { get; private set; }
    public string name { get; private set; }
    public string description { get; private set; }
    public string genericView { get; private set; }

    public ConfigBehavior configBehavior{ get; private set; }
    public PenBehavior penBehavior{ get; private set; }
    public PurchaseBehavior purchaseBehavior{ get; private set; }
    public LevelsBehavior levelsBehavior { get; private set; }

    /// <summary>
    /// Replaced by the JSON key list when behavior_list exists; otherwise it stays an empty list.
    /// </summary>
    public List<string> behaviorList = new List<string>();

    public bool collectible { get; private set; }

    public ResourceDescription(JSONObject currentObject)
       {
        // One variable is reused for every field; a missing key leaves that field empty.
        string value = string.Empty;
        currentObject.GetField(out value, NAME, string.Empty);
        this.name = value;
        currentObject.GetField(out value, TYPE_ID, string.Empty);
        this.typeId = value;
        currentObject.GetField(out value, DESCRIPTION, string.Empty);
        this.description = value;
        currentObject.GetField(out value, GENERIC_VIEW, string.Empty);
        this.genericView = value;

        if(currentObject[BEHAVIOUR_LIST] != null)
		 {
			JSONObject behaviorsJson = currentObject[BEHAVIOUR_LIST];
			behaviorList = behaviorsJson.keys;
			
			// Matches are exact and case-sensitive, so the levels key must be lower-case "levels".
			foreach(string id in behaviorsJson.keys)
			{
				if(id == BehaviorNames.BEHAVIOUR_CONFIG)
				{
					configBehavior = new ConfigBehavior(behaviorsJson[BehaviorNames.BEHAVIOUR_CONFIG]);
				}
				
				if(id == BehaviorNames.BEHAVIOUR_PEN)
				{
					penBehavior = new PenBehavior(behaviorsJson[BehaviorNames.BEHAVIOUR_PEN]);
				}

				if(id == BehaviorNames.BEHAVIOUR_PURCHASE)
				{
                    // The shop id sits on the resource object itself, beside behavior_list, and is
                    // handed into the purchase behavior.
                    string externalShopId = string.Empty;
                    currentObject.GetField(ref externalShopId, EXTERNAL_SHOP_ID, null);
					purchaseBehavior = new PurchaseBehavior(behaviorsJson[BehaviorNames.BEHAVIOUR_PURCHASE], externalShopId);
				}

				if(id == BehaviorNames.BEHAVIOUR_LEVELS)
				{
					levelsBehavior = new LevelsBehavior(behaviorsJson[BehaviorNames.BEHAVIOUR_LEVELS]);
				}
                
                // Collectible carries no data of its own; only its presence matters.
                if(id == BehaviorNames.BEHAVIOUR_COLLECTIBLE)
                {
                    collectible = true;
                }
            }
        }
    }
}
