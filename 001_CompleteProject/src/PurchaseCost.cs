/// <summary>
/// A price: the typeId and value of a resource paid per unit bought.
/// </summary>
public class PurchaseCost : PurchaseReward
{
}
