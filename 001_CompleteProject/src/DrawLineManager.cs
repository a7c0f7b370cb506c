/*
 * Turns a pointer drag into drawn lines and dots in a 2D physics scene. Each frame Update reads
 * the pointer. A press starts a stroke if the pen circle overlaps nothing that blocks drawing and
 * no popup is open. Dragging adds points spaced by the pen offset, and circle casts halt the
 * stroke at obstacles; release calls FinishDraw. A stroke becomes a pooled line once it has more
 * than two points, and a stroke with no line ends as a dot unless it is blocked. Init must run
 * first, because it fetches the pool, the tutorial manager and the pen values that the later steps
 * use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

public class DrawLineManager : MonoBehaviour
{
    public delegate void LineDrawEvent();
    private const bool enableDebugDraw = false;
    private const bool enableDebugDump = false;
    public PhysicsConfig physicsConfig;
    public Transform lineContainer;
    public Camera mainCamera;
    private GameObject _currentLineGameObject;
    private DrawLine _currentDrawLine;
    private FastLineRendererController _currentFastLineController;
    public event LineDrawEvent drawSuccess;
    public event LineDrawEvent drawFail;
    public Color lineColor;
    public Material lineMaterial;
    public PhysicsMaterial2D linePhysicsMaterial;
    public float lineThickness;
    public PencilController pencilController;
    public GameObject dotLineContainer;
    private bool _drawActive;
    /// <summary>
    /// Fixed-size buffers let the overlap and cast queries run without allocating; hits beyond 256
    /// are not reported.
    /// </summary>
    private Collider2D[] colliderBuffer = new Collider2D[256];
    private RaycastHit2D[] hitsBuffer = new RaycastHit2D[256];
    private List<FastLineRendererController> _lines = new List<FastLineRendererController>();
    private bool _canDraw = true;
    private TutorialManager _tutorialManager;
    private PenBehavior penBehavior;
    private GamePoolManager _gamePoolManager;
    private float lineRadius;
    private float segmentsOffset;
    public HelperLineController helperLineController;
    public void Init()
    {
        _canDraw = true;
        _drawActive = false;
        Input.multiTouchEnabled = false;
        _tutorialManager = gameObject.GetComponent<TutorialManager>();
        _gamePoolManager = GetComponent<GamePoolManager>();
        penBehavior = DataBank.userModel.ActivePenModel.penBehavior;
        // lineRadius is the circle size used by every physics query here, and segmentsOffset is
        // the largest spacing between stored stroke points.
        lineRadius = penBehavior.radius;
        segmentsOffset = penBehavior.offset;
        pencilController.Init(this);
        pencilController.SetActive();
        helperLineController.Init(penBehavior);
        helperLineController.ResetHelperLine();
    }

    private List<Vector3> currentLinePoints = new List<Vector3>();

    private void AddLine()
    {
        // Runs when the stroke reaches its third point; the line is seeded with all points so far,
        // and AddSegmentsToPath then appends later points one at a time.
        _currentLineGameObject = _gamePoolManager.GetLine().gameObject;

        if (lineContainer != null)
        {
            // Passing true keeps the pooled object's world position when it is reparented.
            _currentLineGameObject.transform.SetParent(lineContainer.transform, true);
        }
        _currentFastLineController = _currentLineGameObject.GetComponent<FastLineRendererController>();
        _currentFastLineController.drawLineManager = this;
        _currentFastLineController.InitLineRenderer(currentLinePoints);
        _lines.Add(_currentFastLineController);
    }

    public const string finishDrawEvent = "finishDraw";

    private List<GameObject> dots = new List<GameObject>();

    public void AddDot(Vector2 position)
    {
        

        GameObject pointObject = _gamePoolManager.GetDot();
        pointObject.transform.position = position;
        pointObject.transform.SetParent(dotLineContainer.transform, true);

        CircleCollider2D collider = pointObject.GetComponent<CircleCollider2D>();
        // A solid dot gets an extra trigger collider that is wider by
        // continuousCollisionTriggerOffset; for example, radius 0.5 and offset 0.1 give a 0.6
        // trigger. A dot whose collider is already a trigger is left as it is.
        if (collider && !collider.isTrigger)
        {
            float originalRadius = collider.radius;
            collider = pointObject.AddComponent<CircleCollider2D>();
            collider.radius = originalRadius + physicsConfig.continuousCollisionTriggerOffset;
            collider.isTrigger = true;
        }

        // Listeners receive the same finishDraw event for dots as for finished lines.
        Evt<GameObject>.Dispatch(finishDrawEvent, pointObject);

        dots.Add(pointObject);
    }

    private void StartDrawLine()
    {
        if (!_canDraw)
        {
            return;
        }

        // The stroke starts with the press position as its only point, so later distance checks
        // always have a last point to measure from.
        _drawActive = true;
        currentLinePoints.Clear();
        currentLinePoints.Add(currentPosition);
        _tutorialManager.hintButton.gameObject.SetActive(false);
        _tutorialManager.StopPen();
        pencilController.Show();
        pencilController.SetActive();
    }

    void OnApplicationPause(bool paused)
    {
        // Pausing in the middle of a stroke counts as a failed draw and clears the stroke state.
        if (_drawActive)
        {
            if (drawFail != null)
            {
                drawFail();
            }
            pencilController.Hide();
            helperLineController.ResetHelperLine();
            currentLinePoints.Clear();
            collision = false;
            _drawActive = false;
        }

        if (_currentFastLineController)
        {
            RemoveLineFromList(_currentFastLineController);
            Destroy(_currentFastLineController.gameObject);
        }
    }

    private void FinishDraw()
    {
        if (_drawActive)
        {
            if (_currentLineGameObject != null)
            {

                // FinishLine decides whether the stroke is kept. A rejected line is removed from
                // _lines and destroyed, yet finishDraw is still dispatched with its object.
                drawResult = _currentFastLineController.FinishLine(currentLinePoints, segmentsOffset);

                if (drawResult)
                {
                    if (drawSuccess != null)
                    {
                        drawSuccess();
                    }
                }
                else
                {
                    if (drawFail != null)
                    {
                        drawFail();
                    }

                    RemoveLineFromList(_currentFastLineController);
                }

                Evt<GameObject>.Dispatch(finishDrawEvent, _currentLineGameObject);

                _currentLineGameObject = null;
                _currentFastLineController = null;
            }
            else if (!collision)
            {
                // Without a line object the stroke had at most two points, so it becomes a dot at
                // the release point unless the pen was blocked.
                AddDot(currentPosition);
                if (drawSuccess != null)
                    drawSuccess();
            }
            else
            {
                if (drawFail != null)
                {
                    drawFail();
                }
            }
            pencilController.Hide();
        }

        // These resets run even when no stroke was active, so every release leaves the stroke
        // state empty.
        helperLineController.ResetHelperLine();
        currentLinePoints.Clear();
        collision = false;

        _drawActive = false;
    }
    private bool drawResult;
    private Vector2 currentPosition;

    public void RemoveLineFromList(FastLineRendererController line)
    {
        _lines.Remove(line);
        Destroy(line.gameObject);
    }

    public void StopAllLines()
    {
        _canDraw = false;
        // Blocks new strokes, stops each line and makes each remaining dot kinematic; a dot that
        // has already been destroyed tests false and is skipped.
        _lines.ForEach(line => line.Stop());
        foreach (var dot in dots)
        {
            if (dot)
                dot.GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    private Vector2 GetTouchPosition()
    {
        // The first touch is used when any touches exist; otherwise the mouse position is used.
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).position;
        }

        return (Vector2)Input.mousePosition;
    }
    private bool collision = false;
    private Vector3 currentCollisionPoint;
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            currentPosition = (Vector2)mainCamera.ScreenToWorldPoint(GetTouchPosition());

            // A press on a blocking collider, or while a popup is shown, does not start a stroke.
            if (!CheckCircleOverlapSomething(currentPosition) && !PopupActive())
            {
                StartDrawLine();
            }
        }

        if (_drawActive && Input.GetMouseButton(0))
        {
            currentPosition = (Vector2)mainCamera.ScreenToWorldPoint(GetTouchPosition());

            // Points are added only once the pointer is at least segmentsOffset away from the last
            // stored point.
            if (Vector2.Distance(currentLinePoints[currentLinePoints.Count - 1], currentPosition) >= segmentsOffset)
            {
                // While the stroke is blocked, the cast runs from the stored contact point to the
                // pointer, and a helper line is shown until that path is clear. Points then resume
                // from the contact point to the pointer.
                if (collision)
                {
                    Vector2 collisionPoint;
                    if (CheckCircleCastSomething(currentCollisionPoint, currentPosition, out collisionPoint))
                    {
                        helperLineController.DrawHelperLine(currentCollisionPoint, currentPosition);
                    }
                    else
                    {
                        helperLineController.ResetHelperLine();
                        AddPoint(currentPosition);
                        collision = false;
                        pencilController.SetActive();
                    }
                }
                else
                {
                    Vector2 collisionPoint;
                    // On a new hit, points are added only up to the contact point, which is kept
                    // for the blocked state.
                    if (CheckCircleCastSomething(currentLinePoints[currentLinePoints.Count - 1], currentPosition, out collisionPoint))
                    {
                        AddPoint(collisionPoint);
                        currentCollisionPoint = collisionPoint;
                        collision = true;
                        pencilController.SetInactive();
                    }
                    else
                    {
                        AddPoint(currentPosition);
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            FinishDraw();
        }

        // DEBUG
        if (Input.GetKey(KeyCode.R))
        {
            // Lines are destroyed while R is held; dots are kept.
            RemoveAllLines();
        }
    }

    private void AddPoint(Vector2 point)
    {
        // Relies on the seed point from StartDrawLine; with an empty list nothing is added.
        if (currentLinePoints.Count > 0)
        {
            AddSegmentsToPath(currentLinePoints[currentLinePoints.Count - 1], point);
        }
    }

    private bool PopupActive()
    {
        if (UnityHelpers.MonoSingleton<ApplicationManager>.instance.PopupManager.CurrentPopup == null)
        {
            return false;
        }
        return true;
    }

    private void RemoveAllLines()
    {
        _lines.ForEach(line => Destroy(line.gameObject));
        _lines.Clear();
    }

    private void AddSegmentsToPath(Vector3 startPoint, Vector3 endPoint)
    {
        // Splits the gap into equal steps no longer than segmentsOffset; a distance of 1.0 with an
        // offset of 0.3 gives n = 4 and points at 0.25, 0.5, 0.75 and 1.0 of the way. Whenever n
        // is at least 1, the end point is the last point added.
        float n = Mathf.Ceil(Vector3.Distance(startPoint, endPoint) / segmentsOffset);

        for (float i = 1; i <= n; i++)
        {
            Vector3 point = startPoint + (endPoint - (startPoint)) * i / n;
            currentLinePoints.Add(point);

            // The line object is created when the list reaches three points, and after that each
            // new point is also sent straight to it.
            if (_currentFastLineController == null && currentLinePoints.Count > 2)
            {
                AddLine();
            }
            else if (_currentFastLineController != null)
            {
                _currentFastLineController.AddNextPointToLine(point);
            }
        }
    }

    private bool CheckCircleOverlapSomething(Vector3 point)
    {
        int hits = Physics2D.OverlapCircleNonAlloc(point, lineRadius, colliderBuffer);

        // Any collider without AllowDrawLine blocks a stroke, and a collider that has
        // AllowDrawLine still blocks when it also carries a Button.
        for (int i = 0; i < hits; i++)
        {
            if (colliderBuffer[i].GetComponent<AllowDrawLine>() == null)
            {
                return true;
            }

            if (colliderBuffer[i].GetComponent<Button>() != null)
            {
                return true;
            }
        }
        return false;
    }

    protected bool CheckCircleCastSomething(Vector2 startPoint, Vector2 endPoint, out Vector2 hitPoint)
    {
        Vector2 distance = endPoint - startPoint;
        float distanceMagnitude = distance.magnitude;
        int numOfHits = Physics2D.CircleCastNonAlloc(startPoint, lineRadius, distance, hitsBuffer, distanceMagnitude);

        for (int i = 0; i < numOfHits; i++)
        {
            RaycastHit2D hit = hitsBuffer[i];

            // The first hit without AllowDrawLine stops the cast; the returned point is moved off
            // the surface along the hit normal by lineRadius, so the pen circle sits against the
            // obstacle.
            if (hit.collider && !hit.collider.GetComponent<AllowDrawLine>())
            {
                hitPoint = hit.point + hit.normal * lineRadius;
                return true;
            }
        }

        // With no blocking hit, the end point is returned unchanged.
        hitPoint = endPoint;
        return false;
    }
}
