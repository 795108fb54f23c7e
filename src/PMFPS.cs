using UnityEngine;
using System.Collections;
using PM.Utils;

/// <summary>
/// FPS counter.
/// </summary>
public class PMFPS : PMCounter 
{
	public static PMFPS Instance;

	#region Fields

	private int frames;
	private float currentFps;
	private float averageFPS;
	private float minFPS, minFPSt, maxFPS;

	private float lastRealTime;
	private float timePassed;

	
	/// <summary>
	/// Time between FPS calculations.
	/// </summary>
	private float refreshFrequency = 0.5f;

	/// <summary>
	/// Count of sampling points. More points - more precise average, but smaller weight of one point in the average.
	/// </summary>
	private int measurePointsCount = 40;
	
	
	private PMPair<int, float>[] frameTimeTable;
	private int frameTimeIndex;
	private int frameTimesNoted;

	private float[] fpsTable;
	private int fpsTableIndex;

	private Vector2 offset;
	
	#endregion Fields
	
	#region Properties
	
	/// <summary>
	/// Returns whether the fps counter is shown at the moment.
	/// </summary>
	public static bool IsFpsShown
	{
		get { return Instance != null && Instance.show; }
	}
	
	/// <summary>
	/// Gets the average FPS.
	/// </summary>
	public float AverageFPS
	{
		get {return averageFPS;}
	}

	/// <summary>
	/// Gets the minimum FPS.
	/// </summary>
	public float MinFPS
	{
		get {return minFPS;}
	}
	
	/// <summary>
	/// Gets the maximum FPS.
	/// </summary>
	public float MaxFPS
	{
		get {return maxFPS;}
	}
	
	/// <summary>
	/// Gets the fps.
	/// </summary>
	public float Fps {
		get {
			// Returns 0 right after a sample reset timePassed, which avoids dividing by zero.
			if (timePassed <= 0)
				return 0;
			
			return frames / timePassed;
		}
	}
	
	#endregion Properties
	
	#region MonoBehaviour

	protected override void Update()
	{
		// Time accumulates since the last sample. The coroutine reads and resets both this value
		// and frames.
		timePassed = Time.realtimeSinceStartup - lastRealTime;
		frames++;

		base.Update();

		if (show)
		{
			displayString = "FPS: " + currentFps.ToString("F") + 
				"\nMAX FPS: " + maxFPS.ToString("F") +
				"\nMIN FPS: " + minFPS.ToString("F") +
				"\nAVG FPS: <b>" + averageFPS.ToString("F1") + "</b>" + 
				"\nMIN FPS(t): " + minFPSt.ToString("F");

		}
	}

	#endregion MonoBehaviour
	
	#region Methods
	
	/// <summary>
	/// Initialize the FPS counter on the given parent.
	/// Note: parent parameter is for changing the scene without destroying this object!!!
	/// </summary>
	public void Initialize(Transform parent)
	{
		// Initialize can be reached from Reset and from here, and IsInitialized keeps it from
		// running twice.
		if (!IsInitialized)
			Initialize();

		if (parent != null)
		{
			transform.parent = parent;
		}
		
		StartCoroutine(FPSCoroutine());
	}

	protected override void Initialize()
	{
		if (PMLogger.DEBUG) 
			PMLogger.Log("Initialize", this);
		
		// The most recently initialized counter becomes the static instance.
		Instance = this;

		displayLinesCount = 5;
		displayPosition = DisplayPositionEnum.TopCenter;
		counterWidthRatio = 0.21f;

		base.Initialize();
		
		InitFrameTimeTable();
		RecalculateCounterPosition();
		
		fpsTable = new float[measurePointsCount];
		Reset();

		if (!PluginManager.IsPluginManagerReady)
		{
			PluginManager.PluginManagerIsReadyEvent += PluginManagerReady;
		}
		else
		{
			PluginManagerReady();
		}
	}
	
	/// <summary>
	/// Shows the last used FPS counter from the scene with default position.
	/// </summary>
	public static void ShowFPS()
	{
		if (Instance == null)
		{
			var fpsGO = new GameObject("PMFPS", typeof(PMFPS));
			
			var fpsCounter = fpsGO.GetComponent<PMFPS>();
			fpsCounter.Initialize(null);
		}
		
		Instance.Show();
	}
	
	/// <summary>
	/// Disables the Update and OnGUI functions of the last used fps counter in the scene.
	/// </summary>
	public static void HideFPS()
	{
		if (Instance != null)
		{
			Instance.Hide();
		}
	}
	
	public static void ResetMinimumFPS(float delay, int times)
	{
		if (Instance != null)
		{
			Instance.ResetMinFPS(delay, times);
		}
	}
	
	public static void RecalculateScreenSize()
	{
		if (Instance != null)
		{
			Instance.RecalculateScreen();
		}
	}

	/// <summary>
	/// Resets calculations.
	/// </summary>
	public override void Reset()
	{
		if (!IsInitialized)
			Initialize();
		
		frameTimeIndex = 0;
		frameTimesNoted = 0;

		fpsTableIndex = 0;
		for (int i = 0; i < fpsTable.Length; ++i) {
			fpsTable[i] = 0f;
		}

		averageFPS = GetAverageFps();
		minFPS = 0;
		maxFPS = 0;
	}

