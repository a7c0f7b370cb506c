/// <summary>
/// What must be had before buying: "Stats.finish" levels finished, or a count of a resource.
/// </summary>
public class UnlockRequirements : PurchaseReward
{
}
