using UnityEngine;

[ExecuteInEditMode]
public class ExposeLightmapIndex : MonoBehaviour {
	
	public int lightmapIndex =  -1;
	public Vector4 lightmapOffset;
	public Renderer thisRenderer;

	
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
	void Start () {
		thisRenderer = GetComponent<Renderer>();
		lightmapIndex = thisRenderer.lightmapIndex;
		lightmapOffset = RendererScaleOffset;
	}
	
	// Update is called once per frame
	void Update () {
		if(thisRenderer != null)
		{
			// The inspector value wins when it differs; otherwise the renderer's value is copied
			// back, so edits flow both ways.
			if(lightmapIndex != thisRenderer.lightmapIndex)
			{
				thisRenderer.lightmapIndex = lightmapIndex;	
			} else
			{
				lightmapIndex = thisRenderer.lightmapIndex;	
			}
			
			if(lightmapOffset != RendererScaleOffset)
			{
				RendererScaleOffset = lightmapOffset;	
			} else
			{
				lightmapOffset = RendererScaleOffset;
			}
		}
		
	}
}
