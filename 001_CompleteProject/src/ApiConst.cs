/*
 * Holds numeric codes for server replies, from an empty session to wrong data. They are plain
 * static ints rather than constants, so an assignment anywhere would change them for every reader.
 */
using UnityEngine;
using SimpleJSON;

public class ApiConst  {

	public static int EMPTY_SESSION = 20;
	
	public static int USER_NOT_FOUND = 201;
	
	public static int NO_RESOURCES_OR_WRONG_COST_VALUE_IN_DEFINITION = 202;

	public static int MAX_PURCHASES_LIMIT = 203;
	
	public static int PURCHASES_COST_NOT_FOUND = 204;

	public static int UNLOCK_REQUIREMENTS_NOT_MET = 205;
	
	public static int PURCHASES_BEHAVIOUR_NOT_FOUND = 206;

	public static int NO_RESOURCES_TO_EQUIP = 207;
	
	public static int EQUIPABLE_BEHAVIOR_NOT_FOUND = 208;
	
	public static int EMPTY_LOGIN = 401;

	public static int WRONG_DATA = 666;

}
