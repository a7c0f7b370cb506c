/*
 * Base component that builds colliders from a drawn line and also measures that line. CollectPoint
 * is called once per point and keeps running totals. CalculateMass then turns those totals into a
 * centre of mass and hankCoeff, and clears the stored points. Subclasses use the results when they
 * build colliders and triggers, and IsHank hands them to a CollisionDetectorController. The
 * remaining helpers thin out or smooth a point list before it is used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Garravel;

[RequireComponent(typeof(Rigidbody2D))]
public abstract class IColliderMaker : MonoBehaviour
{
    public PhysicsConfig physicsConfig;
    [NonSerialized] [HideInInspector] public float _lineLength;
    protected float hankCoeff;
    [NonSerialized] [HideInInspector] public double massCenterX;
    [NonSerialized] [HideInInspector] public double massCenterY;
    private double sqrDensity;
    protected Rigidbody2D rigid;

    #region API
    public enum ColliderType { Primitive, LineMesh, RasterizedMesh };

    public float lineLength
    {
        // Reads as 1 while no length has been collected, so anything scaled by it never becomes
        // zero.
        get { return _lineLength == 0 ? 1 : _lineLength; }
    }

    /// <summary>
    /// Copies hankCoeff and lineLength into the object's CollisionDetectorController and returns
    /// that controller's verdict. It only means something after CalculateMass has set hankCoeff.
    /// </summary>
    public bool IsHank()
    {
        CollisionDetectorController controller = gameObject.SafeComponent<CollisionDetectorController>();
        controller.hank = hankCoeff;
        controller.lineLength = lineLength;
        return controller.IsHank();
    }

    /// <summary>
    /// Внесение новый точки, для сбора данных
    /// </summary>
    /// <param name="point"></param>
    /// <param name="radius"></param>
    public virtual void CollectPoint(Vector3 point, float radius)
    {
        massPoints.Add(point);

        if (massPoints.Count > 1)
        {
            // Example: adding (0,0) and then (3,4) adds length 5, adds 1.5*5 and 2*5 to the centre
            // sums, and adds 25 to sqrDensity.
            int last = massPoints.Count - 1;
            Vector3 delta = massPoints[last-1] - massPoints[last];
            Vector3 center = (massPoints[last - 1] + massPoints[last]) * 0.5f;
            float length = delta.magnitude;

            _lineLength += length;
            massCenterX += center.x * length;
            massCenterY += center.y * length;

            // Each new point adds its squared distance to every earlier point, so n points sum
            // over n(n-1)/2 pairs; over a whole line this is quadratic.
            for (int i = 0; i < last; i++)
            {
                sqrDensity += (massPoints[i] - point).sqrMagnitude;
            }
        }
    }
    #endregion

    #region Unity methods
    protected virtual void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Окончательное подсчет массы
    /// </summary>
    public void CalculateMass()
    {
        // A line of no length keeps its sums (zero) rather than dividing by zero.
        if (_lineLength > 0)
        {
            massCenterX /= _lineLength;
            massCenterY /= _lineLength;
        }

        int pointsCount = massPoints.Count;
        // Continuing the example, two points divide 25 by 0.5, giving 50, so hankCoeff is 5 /
        // sqrt(50), about 0.71. With one point the divisor is 0 and the result is NaN, which fails
        // the > 0 test below.
        sqrDensity /= (pointsCount - 1) * (pointsCount - 1) * 0.5f;
        // No spread between the points (one point, or all at one place) makes no hank.
        hankCoeff = sqrDensity > 0 ? _lineLength * (1 / Mathf.Sqrt((float)sqrDensity)) : 0;

        massPoints.Clear();
    }

    /// <summary>
    /// Drops interior points that have two or more other points within overlapRadius + 0.1, and
    /// always keeps the first and last points. Example: overlapRadius 0.4 compares squared
    /// distances against 0.25. If fewer than three points would remain, the input list itself is
    /// returned.
    /// </summary>
    public List<Vector3> OptimisePointsWithOverlap(List<Vector3> linePoints, float overlapRadius)
    {
        List<Vector3> _linePoints = new List<Vector3>();
        int count = linePoints.Count;
        if (count > 0)
        {
            float overlapDistance = overlapRadius + 0.1f;
            float sqrOverlapDistance = overlapDistance * overlapDistance;

            List<int> neighbourCounts = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                neighbourCounts.Add(0);
                for (int j = 0; j < count; j++)
                {
                    if (i != j)
                    {
                        Vector3 delta = linePoints[i] - linePoints[j];
                        float sqrLen = delta.sqrMagnitude;
                        if (sqrLen < sqrOverlapDistance)
                        {
                            neighbourCounts[i]++;
                        }
                    }
                }
            }

            _linePoints.Add(linePoints[0]);
            int max = count - 1;
            for (int i = 1; i < max; i++)
            {
                if (neighbourCounts[i] < 2)
                {
                    _linePoints.Add(linePoints[i]);
                }
            }
            _linePoints.Add(linePoints[max]);
        }

        if (_linePoints.Count < 3)
        {
            return linePoints;
        }

        return _linePoints;
    }

    /// <summary>
    /// Be carefull to use. This method rebuild the path of moving. Pixels moving with lag
    /// </summary>
    /// <param name="linePoints"></param>
    public void SmoothPoints3(List<Vector3> linePoints)
    {
        // Needs at least two points. Each interior point becomes the mean of itself and its two
        // neighbours, all taken before any change, because x and y hold values read before they
        // were overwritten. The two ends are averaged as if the list were a closed loop.
        int max = linePoints.Count - 1;
        Vector3 tp0 = linePoints[0];
        Vector3 tp1 = linePoints[1];
        Vector3 tpeek = linePoints[max];
        Vector3 tpeek1 = linePoints[max - 1];


        const float dcoef3 = 1f / 3f;
        var x = tp0;
        var y = tp1;
        for (int i = 2; i <= max; i++)
        {
            Vector3 z = linePoints[i];
            linePoints[i - 1] = (x + y + z) * dcoef3;
            x = y;
            y = z;
        }

        linePoints[0] = (tpeek + tp0 + tp1) * dcoef3;
        linePoints[max] = (tpeek1 + tpeek + tp0) * dcoef3;
    }

    /// <summary>
    /// Keeps the first and last points, plus each point where the heading from Angle2 turns by more
    /// than angleThreshold. Smaller turns add up in sum, and a point is kept once that total passes
    /// the threshold: with threshold 10, turns of 4, 4 and 4 keep the point at the third turn.
    /// Inputs of three points or fewer, and results under three points, return the input list.
    /// </summary>
    public List<Vector3> OptimisePointsWithAngle(List<Vector3> linePoints, float angleThreshold)
    {
        List<Vector3> _linePoints = new List<Vector3>();
        int count = linePoints.Count;
        if (count > 3)
        {
            float sum = 0;
            float prevAngle = (linePoints[1] - linePoints[0]).Angle2();
            _linePoints.Add(linePoints[0]);
            for (int i = 2; i < count; i++)
            {
                Vector3 p0 = linePoints[i - 1];
                Vector3 p1 = linePoints[i];
                float angle = (p1 - p0).Angle2();
                float delta = angle - prevAngle;
                if (Mathf.Abs(delta) <= angleThreshold)
                {
                    if (Mathf.Abs(sum += delta) > angleThreshold)
                    {
                        sum = 0;
                        _linePoints.Add(p0);
                    }
                }
                else
                {
                    sum = 0;
                    _linePoints.Add(p0);
                }
                prevAngle = angle;
            }
            _linePoints.Add(linePoints[count - 1]);
        }

        if (_linePoints.Count < 3)
        {
            return linePoints;
        }

        return _linePoints;
    }

    /// <summary>
    /// Subclasses build the solid colliders and trigger shapes from the line points.
    /// </summary>
    public abstract void CreateColliders(List<Vector3> linePoints, PhysicsMaterial2D material, float radius);

    public abstract void CreateTriggers(List<Vector3> linePoints, float radius);
    #endregion

    #region Privates
    private List<Vector3> massPoints = new List<Vector3>();
    #endregion
}
