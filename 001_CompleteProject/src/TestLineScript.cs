/*
 * Draws a growing polyline with FastLineRenderer, starting from 8 of 50 precomputed zigzag points.
 * Z appends the next precomputed point, holding the left mouse button appends the cursor's world
 * position, and each append calls Apply. OnGUI shows frame time and rate.
 */
using DigitalRuby.FastLineRenderer;
using System.Collections.Generic;
using UnityEngine;

public class TestLineScript : MonoBehaviour
{

    private const float animationTime = 0.1f;

    public FastLineRenderer LineRenderer;
    /// <summary>
    /// Sentinel meaning no mouse point taken yet; lastMousePos is not reset on button release.
    /// </summary>
    public static Vector2 INIT_VECTOR_VALUE = Vector2.one * float.MaxValue;

    private List<Vector3> points;
    private FastLineRendererProperties props;
    /// <summary>
    /// Next precomputed point for AddNext; starts at 8 because points 0 to 7 form the initial line.
    /// </summary>
    private int currentIndex;
    public Camera mainCamera;

    private Vector2 lastMousePos = INIT_VECTOR_VALUE;
    private float dist;

    float deltaTime;
    float msec;
    float fps;

    void Start()
    {
        LineRenderer.Reset();

        props = new FastLineRendererProperties();
        props.Radius = 0.1f;
        props.LineJoin = FastLineRendererLineJoin.Round;
        props.Color = new Color32((byte)Random.Range(0, 256), (byte)Random.Range(0, 256), (byte)Random.Range(0, 256), 0xff);

        points = new List<Vector3>();
        var pointsToAdd = new List<Vector3>();

        currentIndex = 8;

        for(int i = 0; i < 50; i++)
        {
            // i=0 gives y 100, i=1 gives 100 + 150 * -1 = -50; x steps 10 from -200.
            points.Add(new Vector3(-200f + i * 10f, 100f + 150f * -(i % 2), 0));
            if (i < currentIndex) pointsToAdd.Add(points[i]);
        }

        LineRenderer.AddLine(props, pointsToAdd, _props => {
            props.AddCreationTimeSeconds(animationTime);
        }, true, true);

        LineRenderer.Apply(false);
    }

    void AddNext()
    {
        // Once all 50 points are used, Z does nothing.
        if (currentIndex >= points.Count) return;
        LineRenderer.AddNextPointToLine(points[currentIndex++]);
        LineRenderer.Apply(false);
    }

    void AddNext(Vector3 point)
    {
        LineRenderer.AddNextPointToLine(point);
        LineRenderer.Apply(false);
    }

    void Update()
    {
        deltaTime = Time.unscaledDeltaTime;
        if (Input.GetKeyDown(KeyCode.Z))
        {
            AddNext();
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0;
            dist = Vector2.Distance(lastMousePos, mousePos);
            // The first mouse point is always taken; later ones only when at least 5 units from
            // the last taken point.
            if(lastMousePos == INIT_VECTOR_VALUE || dist >= 5)
            {
                lastMousePos = mousePos;
                AddNext(mousePos);
            }
        }
    }

    void OnGUI()
    {
        // Avoids dividing by zero in 1/deltaTime.
        if (deltaTime == 0) return;
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Integer division: h=1080 gives height 21.
        Rect rect = new Rect(12, h - 42, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = 30;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        msec = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }

}
