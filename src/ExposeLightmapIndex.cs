using UnityEngine;

[ExecuteInEditMode]
public class ExposeLightmapIndex : MonoBehaviour {
	
	public int lightmapIndex =  -1;
	public Vector4 lightmapOffset;
	public Renderer thisRenderer;
	// The values last seen on both sides, so a change on either side can be told apart.
	int syncedIndex;
	Vector4 syncedOffset;

	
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
		syncedIndex = lightmapIndex;
		syncedOffset = lightmapOffset;
	}
	
	// Update is called once per frame
	void Update () {
		if(thisRenderer != null)
		{
			// An inspector edit is written to the renderer; a change on the renderer's side, as
			// after a bake, is copied back, so edits flow both ways.
			if(lightmapIndex != thisRenderer.lightmapIndex && thisRenderer.lightmapIndex == syncedIndex)
			{
				thisRenderer.lightmapIndex = lightmapIndex;	
			} else
			{
				lightmapIndex = thisRenderer.lightmapIndex;	
			}
			syncedIndex = lightmapIndex;
			
			if(lightmapOffset != RendererScaleOffset && RendererScaleOffset == syncedOffset)
			{
				RendererScaleOffset = lightmapOffset;	
			} else
			{
				lightmapOffset = RendererScaleOffset;
			}
			syncedOffset = lightmapOffset;
		}
		
	}
}
