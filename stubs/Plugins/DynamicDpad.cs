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

    /// <summary>The world point under the d-pad's centre on the screen, at world z.</summary>
    public Vector3 GetWorld(float z) { return AtWorldZ(center, z); }

    public Vector3 GetKnobWorld(float z) { return AtWorldZ(knob, z); }

    Vector3 AtWorldZ(Vector2 screen, float z)
    {
        Ray ray = View.ScreenPointToRay(screen);
        return ray.GetPoint((z - ray.origin.z) / ray.direction.z);
    }
}
