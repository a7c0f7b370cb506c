/// <summary>
/// A result kept while offline: one game's level, currency and result, or the totals OfflineManager
/// sums up for User/offline.
/// </summary>
public class OfflineModel
{
    public int games;
    public int win;
    public int currency;
    public string levelName;
    public int result;
}
