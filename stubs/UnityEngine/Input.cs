// Stand-in for the Unity engine's input (UnityEngine.Input and the touch types), the audio listener, network
// reachability, TextMesh and the UI event types the scripts name. The host feeds touches through StandIn:
// TouchDown, TouchMove, TouchUp and TouchCancel take effect in the next frame, as a device's would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// With no touch this gives zero. Unity keeps reporting the pointer's last position.
        /// </summary>
        public static Vector3 mousePosition { get { return s_Touches.Count > 0 ? (Vector3)s_Touches[0].position : Vector3.zero; } }
        public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Any(t => t.phase == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touches.Any(t => t.phase == TouchPhase.Ended); }

        internal static void Set(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            Vector2 last = i >= 0 ? s_Touches[i].position : position;
            // tapCount is always 1 here, whereas Unity counts quick repeated taps at one spot.
            var touch = new Touch { fingerId = fingerId, position = position, deltaPosition = position - last, phase = phase, tapCount = 1 };
            if (i >= 0) s_Touches[i] = touch; else s_Touches.Add(touch);
        }

        // After a frame, ended touches are gone and the others stand still.
        internal static void EndFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public int pointerId { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
