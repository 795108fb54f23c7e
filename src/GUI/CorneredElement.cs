using UnityEngine;

/// <summary>
/// Marks a GUI element that keeps to a screen corner.
/// </summary>
public class CorneredElement : MonoBehaviour
{
}
