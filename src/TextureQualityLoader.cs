using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texture paths of the materials it serves, low and high resolution, with and without alpha.
/// </summary>
public class TextureQualityLoader : MonoBehaviour
{
	[Serializable]
	public class MaterialData
	{
		public string pathLowResAndroid_no_alpha = string.Empty;
		public string pathLowResAndroid_alpha = string.Empty;
		public string pathHiResAndroid_no_alpha = string.Empty;
		public string pathHiResAndroid_alpha = string.Empty;
	}

	public List<MaterialData> materialData = new List<MaterialData>();
}
