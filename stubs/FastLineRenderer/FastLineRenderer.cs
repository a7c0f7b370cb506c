// Stand-in for the FastLineRenderer plug-in (DigitalRuby.FastLineRenderer). There is no mesh: a
// renderer keeps the points it is given (Points) and one record per segment (Lines: its ends, a copy
// of the properties it was added with, its caps). The callback a line is drawn with runs before each
// segment is added, with the properties holding that segment's ends, as the plug-in runs it; Apply
// marks what has been added so far as shown (AppliedLineCount); Reset clears everything kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
    /// <summary>How a segment meets the one before it.</summary>
    public enum FastLineRendererLineJoin { None, Round }

    /// <summary>Options of AppendSpline.</summary>
    [Flags]
    public enum FastLineRendererSplineFlags { None = 0 }

    /// <summary>What a line is drawn with. The renderer sets Start and End to each segment's ends.</summary>
    public class FastLineRendererProperties
    {
        public Vector3 Start;
        public Vector3 End;
        public float Radius = 1f;
        public Color32 Color = new Color32(255, 255, 255, 255);
        public FastLineRendererLineJoin LineJoin = FastLineRendererLineJoin.None;

        /// <summary>Seconds added so far by AddCreationTimeSeconds (when the next segment appears).</summary>
        public float CreationTimeSeconds { get; private set; }

        public void AddCreationTimeSeconds(float seconds) { CreationTimeSeconds += seconds; }

        internal FastLineRendererProperties Copy() { return (FastLineRendererProperties)MemberwiseClone(); }
    }

    /// <summary>A segment a renderer keeps (stand-in only, for reading back what was drawn).</summary>
    public sealed class FastLineRendererSegment
    {
        internal FastLineRendererSegment(FastLineRendererProperties properties, bool startCap, bool endCap)
        {
            Properties = properties;
            StartCap = startCap;
            EndCap = endCap;
        }

        public Vector3 Start { get { return Properties.Start; } }
        public Vector3 End { get { return Properties.End; } }
        /// <summary>A copy of the properties as they were when the segment was added.</summary>
        public FastLineRendererProperties Properties { get; private set; }
        public bool StartCap { get; private set; }
        public bool EndCap { get; private set; }
    }

    public class FastLineRenderer : MonoBehaviour
    {
        public Camera Camera;
        public Material Material;
        public Texture2D LineTexture;
        public Texture2D LineTextureStartCap;
        public Texture2D LineTextureEndCap;
        public Texture2D LineTextureRoundJoin;
        public float LineUVXScale = 1f;
        public bool scaleXWithLineLength;
        /// <summary>Colours the line cycles through along its length.</summary>
        public Color32[] colorsArray;
        /// <summary>Line length each colour of colorsArray covers.</summary>
        public float distancePerColor;

        readonly List<Vector3> points = new List<Vector3>();
        readonly List<FastLineRendererSegment> lines = new List<FastLineRendererSegment>();

        // The line StartDrawLine or AddLine left open for AddNextPointToLine and EndLine.
        FastLineRendererProperties openProperties;
        Action<FastLineRendererProperties> openCallback;
        Vector3 openLast;
        bool open;

        /// <summary>Every point given since the last Reset, in order (spline points as sampled).</summary>
        public IReadOnlyList<Vector3> Points { get { return points.AsReadOnly(); } }

        /// <summary>Every segment added since the last Reset, in order.</summary>
        public IReadOnlyList<FastLineRendererSegment> Lines { get { return lines.AsReadOnly(); } }

        /// <summary>How many of Lines the last Apply showed (lines added after it are not shown yet).</summary>
        public int AppliedLineCount { get; private set; }

        /// <summary>Clears every line and point.</summary>
        public void Reset()
        {
            points.Clear();
            lines.Clear();
            AppliedLineCount = 0;
            open = false;
            openProperties = null;
            openCallback = null;
        }

        /// <summary>Adds segments through the points and leaves the line open for AddNextPointToLine.</summary>
        public void AddLine(FastLineRendererProperties props, IEnumerable<Vector3> points,
            Action<FastLineRendererProperties> callback = null, bool startCap = true, bool endCap = true)
        {
            open = false;
            openProperties = props;
            openCallback = callback;
            var list = new List<Vector3>(points);
            for (int i = 0; i < list.Count; i++)
            {
                if (!open)
                {
                    this.points.Add(list[i]);
                    openLast = list[i];
                    open = true;
                    continue;
                }
                AddSegment(props, callback, list[i], startCap && i == 1, endCap && i == list.Count - 1);
            }
        }

        /// <summary>Starts a line the player draws: as AddLine, continued by AddNextPointToLine and ended by EndLine.</summary>
        public void StartDrawLine(FastLineRendererProperties props, IEnumerable<Vector3> points,
            Action<FastLineRendererProperties> callback, bool startCap, bool endCap)
        {
            AddLine(props, points, callback, startCap, endCap);
        }

        /// <summary>Adds a segment from the open line's last point (the first point when no line is open).</summary>
        public void AddNextPointToLine(Vector3 point)
        {
            if (openProperties == null) openProperties = new FastLineRendererProperties();
            if (!open)
            {
                points.Add(point);
                openLast = point;
                open = true;
                return;
            }
            AddSegment(openProperties, openCallback, point, false, false);
        }

        /// <summary>Adds the open line's last segment, to the given point with an end cap, and closes the line.</summary>
        public void EndLine(Vector3 point)
        {
            if (!open) return;
            AddSegment(openProperties, openCallback, point, false, true);
            open = false;
        }

        /// <summary>
        /// Adds a Catmull-Rom spline through the points, cut into numberOfSegments segments; the
        /// animation time is added to the creation time before each segment, so they appear in turn.
        /// Leaves any open line as it is.
        /// </summary>
        public void AppendSpline(FastLineRendererProperties props, IList<Vector3> points, int numberOfSegments,
            FastLineRendererSplineFlags flags = FastLineRendererSplineFlags.None, float animationTime = 0f)
        {
            if (points == null || points.Count == 0) return;
            int n = Math.Max(1, numberOfSegments);
            int spans = points.Count - 1;
            Vector3 previous = points[0];
            this.points.Add(previous);
            if (spans == 0) return;
            for (int i = 1; i <= n; i++)
            {
                float t = (float)i / n * spans;
                int span = Math.Min((int)t, spans - 1);
                Vector3 next = CatmullRom(points, span, t - span);
                props.Start = previous;
                props.End = next;
                props.AddCreationTimeSeconds(animationTime);
                lines.Add(new FastLineRendererSegment(props.Copy(), false, false));
                this.points.Add(next);
                previous = next;
            }
        }

        /// <summary>Shows what has been added so far. The flag changes nothing here: there is no mesh.</summary>
        public void Apply(bool immediate = false)
        {
            AppliedLineCount = lines.Count;
        }

        void AddSegment(FastLineRendererProperties props, Action<FastLineRendererProperties> callback, Vector3 point, bool startCap, bool endCap)
        {
            props.Start = openLast;
            props.End = point;
            if (callback != null) callback(props);
            lines.Add(new FastLineRendererSegment(props.Copy(), startCap, endCap));
            points.Add(point);
            openLast = point;
        }

        static Vector3 CatmullRom(IList<Vector3> p, int span, float t)
        {
            Vector3 p0 = p[Math.Max(span - 1, 0)], p1 = p[span], p2 = p[span + 1], p3 = p[Math.Min(span + 2, p.Count - 1)];
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
        }
    }
}
