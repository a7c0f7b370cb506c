/*
 * Holds event names as strings, each equal to its own field name.
 */
using UnityEngine;

public class EventName  {

	public static string DESTROY_ON_LINE_OBSTACLE= "DESTROY_ON_LINE_OBSTACLE";
	
	public static string TURN_OFF_LINE_OBSTACLE= "TURN_OFF_LINE_OBSTACLE";

	public static string UI_DOUBLE_COINS_REWARD= "UI_DOUBLE_COINS_REWARD";
}
