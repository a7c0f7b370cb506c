/*
 * Purchase terms: cost and unlock requirement lists start empty, plus an order and purchase amount
 * limits.
 */
using System.Collections.Generic;

public class Purchase
{
    public List<PurchaseCost> purchaseCost = new List<PurchaseCost>();
    public int order;
    public int purchaseAmount;
    public int maxPurchaseAmount;
    public List<UnlockRequirements> unlockRequirements = new List<UnlockRequirements>();
}
