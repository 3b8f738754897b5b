// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, GUISkin): it draws to text. Each control adds
// its text to Frame.Current.Drawn, a horizontal group's controls on one line, and answers the
// player's click, typing and drag held in the frame. Styles and sizes do not change the text.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name;
        public RectOffset padding, margin;
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool stretchHeight, richText;
        public float fixedWidth, fixedHeight;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
        }

        /// <summary>
        /// A skin's style named by a string, as in BeginVertical("box").
        /// </summary>
        public static implicit operator GUIStyle(string name)
        {
            return new GUIStyle { name = name };
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { name = "label" };
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
        public static Color backgroundColor = Color.white;
        public static Color color = Color.white;

        /// <summary>
        /// The window being drawn follows the frame's drag.
        /// </summary>
        public static void DragWindow(Rect position)
        {
            Frame.Current.dragged = true;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        /// <summary>
        /// Draws the window's contents under a line that tells where it stands.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var frame = Frame.Current;
            var line = frame.Drawn.Count;
            frame.dragged = false;
            func(id);
            if (frame.dragged)
            {
                clientRect.x += frame.Drag.x;
                clientRect.y += frame.Drag.y;
            }
            frame.Drawn.Insert(line, "== window " + id + " at (" + clientRect.x + ", " + clientRect.y + ") ==");
            return clientRect;
        }

        public static void BeginHorizontal(GUIStyle style = null, params GUILayoutOption[] options)
        {
            Frame.Current.groups.Push(new List<string>());
        }

        public static void BeginVertical(GUIStyle style = null, params GUILayoutOption[] options)
        {
            Frame.Current.groups.Push(null);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            BeginVertical();
            return scrollPosition;
        }

        /// <summary>
        /// Every End call closes the innermost group, whatever its kind, as the engine does.
        /// </summary>
        public static void EndHorizontal()
        {
            var row = Frame.Current.groups.Pop();
            if (row != null && row.Count > 0)
                Frame.Current.Drawn.Add(string.Join(" ", row));
        }

        public static void EndVertical()
        {
            EndHorizontal();
        }

        public static void EndScrollView()
        {
            EndHorizontal();
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Draw(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Draw(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Draw("[" + text + "]");
            return Clicked(text);
        }

        /// <summary>
        /// Fields are counted from 1 in drawing order and shown as {n:text}.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            var n = ++Frame.Current.fields;
            string typed;
            if (Frame.Current.Typed.TryGetValue(n, out typed))
                text = typed;
            Draw("{" + n + ":" + text + "}");
            return text;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            Draw((value ? "[x] " : "[ ] ") + text);
            return Clicked(text) ? !value : value;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            Draw(string.Join(" ", texts.Select((t, i) => (i == selected ? "(o) " : "( ) ") + t)));
            for (var i = 0; i < texts.Length; i++)
                if (Clicked(texts[i]))
                    return i;
            return selected;
        }

        private static void Draw(string text)
        {
            var groups = Frame.Current.groups;
            if (groups.Count > 0 && groups.Peek() != null)
                groups.Peek().Add(text);
            else
                Frame.Current.Drawn.Add(text);
        }

        /// <summary>
        /// True for the first control whose text, rich-text tags removed, holds the clicked words.
        /// </summary>
        private static bool Clicked(string text)
        {
            var frame = Frame.Current;
            if (frame.Click == null || !Regex.Replace(text, "<[^>]+>", "").Contains(frame.Click))
                return false;
            frame.Click = null;
            return true;
        }
    }
}
