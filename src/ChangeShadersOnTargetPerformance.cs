/*
 * Swaps the shaders of materials in the scene by device performance class or device type. Each
 * found Material is remembered under a base key: its shader name, plus "_" and the render mode for
 * the two Standard shaders, such as "Standard_Cutout". SetParameters builds shadersPair, a map
 * from base key to replacement shader, out of the config entries matching the chosen class or
 * device type. changeShaders then assigns the replacements to the tracked materials. Set-up waits
 * for ApplicationInitialization and then for the menu scene or a level load. After that, each load
 * first collects materials and then runs the base class's selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Performance;
using ParkingGame;
using ParkingGame.Gameplay;

public class ChangeShadersOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass {

	[Serializable]
	public class ShaderQualityCahnge
	{
		public Shader baseShader;
		public StandardShaderMode mode;
		public ShaderQualityPair[] shaderQualityPair;
		public ShaderDeviceTypePair[] shaderDeviceTypePair; 
	}

	[Serializable]
	public class ShaderQualityPair
	{
		public DevicePerformanceClass devicePerformance;
		public Shader changeToShader;
	}

	[Serializable]
	public class ShaderDeviceTypePair
	{
		public iOSDeviceType deviceType;
		public Shader changeToShader;
	}

	public ShaderQualityCahnge[] shaderQualityChange;
	/// <summary>
	/// The class-level and device-level entries built in InitFunctionalityParams use these keys,
	/// and SetParameters checks them.
	/// </summary>
	private readonly string qualityChagned = "qualityChanged";
	private readonly string deviceTypeChanged = "deviceTypeChanged";
	/// <summary>
	/// Each material is mapped to the base key of the shader it had when first seen, so it can
	/// still be matched after its shader has been replaced.
	/// </summary>
	public Dictionary<Material, string> gameObjectsBaseShaderList = new  Dictionary<Material, string>();
	protected Dictionary<string, Shader> shadersPair = new Dictionary<string, Shader>();
	public enum StandardShaderMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent
	}

	#region implemented abstract members of ChangeParametersOnTargetPerformanceBaseClass

	protected override void Awake ()
	{
		shadersPair = new Dictionary<string, Shader>();

		if(ApplicationInitialization.IsInitialized)
		{
			InitQuality();
		}else{
			ApplicationInitialization.InitializedEvent+=InitQuality;
		}
	}
	
	private void InitQuality()
	{
		ApplicationInitialization.InitializedEvent-=InitQuality;
		// The base class passes this value to GetRemoteSettings when it looks up remote
		// parameters.
		functionality = PerformanceFunctionality.NONE;
		// With no GameManager yet, the set-up waits for a scene load. Otherwise an empty scene
		// name is passed, which leads to a LevelLoaded subscription unless MenuSceneName is itself
		// empty.
		if(GameManager.Instance == null)
		{
			UnitySceneManager.LoadSceneFinished+=HandleLoadSceneFinished;
		}else{
			HandleLoadSceneFinished(String.Empty);
		}
		// If DevicePerformance is ready, this applies at once. The material list may still be
		// empty then, so nothing changes until LevelLoaded runs.
		base.Awake ();
	}
	
	private void HandleLoadSceneFinished (string sceneName)
	{
		// The menu scene has no level-load event to wait for, so shaders are applied at once.
		if(sceneName==UnitySceneManager.MenuSceneName){
			LevelLoaded();
		}else if(GameManager.Instance!=null){
			GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
		if(GameManager.Instance!=null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}

	void HandleLevelLoaded ()
	{
		LevelLoaded();
	}
	
	/// <summary>
	/// Collecting materials first lets the selection that follows reach objects from the newly
	/// loaded level.
	/// </summary>
	void LevelLoaded()
	{
		UpdateGameObjectList();
		HandlePerformanceClassChanged();
	}

	protected override bool SetParameters(Dictionary<string, string> parameters)
	{
		// A fresh map on each call drops the replacements from the previous selection.
		shadersPair = new Dictionary<string, Shader>();
		// The class key is checked first. If a dictionary held both keys, the device key would be
		// ignored.
		if(parameters.Keys.Contains(qualityChagned))
		{
			string contains = parameters[qualityChagned];
				
			for (int i = 0; i < shaderQualityChange.Length; i++) {
				for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++) {
					// The stored value is the class enum's own name, so this picks every pair for
					// that class across all shaderQualityChange entries.
					if(shaderQualityChange[i].shaderQualityPair[j].devicePerformance.ToString() == contains)
					{
						// A null baseShader gives an empty key and is skipped.
						string NameOfShader = ShaderAndModeName(shaderQualityChange[i].baseShader, shaderQualityChange[i].mode);
						if(!string.IsNullOrEmpty(NameOfShader))
						{
							shadersPair.Add(NameOfShader,shaderQualityChange[i].shaderQualityPair[j].changeToShader);
						}
					}
				}
			}
		}else if(parameters.Keys.Contains(deviceTypeChanged)){
			string contains = parameters[deviceTypeChanged];

			for (int i = 0; i < shaderQualityChange.Length; i++) {
				for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++) {
					if(shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString() == contains)
					{
						shadersPair.Add(ShaderAndModeName(shaderQualityChange[i].baseShader,shaderQualityChange[i].mode),shaderQualityChange[i].shaderDeviceTypePair[j].changeToShader);
					}
				}
			}
		}
		// The return value tells the base class whether any tracked material matched. Device pairs
		// that match no material still let the class-level fallback run.
		return changeShaders();
	}

	private bool changeShaders()
	{
		bool changed = false;
		if(shadersPair.Count>0)
		{
			foreach (KeyValuePair<Material,string> kvp in gameObjectsBaseShaderList)
			{
				if(gameObjectsBaseShaderList.Keys.Contains(kvp.Key) && shadersPair.Keys.Contains(kvp.Value))
				{
					// changed becomes true on a match even when the material already has the
					// target shader, so repeating the same selection still counts as applied.
					changed = true;
					if(kvp.Key.shader != shadersPair[kvp.Value]){
						kvp.Key.shader = shadersPair[kvp.Value];
						Util.setBackStandardShaderRenderQueue(kvp.Key);
					}
				}
			}
		}
		return changed;
	}

	protected void UpdateGameObjectList()
	{
		// Only sharedMaterials are read, and the temporary dictionary counts each Material asset
		// once, however many renderers use it.
		var renderers = (Renderer[])FindObjectsOfType(typeof (Renderer));
		Dictionary<Material, string> gameObjectsTempShaderList = new  Dictionary<Material, string>();
		if(renderers != null)
		{
			
			foreach (var r in renderers)
			{
				foreach(var mat in r.sharedMaterials)
				{
					if(mat != null)
					{
						if(!gameObjectsTempShaderList.Keys.Contains(mat))
						{
							// A material already seen keeps its recorded key. A Standard Cutout
							// material swapped to another shader stays "Standard_Cutout", so later
							// selections can still find it.
							if(gameObjectsBaseShaderList.Keys.Contains(mat))
							{
								gameObjectsTempShaderList.Add(mat,gameObjectsBaseShaderList[mat]);
							}else{
								gameObjectsTempShaderList.Add(mat, ExShaderName(mat));
							}

						}
					}
				}
			}
			var unchangedMaterials = gameObjectsBaseShaderList.Where(p => !gameObjectsTempShaderList.Any(p2 => p2.Key == p.Key));
			unchangedMaterials.Where(p => {
				var shader = shadersPair[p.Value];
				p.Key.shader = shader;
				return shader;
			
			});
			// Replacing the map drops materials that no renderer uses any more.
			gameObjectsBaseShaderList = gameObjectsTempShaderList;
		}else{
			gameObjectsBaseShaderList = new  Dictionary<Material, string>();
		}
	}

	/// <summary>
	/// Builds one class entry per distinct performance class and one device entry per distinct
	/// device type across all config entries. Each value is the enum name itself, and SetParameters
	/// later gathers every pair with that name.
	/// </summary>
	protected override void InitFunctionalityParams (PerformanceFunctionality func)
	{
		localParameters = new DisabledFunctionalityParams();
		localParameters.functionalityType = PerformanceFunctionality.QUALITY_SETTINGS;
		List<DisabledClassParam> classParams = new List<DisabledClassParam>();
		List<DisabledDeviceParam> deviceParams = new List<DisabledDeviceParam>();
		// With no config entries, neither array is assigned here.
		if(shaderQualityChange.Length>0){
			for (int i = 0; i < shaderQualityChange.Length; i++)
			{
				//check just for classes
				for (int j = 0; j < shaderQualityChange[i].shaderQualityPair.Length; j++)
				{
					if(!classParams.Exists(l=> l.performanceClass == shaderQualityChange[i].shaderQualityPair[j].devicePerformance  )){
						DisabledClassParam param = new DisabledClassParam();
						param.performanceClass = shaderQualityChange[i].shaderQualityPair[j].devicePerformance;
						param.parameters = new Dictionary<string, string>();
						param.parameters[qualityChagned] =shaderQualityChange[i].shaderQualityPair[j].devicePerformance.ToString();
						classParams.Add(param);
						
					}
				}
				//check just for deviceTypes
				for (int j = 0; j < shaderQualityChange[i].shaderDeviceTypePair.Length; j++)
				{
					if(!deviceParams.Exists(l=> l.deviceIdentifier == shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString() )){
						DisabledDeviceParam param = new DisabledDeviceParam();
						param.deviceIdentifier = shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString();
						param.parameters = new Dictionary<string, string>();
						param.parameters[deviceTypeChanged] =shaderQualityChange[i].shaderDeviceTypePair[j].deviceType.ToString();
						deviceParams.Add(param);
						
					}
				}
			}
			localParameters.classParams = classParams.ToArray();
			localParameters.deviceParams = deviceParams.ToArray();
		}
	}
	
	#endregion

	/// <summary>
	/// The float _Mode is cast to StandardShaderMode: 0 Opaque, 1 Cutout, 2 Fade, 3 Transparent. A
	/// "Standard" material with _Mode 2 gives "Standard_Fade", and other shaders give just their
	/// name. This must build the same strings as ShaderAndModeName, or no material will match.
	/// </summary>
	private string ExShaderName(Material mat){
		return mat.shader.name+((mat.shader.name == "Standard" || mat.shader.name == "Standard (Specular setup)")  ? ("_"+(StandardShaderMode)mat.GetFloat("_Mode")) : string.Empty);
	}

	private string ShaderAndModeName(Shader shader, StandardShaderMode mode)
	{
		if(shader==null){
			return string.Empty;
		}

		return shader.name +((shader.name == "Standard" || shader.name == "Standard (Specular setup)")  ? "_"+ mode.ToString() : string.Empty);
	}

}
