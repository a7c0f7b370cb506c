/*
 * Obstacle component whose Stop makes its Rigidbody2D kinematic with frozen rotation. Stop does
 * nothing if no Rigidbody2D exists or Start has not yet cached it.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour, IObstacle
{
    private Rigidbody2D rigidbody2d;
	
    void Start() {
        rigidbody2d = gameObject.GetComponent<Rigidbody2D>();
    }

    public void Stop() {
        if (rigidbody2d != null) {
            rigidbody2d.isKinematic = true;
            rigidbody2d.freezeRotation = true;
        }
    }
}
