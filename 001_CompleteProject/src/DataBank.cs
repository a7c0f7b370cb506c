/*
 * Keeps the game's loaded definitions and the player's inventory in memory, each indexed by type
 * id and by behaviour name. Resource descriptions must be registered first, because the
 * typeId-based add and count methods resolve ids through GetResourceDescriptionByTypeId.
 * Collectible items are held as one item per type whose Value is a running count. Other items are
 * stored as one instance per add and counted by list length. A purchase runs as CanPurchaseItem to
 * pick a status code, then payWithCost to subtract the costs and addReward to grant the item and
 * its bonuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarraVel;

public class DataBank
{
    public InitialData initialData;
    public static UserModel userModel;

    static DataBank()
    {
        userModel = new UserModel();
    }

    /// <summary>
    /// resourceByType holds one resource per typeId, while resourceByBehavior lists each resource
    /// under every behaviour it declares.
    /// </summary>
    public Dictionary<string, BaseResource> resourceByType = new Dictionary<string, BaseResource>();
    public Dictionary<string, List<BaseResource>> resourceByBehavior = new Dictionary<string, List<BaseResource>>();

    public int getActualCurrency()
    {
        // The total is the stored count of the TYPE_SC resource plus the offline manager's
        // currency; for example, 120 stored and 30 offline give 150.
        return getResourceCountByTypeId(ResourceParser.TYPE_SC) + UnityHelpers.MonoSingleton<ApplicationManager>.instance.OfflineManager.GetOfflineCurrency();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated typeId before any behaviour list is touched, so a
    /// duplicate leaves the indexes unchanged; the Contains check keeps each resource listed once
    /// per behaviour.
    /// </summary>
    public void AddResource(BaseResource resource)
    {
        // add type lookup
        resourceByType.Add(resource.typeId, resource);

        foreach (string behaviour in resource.behaviourList)
        {
            if (!resourceByBehavior.ContainsKey(behaviour))
            {
                resourceByBehavior.Add(behaviour, new List<BaseResource>());
            }
            if (!resourceByBehavior[behaviour].Contains(resource))
                resourceByBehavior[behaviour].Add(resource);
        }
    }


    public BaseResource GetResourceByType(string resourceType)
    {
        // A missing or null key throws inside the indexer, and that exception is turned into a
        // null result.
        try
        {
            return resourceByType[resourceType];
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// levelDefinitions keeps the load order; the LevelObject collections hold one wrapper per
    /// level, keyed by id and grouped by worldIndex.
    /// </summary>
    public List<LvlDefinition> levelDefinitions = new List<LvlDefinition>();
    public Dictionary<int, List<LvlDefinition>> levelByWorldIndex = new Dictionary<int, List<LvlDefinition>>();

    public Dictionary<string, LevelObject> levelObjecByName = new Dictionary<string, LevelObject>();
    public Dictionary<int, List<LevelObject>> levelObjectByWorldIndex = new Dictionary<int, List<LevelObject>>();
    public List<LevelObject> levelObjectList = new List<LevelObject>();

    public void AddLevelDefinition(LvlDefinition level)
    {
        // This add happens before the try, so a level whose id is already present stays in
        // levelDefinitions. The id lookup, the object list and the world groups skip it, and the
        // error is only logged.
        levelDefinitions.Add(level);

        try
        {
            LevelObject lvlObj = new LevelObject(level);
            levelObjecByName.Add(level.id, lvlObj);
            levelObjectList.Add(lvlObj);

            // Both world maps get a key for a new world at the same moment, each starting with a
            // one-element list.
            if (!levelByWorldIndex.ContainsKey(level.worldIndex))
            {
                levelByWorldIndex.Add(level.worldIndex, new List<LvlDefinition>() { level });
                levelObjectByWorldIndex.Add(level.worldIndex, new List<LevelObject>() { lvlObj});
            }
            else
            {
                levelByWorldIndex[level.worldIndex].Add(level);
                levelObjectByWorldIndex[level.worldIndex].Add(lvlObj);
            }
        }
        catch (Exception)
        {
            Debug.Log("Error level definions");
        }
    }


    /// <summary>
    /// Both branches return the item that was passed in; for a collectible type that already has a
    /// stored item, the passed item is not kept.
    /// </summary>
    public ResourceItem AddResourceItem(ResourceItem resItem, int amount = 1)
    {
        // we handle collectible items different in memory
        if (resItem.resDesc.collectible)
        {

            // The first item of a collectible type becomes the stored one, and later items only
            // add their amount to it, so adding 3 and then 2 raises the stored Value by 5.
            if (!resourceCollectibleItems.ContainsKey(resItem.resDesc.typeId))
            {
                resourceCollectibleItems.Add(resItem.resDesc.typeId, resItem);
            }

            resourceCollectibleItems[resItem.resDesc.typeId].Value += amount;

            foreach (string behaviour in resItem.resDesc.behaviorList)
            {
                if (!resourceItemsByBehaviour.ContainsKey(behaviour))
                {
                    resourceItemsByBehaviour.Add(behaviour, new List<ResourceItem>());
                }
                // The stored item is listed once, however many calls add to it.
                if (!resourceItemsByBehaviour[behaviour].Contains(resourceCollectibleItems[resItem.resDesc.typeId]))
                {
                    resourceItemsByBehaviour[behaviour].Add(resourceCollectibleItems[resItem.resDesc.typeId]);
                }
            }
        }
        else
        {
            // Non-collectible items ignore amount: each call stores exactly one instance, and the
            // count for the type is the length of this list.
            if (!resourceItems.ContainsKey(resItem.resDesc.typeId))
            {
                resourceItems.Add(resItem.resDesc.typeId, new List<ResourceItem>());
            }
            resourceItems[resItem.resDesc.typeId].Add(resItem);

            foreach (string behaviour in resItem.resDesc.behaviorList)
            {
                if (!resourceItemsByBehaviour.ContainsKey(behaviour))
                {
                    resourceItemsByBehaviour.Add(behaviour, new List<ResourceItem>());
                }
                resourceItemsByBehaviour[behaviour].Add(resItem);
            }
        }
        return resItem;
    }


    /// <summary>
    /// itemsDescriptions holds one description per typeId, which AddResourceDescription enforces.
    /// </summary>
    private Dictionary<string, ResourceDescription> itemsDescriptions = new Dictionary<string, ResourceDescription>();

    private Dictionary<string, List<ResourceDescription>> itemsDescriptionsByBehaviour = new Dictionary<string, List<ResourceDescription>>();

    private Dictionary<string, ResourceItem> resourceCollectibleItems = new Dictionary<string, ResourceItem>();

    private Dictionary<string, List<ResourceItem>> resourceCollectibleItemsByBehaviour = new Dictionary<string, List<ResourceItem>>();

    //Resource Items by string typeId, lists only items which are not collecible
    private Dictionary<string, List<ResourceItem>> resourceItems = new Dictionary<string, List<ResourceItem>>();

    // Resourcee Item by behavior list
    private Dictionary<string, List<ResourceItem>> resourceItemsByBehaviour = new Dictionary<string, List<ResourceItem>>();

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter the index; an unknown
    /// behaviour gets a new empty list that is not stored.
    /// </summary>
    public List<ResourceItem> getResourceItemsByBehaviour(string behaviourName)
    {
        if (resourceItemsByBehaviour.ContainsKey(behaviourName))
        {
            return resourceItemsByBehaviour[behaviourName];
        }
        else return new List<ResourceItem>();
    }

    /// <summary>
    /// The typeId must have been registered with AddResourceDescription; otherwise the lookup logs
    /// an error and returns null.
    /// </summary>
    public ResourceItem AddResourceItemByTypeId(string typeId, int amount = 1)
    {
        return AddResourceItemByDescription(GetResourceDescriptionByTypeId(typeId), amount);
    }

    public ResourceItem AddResourceItemByDescription(ResourceDescription desc, int amount = 1)
    {
        return AddResourceItem(new ResourceItem(desc), amount);
    }

    public int getResourceCountByTypeId(string typeId)
    {
        return getResourceCountByDescription(GetResourceDescriptionByTypeId(typeId));
    }

    /// <summary>
    /// For collectible types the count is the stored item's Value, which payWithCost lowers; for
    /// other types it is the number of stored instances. A type with nothing stored counts as 0.
    /// </summary>
    public int getResourceCountByDescription(ResourceDescription desc)
    {
        if (desc.collectible)
        {
            if (!resourceCollectibleItems.ContainsKey(desc.typeId))
            {
                return 0;
            }
            else
            {
                return resourceCollectibleItems[desc.typeId].Value;
            }
        }
        else
        {
            if (!resourceItems.ContainsKey(desc.typeId))
            {
                return 0;
            }
            else
            {
                return resourceItems[desc.typeId].Count;
            }
        }
    }

    public void AddResourceDescription(ResourceDescription resDesc)
    {
        // A repeated typeId is logged and ignored, so the first description is kept.
        if (itemsDescriptions.ContainsKey(resDesc.typeId))
        {
            Debug.LogError("There should be only one resource description with typeId " + resDesc.typeId);
            return;
        }

        itemsDescriptions.Add(resDesc.typeId, resDesc);

        foreach(string behaviour in resDesc.behaviorList)
        {
            if (!itemsDescriptionsByBehaviour.ContainsKey(behaviour))
            {
                itemsDescriptionsByBehaviour.Add(behaviour, new List<ResourceDescription>());
            }
            itemsDescriptionsByBehaviour[behaviour].Add(resDesc);
        }
    }

    public ResourceDescription GetResourceDescriptionByTypeId(string typeId)
    {
        if (itemsDescriptions.ContainsKey(typeId))
        {
            return itemsDescriptions[typeId];
        }
        else
        {
            Debug.LogError("DataBank: There is no resource description of type: " + typeId);
        }

        return null;
    }

    public List<ResourceDescription> GetResourceDescriptionsByBehavior(string behaviorName)
    {
        if(itemsDescriptionsByBehaviour.ContainsKey(behaviorName))
        {
            return itemsDescriptionsByBehaviour[behaviorName];
        }
        else
        {
            return new List<ResourceDescription>();
        }
    }

    /// <summary>
    /// 0 - everything is fine
    /// 1 - there is no purchase behavior, you dont have to pay
    /// 3 - not enough currency, but thats why you should by something with real money (Best seller / discounts etc.)
    /// 4 - not enough unlock requirements, display that you need to do more to get this
    /// 5 - no network no purchase
    /// 6 - purchase manager is not initialized for a real currency purchase
    /// </summary>
    /// <param name="desc"></param>
    /// <param name="amount"></param>
    /// <returns></returns>
    public int CanPurchaseItem(ResourceDescription desc, int amount = 1, bool realCurrency = false)
    {
        // nincs purchasebehaviourod, ingyenes tárgy, mert nem kell fizetned
        if (desc.purchaseBehavior == null)
        {
            // Returning here keeps the later checks, which read purchaseBehavior, from running
            // without one. The checks then run in order and the first failure decides the code, so
            // a locked item that is also unaffordable gets 4, not 3. The only codes returned are
            // 0, 1, 3, 4, 5 and 6.
            return 1;
        }

        // ha nem vagy jogosult a tárgyhoz ( pl. legyőzni 50 szintet, nem végeztél) ezt fectelned kell a
        // purchase requirementsben levő kéréseknek, hogy hozzájuss
        if (!checkUnlockRequirements(desc))
        {
            return 4;
        }

        // ha nincs elég érméd, hogy vásárolj 3 es kod
        if (!realCurrency && !checkCost(desc, amount))
        {
            // Real-currency purchases skip the coin check entirely, and only the network and
            // purchase-manager checks follow.
            return 3;
        }

        // no network, no purchase
        if(!CommunicationManager.NetworkIsAvaliable())
        {
            return 5;
        }

        // purchase managernek okénak kell lennie
        if (realCurrency && !UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetPurchaseManager.IsInitialized())
        {
            return 6;
        }
        

        // ha engedne vásárolsz csak, mentes a blokktól
        return 0;
    }

    public bool checkUnlockRequirements(ResourceDescription desc)
    {
        // Every requirement must hold, and an empty list passes; purchaseBehavior must be
        // non-null, which CanPurchaseItem checks before it calls here. Requirements other than
        // "Stats.finish" compare the owned count of their typeId with the required value.
        foreach (UnlockRequirements unlockRequirement in desc.purchaseBehavior.unlockRequirements)
        {
            // "Stats.finish" is compared with the finishes in the user stats plus those counted
            // offline; a requirement of 50 with 40 stored and 12 local passes, since 52 is not
            // below 50.
            if (unlockRequirement.typeId == "Stats.finish")
            {
                int localFinish = UnityHelpers.MonoSingleton<ApplicationManager>.instance.OfflineManager.GetFinishedCount();

                if (unlockRequirement.value > (int)userModel.CurrentStats.finish + localFinish)
                {
                    return false;
                }
            }
            else
            if ( getResourceCountByTypeId(unlockRequirement.typeId) < unlockRequirement.value)
            {
                return false;
            }
        }
        return true;
    }

    public int GetUnlockRequirement(ResourceDescription desc)
    {
        // Returns the value of the first "Stats.finish" requirement, or 0 when there is none.
        foreach (UnlockRequirements unlockRequirement in desc.purchaseBehavior.unlockRequirements)
        {
            if (unlockRequirement.typeId == "Stats.finish")
            {
                return unlockRequirement.value;
            }
        }
        return 0;
    }

    bool checkCost(ResourceDescription desc, int amount)
    {
        foreach (PurchaseCost cost in desc.purchaseBehavior.purchaseCost)
        {
            // Each cost scales with amount, so a cost of 20 bought 3 times needs at least 60 of
            // that type.
            if (getResourceCountByTypeId(cost.typeId) < cost.value * amount)
            {
                return false;
            }
        }
        return true;
    }

    // itt már csak azokkal foglalkozunk, hogy hozzáadjuk ezt a dolgot
    // tehát itt már csak hozzadjuk
    public void addReward(string typeId)
    {
        // Grants one item of the bought type, then adds every listed reward with its value as the
        // amount; the description must have a purchaseBehavior.
        ResourceDescription descriptionToSpawn = GetResourceDescriptionByTypeId(typeId);

        // ezt megkapjuk
        AddResourceItemByDescription(descriptionToSpawn);

        // plusz bonuszokat
        foreach (PurchaseReward purchaseReward in descriptionToSpawn.purchaseBehavior.purchaseReward)
        {
            AddResourceItemByTypeId(purchaseReward.typeId, purchaseReward.value);
        }
    }

    // itt pedig már fizetünk azért amit vásároltunk
    public void payWithCost(string typeId)
    {
        ResourceDescription descriptionToBuy = GetResourceDescriptionByTypeId(typeId);
        foreach (PurchaseCost purchaseCost in descriptionToBuy.purchaseBehavior.purchaseCost)
        {
            // Each cost is applied by adding its negated value, which lowers a collectible
            // counter; a cost of 30 on a Value of 100 leaves 70.
            AddResourceItemByTypeId(purchaseCost.typeId, -purchaseCost.value);
        }
    }

    public LevelObject GetLevelObjectByIndex(int index)
    {
        // for safety ;)
        levelObjectList.Sort(SortLevelById);

        // The list is re-sorted by definition index on every call, and index is a position in that
        // sorted order rather than an index value; with indices 1 to 10, position 0 returns index
        // 1. An out-of-range position is caught and gives null.
        try
        {
            return levelObjectList[index];
        }
        catch(Exception)
        {
            return null;
        }
    }

    int SortLevelById(LevelObject o1, LevelObject o2)
    {
        return o1.levelDefinition.index.CompareTo(o2.levelDefinition.index);
    }

}
