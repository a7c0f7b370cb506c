/*
 * Turns a drawn line into PolygonCollider2D shapes on its own object and a trigger polygon on a
 * child object. CreateColliders builds a band twice radius wide around the points, optionally with
 * end caps shaped by colliderStartConfig and colliderEndConfig. The list-of-lists overload adds
 * one polygon per traced outline. Both push hank data into CollisionDetectorController and set the
 * centre of mass from the inherited averages plus a random offset of up to 0.1.
 */
using System;
using System.Collections.Generic;
using Garravel;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class LineMeshColliderMaker : IColliderMaker
{
    [NonSerialized] [HideInInspector] public List<Vector2> colliderStartConfig = new List<Vector2>();
    [NonSerialized] [HideInInspector] public List<Vector2> colliderEndConfig = new List<Vector2>();

    public void CreateColliders(List<List<Vector3>> regionList, PhysicsMaterial2D material, float radius)
    {
        // Called for its side effect of copying hankCoeff and lineLength into
        // CollisionDetectorController.
        IsHank();
        for (int i = 0; i < regionList.Count; i++)
        {
            List<Vector3> linePoints = regionList[i];

            int plen = linePoints.Count;
            Vector2[] pts = new Vector2[plen];
            for (int j = 0, len = plen; j < len; j++)
            {
                pts[j] = linePoints[j];
            }

            // Each outline gets its own collider component.
            PolygonCollider2D pc = gameObject.AddComponent<PolygonCollider2D>();
            pc.pathCount = 0;
            pc.SetPath(0, pts);
            pc.sharedMaterial = material;
        }
        rigid.centerOfMass = new Vector2((float)massCenterX + UnityEngine.Random.Range(-0.1f, 0.1f),
            (float)massCenterY + UnityEngine.Random.Range(-0.1f, 0.1f));
    }
    public override void CreateColliders(List<Vector3> linePoints, PhysicsMaterial2D material, float radius)
    {
        PolygonCollider2D pc = gameObject.SafeComponent<PolygonCollider2D>();
        pc.enabled = true;
        CollisionDetectorController detector = gameObject.SafeComponent<CollisionDetectorController>();
        detector.hank = hankCoeff;
        detector.lineLength = lineLength;

        int csStart = colliderStartConfig.Count;
        int csEnd = colliderEndConfig.Count;
        int count = linePoints.Count;
        // Needs at least two points; each point yields two polygon vertices, one on each side of
        // the line.
        int doubleCount = count * 2;

        Vector3 firstDirect = (linePoints[1] - linePoints[0]).normalized;
        Vector3 endDirect = (linePoints[count - 1] - linePoints[count - 2]).normalized;

        Vector2[] pts = new Vector2[doubleCount];

        int max = count - 1;
        int max2 = doubleCount - 1;
        int len = max;

        for (int i = 0; i <= len;)
        {
            Vector3 p0 = linePoints[i];
            Vector3 direct;
            if (i == 0)
            {
                direct = (linePoints[i + 1] - p0).normalized;
            }
            else if (i == max)
            {
                direct = (p0 - linePoints[i - 1]).normalized;
            }
            else
            {
                // Interior points use the chord between their neighbours, which evens out the
                // band's direction at bends.
                direct = (linePoints[i + 1] - linePoints[i - 1]).normalized;
            }

            // Cross(forward, direct) is direct turned 90 degrees counterclockwise, (-dy, dx):
            // direction (1,0) with radius 0.5 gives (0, 0.5).
            Vector3 perp = Vector3.Cross(Vector3.forward, direct) * radius;

            // One side fills the array forwards and the other fills it backwards, so the outline
            // runs along one edge and back along the other. With three points, point 0 fills
            // indices 0 and 5, and point 2 fills 2 and 3.
            pts[i] = p0 + perp;
            pts[max2 - i] = p0 - perp;

            i++;
        }

        // Path 2 is the band, while paths 0 and 1 hold the start and end caps.
        pc.pathCount = 3;
        pc.SetPath(2, pts);
        if (csStart > 0)
        {
            // Places the cap one radius beyond the first point, turned to the line's heading plus
            // 90 degrees, flipped in y and scaled by 0.02 times radius.
            var matrix = Matrix4x4.TRS(linePoints[0] - firstDirect * radius,
               Quaternion.Euler(0, 0, firstDirect.Angle2() + 90), new Vector3(1, -1, 1) * 0.02f * radius);
            Vector2[] sPoints = new Vector2[csStart];
            for (int i = 0; i < csStart; i++)
            {
                sPoints[i] = matrix.MultiplyPoint(colliderStartConfig[i]);
            }
            pc.SetPath(0, sPoints);
        }

        if (csEnd > 0)
        {
            var matrix = Matrix4x4.TRS(linePoints[count - 1] + endDirect * radius,
            Quaternion.Euler(0, 0, endDirect.Angle2() + 90), new Vector3(1, -1, 1) * 0.02f * radius);
            Vector2[] fPoints = new Vector2[csEnd];
            for (int i = 0; i < csEnd; i++)
            {
                fPoints[i] = matrix.MultiplyPoint(colliderEndConfig[i]);
            }
            pc.SetPath(1, fPoints);
        }

        rigid.centerOfMass = new Vector2((float)massCenterX + UnityEngine.Random.Range(-0.1f, 0.1f),
            (float)massCenterY + UnityEngine.Random.Range(-0.1f, 0.1f));
    }

    /// <summary>
    /// Builds a child named "t" that carries a trigger polygon of the raw points, with the parent's
    /// layer and tag. It is registered in a new triggerColliders list, which replaces any earlier
    /// one.
    /// </summary>
    public override void CreateTriggers(List<Vector3> linePoints, float radius)
    {
        CollisionDetectorController detector = gameObject.SafeComponent<CollisionDetectorController>();
        detector.triggerColliders = new List<GameObject>();

        int count = linePoints.Count;
        Vector2[] pts = new Vector2[count];
        for (int i = 0, len = count; i < len; i++)
        {
            pts[i] = linePoints[i];
        }

        GameObject triggerObject = new GameObject("t", new System.Type[] {typeof (PolygonCollider2D), typeof (AllowDrawLine)});
        Transform trans = triggerObject.transform;
        // An identity local transform makes the trigger's coordinates mean the same as those of
        // the parent's colliders.
        trans.parent = transform;
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;
        trans.localPosition = Vector3.zero;

        PolygonCollider2D pc = triggerObject.GetComponent<PolygonCollider2D>();
        pc.pathCount = 0;
        pc.SetPath(0, pts);
        pc.isTrigger = true;

        triggerObject.layer = gameObject.layer;
        triggerObject.tag = gameObject.tag;

        detector.triggerColliders.Add(triggerObject);
    }
}
