/*
 * Serialized description of one obstacle: type, name, position, four rotation components, scale,
 * size, mass and gravity.
 */
using UnityEngine;

public class ObstacleDefinition
{
	//TYPE//
	// SOLID = 0//
	// MOVING = 1//
	// DECORATION = 2//
    // DECO = 4//

    public enum TYPE
    {
        SOLID,
        MOVING,
        DECORATION,
        /// <summary>
        /// MECHANIC takes the implicit value 3, between DECORATION at 2 and DECO at 4.
        /// </summary>
        MECHANIC,
        DECO
    }

	public bool isFrontOfDots;
    public ObstacleDefinition.TYPE obstacleType;
    public string obstacleName;
    public float posX;
    public float posY;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public float scaleX;
    public float scaleY;
    public float scaleZ;
    public float width;
    public float height;
	public float mass;
	public float gravity;
}
