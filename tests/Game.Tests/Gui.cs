using System;
using UnityEngine;

namespace Game.Tests
{
    // A GUI as the game's scenes build it: an orthographic camera with DragObserver, and touch objects on the
    // z = 0 plane in front of it.
    static class Gui
    {
        public static Camera Camera()
        {
            var go = new GameObject("GUICamera");
            go.transform.position = new Vector3(0f, 0f, -10f);
            var cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 10f;
            go.AddComponent<DragObserver>();
            return cam;
        }

        // A touchable object with the components T1 and T2, set up before it wakes, as a scene would.
        public static GameObject Touchable(string name, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        // A finger taps the object: down in one frame, up in the next.
        public static void Tap(GameObject target)
        {
            Vector3 screen = DragObserver.Instance.Cam.WorldToScreenPoint(target.transform.position);
            StandIn.TouchDown(7, screen);
            StandIn.Frame();
            StandIn.TouchUp(7);
            StandIn.Frame();
        }

        // A menu window of MenuManager, open as the scene starts it.
        public static MenuWindow Menu(string name, bool popup = false, float animationSeconds = 0f)
        {
            var go = new GameObject(name);
            if (animationSeconds > 0f) go.AddComponent<GameObjectAnimation>().duration = animationSeconds;
            var menu = go.AddComponent<MenuWindow>();
            menu.isPopup = popup;
            return menu;
        }
    }
}
