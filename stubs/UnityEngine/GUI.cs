// Stand-in for Unity's immediate-mode GUI: a label keeps the last text drawn at each place; nothing
// calls OnGUI here, as there is no screen to draw on.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static readonly Dictionary<Rect, string> Labels = new Dictionary<Rect, string>();

        public static void Label(Rect position, string text, GUIStyle style) { Labels[position] = text; }
    }
}
