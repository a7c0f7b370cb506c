/*
 * Shared game settings. Apart from NEXT_SCENE, none gets a value here, so the numbers stay zero
 * and the strings stay null until something assigns them.
 */
using UnityEngine;

public class GameConst
{
    public static string NEXT_SCENE = "Menu";

    public static float DOT_RADIUS;

    public static float OBSTACLE_FADING_TIME;

    public static string shareURL;

	public static string facebookURL;

	public static string twitterURL;

	public static string privacyURL;

	public static string termsURL;

	public static string contactMail;

	public static int VIDEO_DEFAULT_REWARD;
	
}
