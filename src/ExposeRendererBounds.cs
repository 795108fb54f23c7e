using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ExposeRendererBounds : MonoBehaviour {
	public Bounds bounds;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Copied every frame, also in edit mode, so the inspector shows the current world bounds.
		bounds = GetComponent<Renderer>().bounds;
	}
}
