/*
 * Turns a pointer drag into a physical line. Init takes the settings and the manager, StartDraw
 * turns on sampling in Update, and FinishLine adds the last point, builds a polygon collider
 * around the points and lets the body fall. While drawing, a point is added each time the pointer
 * has moved at least the set distance since the last point. When CheckGround hits something, the
 * line stops at the last free position. A helper segment then follows the pointer until a linecast
 * from that point is clear, and drawing resumes. Points go to iLine, which has to be assigned
 * before drawing starts.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class DrawLine : MonoBehaviour {
    /// <summary>
    /// float.MaxValue on both axes marks a position as not set yet; the three tracked positions
    /// below start at this value.
    /// </summary>
    public static Vector2 INIT_VECTOR_VALUE = Vector2.one * float.MaxValue;

    private Vector2 lastMousePos = INIT_VECTOR_VALUE;
    private Vector2 _lastCorrectPoint = INIT_VECTOR_VALUE;
    private Vector2 helperLineLastPos = INIT_VECTOR_VALUE;

    private Rigidbody2D rigidbody2d;
    private RectTransform _rectTransform;
    private EdgeCollider2D edgeCollider;
    private PolygonCollider2D polygonCollider;
    private bool startDrawLine;
    private Vector2 mousePos;
    private float dist;
    private bool doneLine;
    protected DrawLineManager _drawLineManager;
    protected LinePropertis currentLinePropertis;
    private bool _collisionWithSpecialObject = false;

    public UILineRenderer helperLine;

    protected IDrawLine iLine;

    protected Vector2[] colliderPoints;

    RaycastHit2D hit;
    RaycastHit2D hit2;
    protected float currentLineThickness;

    public virtual void Init(LinePropertis linePropertis, DrawLineManager drawLineManager)
    {
        currentLinePropertis = linePropertis;

        currentLineThickness = linePropertis.lineThickness;
        _drawLineManager = drawLineManager;

        _rectTransform = this.GetComponent<RectTransform>();
        _rectTransform.localPosition = Vector3.zero;

        polygonCollider = this.gameObject.GetComponent<PolygonCollider2D>();
        rigidbody2d = this.gameObject.GetComponent<Rigidbody2D>();
        startDrawLine = false;

        PrepareHelperLine();
    }

    private void PrepareHelperLine()
    {
        helperLine.LineThickness = currentLineThickness;
    }

    public void StartDraw()
    {
        startDrawLine = true;
    }

    public bool FinishLine()
    {
        startDrawLine = false;
        doneLine = true;

        if (!_collisionWithSpecialObject)
        {
            // If drawing ended while blocked, the pointer position is skipped, so the line ends at
            // the last free point.
            AddPointToLine(Input.mousePosition);
        }

        CleanHelperLine(destroy: true);
        colliderPoints = iLine.GetVectorPoint();
        // Fewer than two points cannot form a collider, so the object destroys itself and the
        // method returns false.
        if (colliderPoints != null && colliderPoints.Length >= 2)
        {
            CreateColliders();
            // Mass grows with the point count: 10 points weigh 2.
            rigidbody2d.mass = 0.2f * colliderPoints.Length;
            rigidbody2d.isKinematic = false;
            iLine.FinishDrawLine();

            return true;
        }
        else
        {
            Destroy(gameObject);

            return false;
        }
    }

    private void CreateColliders()
    {
        var outlinePoints = new System.Collections.Generic.List<Vector2>();
        float m = 0;

        var length = colliderPoints.Length;

        for (int i = 0; i < length; i++)
        {
            // The last point reuses the previous segment's angle, so the end cap follows the line's
            // direction.
            if (i < length - 1)
            {
                m = Mathf.Atan2(colliderPoints[i].y - colliderPoints[i + 1].y, colliderPoints[i].x - colliderPoints[i + 1].x);
                m += Mathf.PI / 2;
            }

            var cosM = Mathf.Cos(m);
            var sinM = Mathf.Sin(m);

            // p runs from 0 to 1 along the line. Both Lerp ends use the same thickness, so the
            // width stays constant. FinishLine only calls this with two or more points, so length
            // - 1 is never zero.
            float p = (float)i / (float)(length - 1);
            var currentThickness = Mathf.Lerp(currentLineThickness, currentLineThickness, p);

            // Each point adds one offset at the end of the list and the opposite offset at the
            // front, so the list runs down one side and back up the other as a closed outline. For
            // a point at (0,0) with thickness 10 and m = PI/2, this adds (0,5) at the end and
            // (0,-5) at the front.
            outlinePoints.Add(new Vector2(colliderPoints[i].x + currentThickness / 2 * cosM, colliderPoints[i].y + currentThickness / 2 * sinM));
            outlinePoints.Insert(0, new Vector2(colliderPoints[i].x - currentThickness / 2 * cosM, colliderPoints[i].y - currentThickness / 2 * sinM));
        }

        polygonCollider.SetPath(0, outlinePoints.ToArray());
    }

    public void Stop()
    {
        rigidbody2d.isKinematic = true;
    }

    protected virtual void AddPointToLine(Vector2 point)
    {
        iLine.AddPointToLine(point);
    }

    private void DrawHelperLine(Vector2 currentPoint)
    {
        helperLine.Points = new Vector2[] { _lastCorrectPoint, currentPoint };
    }

    private void CleanHelperLine(bool destroy = false)
    {
        helperLine.Points = new Vector2[0];
        if (destroy)
        {
            helperLine.Points = null;
            // Points is first emptied and then set to null, so the drawn helper is cleared before
            // the component is destroyed.
            Destroy(helperLine);
        }
    }

    void Update()
    {
        if (doneLine)
        {
            // A finished line whose world position falls below y -2000 destroys itself.
            if (_rectTransform.position.y < -2000)
            {
                Destroy(gameObject);
            }

            return;
        }

        if (startDrawLine)
        {
            mousePos = Input.mousePosition;

            if (!_collisionWithSpecialObject)
            {
                var checkResult = CheckGround(mousePos);
                if (!checkResult)
                {
                    helperLineLastPos = mousePos;
                    dist = Vector2.Distance(lastMousePos, mousePos);
                    // The first sample, taken while lastMousePos is still the sentinel, always
                    // adds a point; later samples need dist of at least the line's distance
                    // setting. With a distance of 20, a move of 15 adds nothing and a move of 25
                    // adds a point.
                    if (lastMousePos == DrawLine.INIT_VECTOR_VALUE || dist >= currentLinePropertis.distance)
                    {
                        AddPointToLine(mousePos);
                        lastMousePos = mousePos;
                    }
                }
                else {
                    // If no free position has been recorded yet, the drag started on an obstacle,
                    // so the line ends at once.
                    if (!helperLineLastPos.Equals(DrawLine.INIT_VECTOR_VALUE))
                    {
                        AddPointToLine(helperLineLastPos);
                        lastMousePos = helperLineLastPos;
                        _collisionWithSpecialObject = true;
                        _lastCorrectPoint = lastMousePos;
                    }
                    else
                    {
                        FinishLine();
                    }
                }
            }
            else {
                DrawHelperLine(mousePos);
                // Drawing resumes only when nothing lies between the last free point and the
                // pointer.
                if (!CheckHelperVector(_lastCorrectPoint, mousePos))
                {
                    AddPointToLine(mousePos);
                    lastMousePos = mousePos;
                    _collisionWithSpecialObject = false;
                    CleanHelperLine(destroy: false);
                }
            }
        }
    }

    protected virtual bool CheckGround(Vector2 currentPos)
    {
        // A downward raycast from the pointer, as long as the line is thick, detects ground under
        // the stroke.
        hit = Physics2D.Raycast(currentPos, -Vector2.up, currentLineThickness);
        if (hit.collider != null)
        {
            if (hit.collider.tag != null)
            {
                return true;
            }
        }

        return false;
    }

    protected bool CheckHelperVector(Vector2 startPoint, Vector2 endPoint)
    {
        hit2 = Physics2D.Linecast(startPoint, endPoint);
        if (hit2.collider != null)
        {
            return true;
        }
        return false;
    }
}
