using UnityEngine;

/// <summary>
/// Sets a body's mass in its own way; PhysicsConfig hands the configured mass to it instead of
/// writing the body's mass.
/// </summary>
public abstract class RigidBody2DCustomMass : MonoBehaviour
{
	public abstract bool massIsDirty { get; }

	public abstract float GetMass(float minimumTotalMass);

	public abstract void SetMass(float oneSegmentMass, float minimumTotalMass, float maximumTotalMass);
}
