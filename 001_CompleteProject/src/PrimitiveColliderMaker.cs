/*
 * Turns a line's points into physics shapes on this object. CreateColliders adds solid circles and
 * segment boxes with the given material. CreateTriggers adds trigger circles on a separate child
 * and records that child in the CollisionDetectorController, which both methods find on this
 * object or add to it.
 */
using System.Collections.Generic;
using Garravel;
using UnityEngine;

/// <summary>
/// Builds a line's colliders from primitives: a circle at each point and a box along each segment
/// (on a child turned along it); the triggers are circles on one child.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PrimitiveColliderMaker : IColliderMaker
{
	public override void CreateColliders(List<Vector3> linePoints, PhysicsMaterial2D material, float radius)
	{
		CollisionDetectorController detector = gameObject.SafeComponent<CollisionDetectorController>();
		// Copies hankCoeff and lineLength into the detector before the shapes are built.
		detector.hank = hankCoeff;
		detector.lineLength = lineLength;

		for (int i = 0; i < linePoints.Count; i++)
		{
			CircleCollider2D circle = gameObject.AddComponent<CircleCollider2D>();
			circle.offset = linePoints[i];
			circle.radius = radius;
			circle.sharedMaterial = material;

			// Each point after the first also gets a box bridging it to the previous point. For
			// points (0,0) and (3,4), the child sits at (1.5,2), turned by delta.Angle2(), and
			// holds a box 5 long and two radii thick. The two circles and the box together cover a
			// capsule.
			if (i > 0)
			{
				Vector3 delta = linePoints[i] - linePoints[i - 1];
				GameObject segment = new GameObject("s");
				segment.layer = gameObject.layer;
				segment.tag = gameObject.tag;
				Transform trans = segment.transform;
				trans.parent = transform;
				trans.localScale = Vector3.one;
				trans.localPosition = (linePoints[i] + linePoints[i - 1]) * 0.5f;
				trans.localRotation = Quaternion.Euler(0, 0, delta.Angle2());
				BoxCollider2D box = segment.AddComponent<BoxCollider2D>();
				box.size = new Vector2(delta.magnitude, radius * 2);
				box.sharedMaterial = material;
			}
		}

		rigid.centerOfMass = new Vector2((float)massCenterX, (float)massCenterY);
	}

	public override void CreateTriggers(List<Vector3> linePoints, float radius)
	{
		CollisionDetectorController detector = gameObject.SafeComponent<CollisionDetectorController>();
		// Replaces any earlier trigger list, so only the child made here is recorded.
		detector.triggerColliders = new List<GameObject>();

		GameObject triggerObject = new GameObject("t", typeof(AllowDrawLine));
		Transform trans = triggerObject.transform;
		trans.parent = transform;
		trans.localScale = Vector3.one;
		trans.localRotation = Quaternion.identity;
		trans.localPosition = Vector3.zero;
		foreach (Vector3 point in linePoints)
		{
			CircleCollider2D circle = triggerObject.AddComponent<CircleCollider2D>();
			circle.offset = point;
			circle.radius = radius;
			circle.isTrigger = true;
		}
		triggerObject.layer = gameObject.layer;
		triggerObject.tag = gameObject.tag;

		detector.triggerColliders.Add(triggerObject);
	}
}
