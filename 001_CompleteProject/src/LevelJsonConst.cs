/*
 * Maps readable names to the short keys used in level JSON. The keys cover dots and their
 * positions; level name, theme, id, content and wall type; obstacle position, size, rotation,
 * scale, gravity, mass and draw order; and hint paths with their points, radius, counts and flags.
 * Each value is the key string itself, so changing one stops level data saved with the old key
 * from being read. The class derives from MonoBehaviour, but its static fields need no instance.
 */
using UnityEngine;

public class LevelJsonConst : MonoBehaviour {

	public static string DOTS_ARRAY = "da";
    public static string DOT_POS_X = "dpx";
    public static string DOT_POS_Y = "dpy";

    public static string LEVEL_NAME = "ln";
    public static string LEVEL_THEME = "lt";
    public static string LEVEL_ID = "li";
    public static string LEVEL_CONTENT = "lc";
    public static string WALL_TYPE = "wt";

    public static string OBSTACLE_NAME = "on";
    public static string OBSTACLE_TYPE = "ot";

    public static string OBSTACLE_POS_X = "opx";
    public static string OBSTACLE_POS_Y = "opy";

    public static string OBSTACLE_WIDHT = "ow";
    public static string OBSTACLE_HEIGHT = "oh";

    public static string OBSTACLE_LOCAL_ROTATION_X = "olrx";
    public static string OBSTACLE_LOCAL_ROTATION_Y = "olry";
    public static string OBSTACLE_LOCAL_ROTATION_Z = "olrz";
    public static string OBSTACLE_LOCAL_ROTATION_W = "olrw";

    public static string OBSTACLE_LOCAL_SCALE_X = "olsx";
    public static string OBSTACLE_LOCAL_SCALE_Y = "olsy";
    public static string OBSTACLE_LOCAL_SCALE_Z = "olsz";

    public static string OBSTACLE_GRAVITY = "og";
    public static string OBSTACLE_MASS = "om";

    public static string HINT_PATHS = "hp";
    public static string HINT_PATH_ELEMENT = "hpe";
    public static string HINT_POSITION_ARRAY = "hpa";

    public static string HINT_RADIUS = "hr";

    public static string HINT_ELEMENT_COUNT = "hec";

    public static string HINT_VECTOR_X = "hvx";
    public static string HINT_VECTOR_Y = "hvy";

    public static string HINT_PATH_IS_BEZIER = "hpib";
    public static string HINT_IS_TUTORIAL = "hit";

    public static string OBSTACLE_IS_FRONT_OF_DOTS = "oifod";
}
