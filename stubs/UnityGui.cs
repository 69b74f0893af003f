// Stand-in for Unity's immediate-mode GUI and input (GUI, GUIStyle, GUISkin, GUIContent, RectOffset, Event,
// EventType, Input, KeyCode). The renderer paints nothing: GUI.Drawn lists what the last OnGUI pass drew.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace,
        Return,
        Escape,
        KeypadEnter
    }

    public enum EventType
    {
        MouseDown,
        KeyDown,
        Repaint,
        Used
    }

    public sealed class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; set; }

        public Vector2 mousePosition { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }

    public sealed class RectOffset
    {
        /// <summary>
        /// Ignores its arguments; Unity's RectOffset keeps left, right, top and bottom.
        /// </summary>
        public RectOffset(int left, int right, int top, int bottom)
        {
        }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            padding = other.padding;
        }

        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public RectOffset padding { get; set; }
    }

    public sealed class GUISkin
    {
        public GUIStyle button { get; } = new GUIStyle();

        public GUIStyle textField { get; } = new GUIStyle();
    }

    public sealed class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public static class GUI
    {
        // What the last OnGUI pass drew: kind (Button, TextField, Label, Texture), where, and its text or texture name.
        public static readonly List<(string kind, Rect rect, string text)> Drawn = new List<(string kind, Rect rect, string text)>();

        private static string _nextControlName;
        private static string _focusedControl;

        /// <summary>
        /// Only stored here; Unity uses depth to order the GUI of different scripts.
        /// </summary>
        public static int depth { get; set; }

        public static GUISkin skin { get; } = new GUISkin();

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            // Returns true on the MouseDown event inside the rect; Unity's GUI.Button reports a
            // click on mouse-up instead.
            Drawn.Add(("Button", position, null));
            return IsMouseDownIn(position);
        }

        public static void SetNextControlName(string name)
        {
            _nextControlName = name;
        }

        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            // Only a field named by SetNextControlName can take focus and keys here; Unity also
            // focuses unnamed text fields when they are clicked.
            string controlName = _nextControlName;
            _nextControlName = null;
            if (IsMouseDownIn(position))
            {
                _focusedControl = controlName;
            }

            Event current = Event.current;
            if (controlName != null && controlName == _focusedControl && current.type == EventType.KeyDown)
            {
                if (current.keyCode == KeyCode.Backspace && text.Length > 0)
                {
                    text = text.Substring(0, text.Length - 1);
                }
                else if (current.character != '\0' && !char.IsControl(current.character) && text.Length < maxLength)
                {
                    text += current.character;
                }
            }

            Drawn.Add(("TextField", position, text));
            return text;
        }

        public static void FocusControl(string name)
        {
            _focusedControl = name;
        }

        public static string GetNameOfFocusedControl() => _focusedControl ?? string.Empty;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(("Label", position, text));
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            Drawn.Add(("Texture", position, image.name));
        }

        private static bool IsMouseDownIn(Rect position)
        {
            return Event.current.type == EventType.MouseDown && position.Contains(Event.current.mousePosition);
        }
    }
}
