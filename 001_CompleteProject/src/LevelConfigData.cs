using UnityEngine;

/// <summary>
/// The level selector's settings asset; the selector names it but reads nothing from it.
/// </summary>
public class LevelConfigData : ScriptableObject
{
}
