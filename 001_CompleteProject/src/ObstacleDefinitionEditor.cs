/*
 * Inspector component that tags an obstacle with a type, a name and a front-of-dots flag.
 */
using UnityEngine;

public class ObstacleDefinitionEditor : MonoBehaviour {

	public ObstacleDefinitionEditor.TYPE obstacleType;
	public string obstacleName;
	public bool isFrontOfDots;

    public enum TYPE
    {
        SOLID,
        MOVING,
        DECORATION,
        MECHANIC,
        DECO
    }
}
