/*
 * String keys naming the entries of a resource's behavior list, compared against JSON keys when
 * resource descriptions are parsed.
 */
using UnityEngine;

public class BehaviorNames {

    public static string BEHAVIOUR_PEN = "Pen";
    public static string BEHAVIOUR_PURCHASE = "Purchase";
    public static string BEHAVIOUR_CONFIG = "Config";
    public static string BEHAVIOUR_LEVELS = "levels";
    public static string BEHAVIOUR_COLLECTIBLE = "Collectible";

    /// <summary>
    /// Holds four of the five names; Collectible is not among them.
    /// </summary>
    public static string[] availableBehaviors = new string[]{
        BEHAVIOUR_PEN, 
        BEHAVIOUR_PURCHASE, 
        BEHAVIOUR_CONFIG, 
        BEHAVIOUR_LEVELS
    };

}
