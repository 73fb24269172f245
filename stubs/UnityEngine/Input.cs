// Stand-in for the Unity engine's input and immediate-mode GUI: Input and Touch (the host sets
// a frame's touches), EventSystem, GUI.Label (kept for the frame's screen), GUIStyle and
// Event (the host delivers mouse down and up). Not the engine itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum EventType { MouseDown, MouseUp, Repaint }

    public class Event
    {
        internal static List<Event> queue = new List<Event>();
        public static Event current { get; internal set; }
        public EventType type;
        public Vector2 mousePosition;
    }

    public enum TextAnchor { UpperLeft }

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
        internal static List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (Event.current?.type == EventType.Repaint) labels.Add(text);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        // UI taps arrive as button clicks, never as touches, so no touch is over the UI.
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
