/*
 * World index numbers from 1 to 4. EGYTP_WORLD_INDEX has no initializer, so its value is 0.
 */
using UnityEngine;

public class LevelConst {

    public static int EGYTP_WORLD_INDEX;
    public static int PIRATES_WORLD_INDEX = 1;
    public static int CHINA_WORLD_INDEX = 2;
    public static int PREHISTORIC_WORLD_INDEX = 3;
    public static int PRESENT_WORLD_INDEX = 4;

}