	/// <summary>
	/// Returns the average FPS between the oldest and the newest noted frame times.
	/// Without noted frame times the average since startup is used.
	/// </summary>
	public float GetAverageFps()
	{
		// Frames per second over the window, as the frame-count delta divided by the time delta.
		// For example, 600 frames across 20 seconds gives 30. With no samples, it falls back to
		// the average since startup.
		if (frameTimesNoted >= 1)
		{
			var oldFrameIndex = GetOldestFrameTimeIndex();
			var currentFrameTimeTable = frameTimeTable[frameTimeIndex];
			var oldestFrameTimeTable = frameTimeTable[oldFrameIndex];

			return (currentFrameTimeTable.Key - oldestFrameTimeTable.Key) / (currentFrameTimeTable.Value - oldestFrameTimeTable.Value);
		}

		if (Time.realtimeSinceStartup > 0f)
			return Time.frameCount / Time.realtimeSinceStartup;
		
		return averageFPS;
	}
	
	#endregion Methods
	
	#region PMCounter2DImplementation
	
	protected override void UpdateParameters()
	{
		float frequency;
		// A frequency that is missing, does not parse, or is not positive leaves the current value
		// in place.
		if (PluginManager.GetRemoteParameter("PM_FPS_FRQ") != string.Empty && float.TryParse(PluginManager.GetRemoteParameter("PM_FPS_FRQ"), out frequency))
		{
			if (frequency > 0f)
				refreshFrequency = frequency;
		}
		
		if ("TRUE".Equals(PluginManager.GetRemoteParameter("PM_SHOW_FPS").ToUpper()))
		{
			GetDisplayPosition("PM_FPS_POS");
			RecalculateCounterPosition();
			
			Show();
		}
		else
		{
			Hide();
		}
	}
	
	#endregion PMCounter2DImplementation
	
	#region PrivateMethods
	
	private void PluginManagerReady()
	{
		ResetMinFPS(5.0f, 3);
		UpdateParameters();
	}
	
	private IEnumerator FPSCoroutine()
	{
		while (true)
		{
			if (timePassed > 0 && frames > 0)
			{
				currentFps = frames / timePassed;
				ToFPSTable(currentFps);
				
				frames = 0;
				timePassed = 0.0f;
				lastRealTime = Time.realtimeSinceStartup;

				if (currentFps > 0)
				{
					frameTimeTable[frameTimeIndex].Key = Time.frameCount;
					frameTimeTable[frameTimeIndex].Value = Time.realtimeSinceStartup;

					averageFPS = GetAverageFps();

					minFPSt = GetMinFpsT();

					if (frameTimesNoted < measurePointsCount)
						++frameTimesNoted;

					++frameTimeIndex;
					if (frameTimeIndex >= measurePointsCount)
						frameTimeIndex = 0;

					// Zero means "not yet set", so the first positive sample always becomes the
					// minimum.
					if (minFPS > currentFps || minFPS == 0)
						minFPS = currentFps;
					
					if (maxFPS < currentFps)
						maxFPS = currentFps;
				}
			}
			
			if (refreshFrequency > 0.0f)
				yield return new WaitForSecondsRealtime(refreshFrequency);
			else
				yield return null;
		}
	}
	
	private void ResetMinFPS(float delay, int times)
	{
		if (delay > 0 && isActiveAndEnabled)
		{
			StartCoroutine(ResetMinFPSCoroutine(delay, times));
		}
		else
		{
			// Starts the minimum from the maximum so the first later sample replaces it, as maxFPS
			// is at least every sample.
			minFPS = maxFPS;
			RecalculateScreen();
		}
	}
	
	private IEnumerator ResetMinFPSCoroutine(float delay, int times)
	{
		var waitDelay = new WaitForSeconds(delay);
		
		for (int i = 1; i < 1 + times; i++)
		{
			yield return waitDelay;
			
			if (PMLogger.DEBUG) 
				PMLogger.Log("ResetMinFPS delayed " + (i * delay) + "s. Game time: " + Time.realtimeSinceStartup, this);
			
			// Repeats the reset a few times so the slow frames after loading do not stay recorded
			// as the minimum. The default in PluginManagerReady is 3 times at 5-second intervals.
			minFPS = maxFPS;
			if (IsScreenSizeChanged())	
				RecalculateScreen();
		}
	}
	
	private void InitFrameTimeTable()
	{
		frameTimeTable = new PMPair<int, float>[measurePointsCount];
		
		for (int i = 0; i < frameTimeTable.Length; i++)
		{
			frameTimeTable[i] = new PMPair<int, float>(0, 0.0f);
		}
	}

	private void ToFPSTable(float fps)
	{
		fpsTable[fpsTableIndex] = fps;
		++fpsTableIndex;
		if (fpsTableIndex >= measurePointsCount)
			fpsTableIndex = 0;
	}

	private float GetMinFpsT()
	{
		// Empty slots hold 0 and are skipped. Slot 0 is not checked, so if it is still 0 the
		// result is 0.
		float minFpst = fpsTable[0];

		for (int i = 1; i < measurePointsCount; ++i) {
			float fps = fpsTable[i];
			if (0f < fps && fps < minFpst)
				minFpst = fps;
		}

		return minFpst;
	}

	/// <summary>
	/// Until the ring fills, slot 0 holds the oldest entry. After that, the oldest entry sits just
	/// after the current index, wrapping to 0 at the end.
	/// </summary>
	private int GetOldestFrameTimeIndex()
	{
		if (frameTimesNoted != measurePointsCount)
			return 0;
		
		return frameTimeIndex == (measurePointsCount - 1) ? 0 : frameTimeIndex + 1;
	}
	
	#endregion PrivateMethods
}
