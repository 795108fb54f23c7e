/*
 * Stores a tag naming another object. Through a private property, it looks that object up by tag
 * on first access and caches its transform, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnchorToOtherObject : MonoBehaviour
{   
    public string anchorTag = string.Empty;
    [SerializeField]
    public bool individualRotation = false;

    private Transform anchorTransform;

    private Transform AnchorTransform
    {
        get
        {
            // A lookup that finds nothing leaves the cache null, so the search repeats on the next
            // access.
            if (anchorTransform == null)
            {
                GameObject anchorGameObject = GameObject.FindWithTag(anchorTag);

                if (anchorGameObject != null)
                {
                    anchorTransform = anchorGameObject.transform;
                }
            }

            return anchorTransform;
        }
    }
}
