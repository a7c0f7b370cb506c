/*
 * Obstacle whose Rigidbody2D stays kinematic, and so is not moved by physics, until Active is
 * called; Stop makes it kinematic again.
 */
using UnityEngine;


public class MovingObstacle: MonoBehaviour, IObstacle {

	Rigidbody2D rigidbody2d;

	void Awake() {
		rigidbody2d = gameObject.GetComponent<Rigidbody2D>();
		rigidbody2d.isKinematic = true;
	}

	public void Active() {
		rigidbody2d.isKinematic = false;
	}

    public void Stop()
	{
		rigidbody2d.isKinematic = true;
    }
}
