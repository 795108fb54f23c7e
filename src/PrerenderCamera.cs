/*
 * Renders the camera on this object once at Start, then destroys the whole object immediately.
 */
using UnityEngine;

public class PrerenderCamera : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            cam.Render();
        }
        DestroyImmediate(gameObject);
    }
}
