/*
 * Product ids that Purchaser registers as non-consumable when it starts Purchasing.
 */
using System.Collections.Generic;

public class PurchaseProduct {
    public static List<string> nonConsumables = new List<string>
    {
      "com.welrevo.candycroc.pencil_01",
    };
}
