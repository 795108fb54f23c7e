/*
 * After waiting two frames, finds every renderer whose shared material uses the ex2D clipping
 * shader and gives that material a separate alpha texture loaded from Resources. The path comes
 * from GetAlphaTexturePath when a TextureQualityLoader sits on the same object, otherwise from an
 * atlas naming pattern built from the main texture's name. Because shared materials are edited,
 * the change reaches every renderer using that material.
 */
using System;
using System.Collections;
using System.Linq;

using ParkingGame;
using UnityEngine;

public class ExClippingShaderHandler : MonoBehaviour
{
	private TextureQualityLoader textureQualityLoader;

	private void Awake()
	{
		this.textureQualityLoader = this.GetComponent<TextureQualityLoader>();
		this.StartCoroutine("SetTextures");
	}

	private IEnumerator SetTextures()
	{
		// Renderers that exist only after these two frames are still included in the scan.
		yield return StartCoroutine(Util.WaitForFrames(2));

		Renderer [] renderers = (Renderer [])FindObjectsOfType(typeof(Renderer));
		Shader exClippingShader = Shader.Find("ex2D/Alpha Blended (Clipping)");

		string alpha_texture = string.Empty;

		foreach (Renderer renderer in renderers) 
		{
			if (renderer.sharedMaterial != null && renderer.sharedMaterial.shader == exClippingShader) 
			{
				Texture mainTexture = renderer.sharedMaterial.mainTexture;

				if (mainTexture != null) 
				{
					if (this.textureQualityLoader != null) 
					{
                        alpha_texture = GetAlphaTexturePath(mainTexture.name);
					}
					else 
					{
						// For a main texture named "Cars" this gives "2D/Atlases/Cars/Cars_alpha".
						alpha_texture = "2D/Atlases/"+renderer.sharedMaterial.mainTexture.name+"/"+renderer.sharedMaterial.mainTexture.name+"_alpha";
					}

					Texture2D alphaTexture2D = Resources.Load(alpha_texture, typeof(Texture2D)) as Texture2D;
                    
                    // A missing alpha texture leaves the material untouched.
                    if (alphaTexture2D != null)
					{
						if (renderer.sharedMaterial.HasProperty("_AlphaTex")) 
						{
							// The alpha channel flag is cleared before the separate alpha texture
							// is assigned.
							if (renderer.sharedMaterial.HasProperty("_HasAlphaChannel")) 
							{
								renderer.sharedMaterial.SetFloat("_HasAlphaChannel", 0.0f);
							}

							renderer.sharedMaterial.SetTexture("_AlphaTex", alphaTexture2D);
						} 
					} 
				}
			}
		}
	}

	/// <summary>
	/// Matches by path suffix, checking the low-res no-alpha paths first and then the hi-res ones,
	/// and returns the paired alpha path; returns an empty string when neither matches.
	/// </summary>
	public string GetAlphaTexturePath(string noAlphaTextureName)
	{
		TextureQualityLoader.MaterialData matData_No_Alpha = this.textureQualityLoader.materialData.FirstOrDefault((TextureQualityLoader.MaterialData matData) => {
				return matData.pathLowResAndroid_no_alpha.EndsWith(noAlphaTextureName);});

		if (matData_No_Alpha != null) 
		{
			return matData_No_Alpha.pathLowResAndroid_alpha;
		}

		matData_No_Alpha = this.textureQualityLoader.materialData.FirstOrDefault((TextureQualityLoader.MaterialData matData) => {
				return matData.pathHiResAndroid_no_alpha.EndsWith(noAlphaTextureName);});

		if (matData_No_Alpha != null) 
		{
			return matData_No_Alpha.pathHiResAndroid_alpha;
		}

		return string.Empty;
	}
}
