/// <summary>
/// A reward entry: a type id paired with an integer value.
/// </summary>
public class PurchaseReward
{
    public string typeId;
    public int value;
}
