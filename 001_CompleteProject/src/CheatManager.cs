using System.Linq;

/// <summary>
/// Test tool: unlocks every level, as if each had been finished.
/// </summary>
public static class CheatManager
{
    public static void Test()
    {
        DataBank dataBank = ApplicationManager.instance.DataBank;
        UserModelConst.parseUnlockedLevels(dataBank.levelObjectList.Select(level => level.levelDefinition.id).ToList());
    }
}
