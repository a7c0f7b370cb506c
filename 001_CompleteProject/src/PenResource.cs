/// <summary>
/// Resource entry for a pen, adding shop id, unlock level and purchase data.
/// </summary>
public class PenResource : BaseResource
{
    public string externalShopId;
    public int unlockLevel;
    public Purchase purchase;

    public string asssetName;
}
