// Stand-in for the dynamic d-pad plug-in: the d-pad appears where a finger touches the screen, and its knob
// follows the finger up to radius pixels from there.
using UnityEngine;

public class DynamicDpad : MonoBehaviour
{
    public Camera cam;
    public float radius = 100f;
    Vector2 center, knob;

    public bool HasTouch { get; private set; }

    void Update()
    {
        HasTouch = Input.touchCount > 0;
        if (!HasTouch) return;
        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began) center = touch.position;
        Vector2 offset = touch.position - center;
        knob = center + (offset.magnitude > radius ? offset.normalized * radius : offset);
    }

    Camera View { get { return cam != null ? cam : Camera.main; } }

    /// <summary>The d-pad's centre in the world, at depth z from the camera.</summary>
    public Vector3 GetWorld(float z) { return View.ScreenToWorldPoint(new Vector3(center.x, center.y, z)); }

    public Vector3 GetKnobWorld(float z) { return View.ScreenToWorldPoint(new Vector3(knob.x, knob.y, z)); }
}
