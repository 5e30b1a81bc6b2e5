// Stand-in for Unity's immediate-mode UnityEngine.GUI, GUISkin, GUIStyle, GUIStyleState and TextAnchor: nothing is
// drawn; each label and button of a frame is listed in Engine.GuiDrawn, and a button answers true once in the frame
// after Engine.PressGui named its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly GUISkin _skin = new GUISkin();

        public static GUISkin skin
        {
            get { return _skin; }
        }

        public static bool Button(Rect position, string text)
        {
            Engine.GuiDrawn.Add("button '" + text + "'");
            return Engine.GuiNow.Remove(text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.GuiDrawn.Add("label '" + text + "'");
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        private readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName)
        {
            if (!_styles.TryGetValue(styleName, out GUIStyle style))
            {
                _styles[styleName] = style = new GUIStyle();
            }
            return style;
        }
    }

    public sealed class GUIStyle
    {
        private readonly GUIStyleState _normal = new GUIStyleState();

        public GUIStyleState normal
        {
            get { return _normal; }
        }

        public int fontSize { get; set; }

        public TextAnchor alignment { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public enum TextAnchor
    {
        MiddleCenter = 4
    }
}
