/*
 * Level entry data: id, name, coin count, world index and next level.
 */
using UnityEngine;


public class LvlDefinition
{
	public string id;
	public string levelName;
    public int coins;
	public int worldIndex;
	public string nextLevel;
    public int index = 0;
}
