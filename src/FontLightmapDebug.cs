/*
 * Each frame, shows the attached renderer's lightmap index and lightmap scale-offset on a
 * sprite-font label and turns the label's pivot toward the car camera, in edit mode as well as in
 * play.
 */
using ParkingGame.Cameras;
using UnityEngine;

[ExecuteInEditMode]
public class FontLightmapDebug : MonoBehaviour
{
    public exSpriteFont font;

    public Transform fontPivot;

    /// <summary>
    /// Set in Start, and Update reads it whenever font is assigned.
    /// </summary>
    Renderer thisRenderer;

    public Vector4 RendererScaleOffset
    {
        get
        {
            return thisRenderer.lightmapScaleOffset;
        }
        set
        {
            thisRenderer.lightmapScaleOffset = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        thisRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (font != null)
        {
            string tmpStr = "x=" + RendererScaleOffset.x.ToString() + "\ny=" + RendererScaleOffset.y.ToString() +
                "\nz=" + RendererScaleOffset.z.ToString() + "\nw=" + RendererScaleOffset.w.ToString();
            // Index first, then a label line, then the four components one per line.
            font.text = thisRenderer.lightmapIndex + "\n偏离:\n" + tmpStr;
            font.Commit();
            // The text holds line breaks, so multiline is switched on if off.
            if (!font.useMultiline)
                font.useMultiline = true;
            // With no car camera set, the pivot keeps its rotation.
            if (CameraSettingsManager.Instance.CarCamera)
                fontPivot.transform.LookAt(CameraSettingsManager.Instance.CarCamera.transform);
        }
    }
}
