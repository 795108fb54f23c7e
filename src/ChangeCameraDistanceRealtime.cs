/*
 * Trades view distance, and optionally LOD bias, against frame rate during play. A coroutine takes
 * the FPS baseline half a second after start or after a game start or restart, and GameFinished
 * pauses adjustment until the next such baseline. Update then eases the baseline toward the
 * current FPS and nudges farClipPlane up or down.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;

public class ChangeCameraDistanceRealtime : MonoBehaviour
{
	public float MinFPSThreshold;

	public float MaxFPSThreshold;

	public float MinDistance;

	public float MaxDistance;

	public float SpeedFactor;

	public float MinLODBias;

	public float MaxLODBias;

	public float BiasStep;

	public bool biasChangeEnabled;

	private Camera camera;

	private bool notInitialized = true;

	private float distanceOffset;

	private float bias;

	private float distFactor;

	private float baseFPS;

	private void Start()
	{
		this.camera = base.GetComponentInChildren<Camera>();
		this.distanceOffset = 0f;
		this.bias = this.MaxLODBias;
		PMFPS.Instance.Reset();
		base.StartCoroutine(this.SetInit());
		GameManager.Instance.GameFinished += this.GameManager_Instance_GameFinished;
		GameManager.Instance.GameStarted += this.GameManager_Instance_GameStarted;
		GameManager.Instance.GameRestart += this.GameManager_Instance_GameRestart;
	}

	/// <summary>
	/// Guards on Instance because the manager may already be gone when this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameFinished -= this.GameManager_Instance_GameFinished;
			GameManager.Instance.GameStarted -= this.GameManager_Instance_GameStarted;
			GameManager.Instance.GameRestart -= this.GameManager_Instance_GameRestart;
		}
	}

	private void GameManager_Instance_GameRestart()
	{
		Debug.LogError("GameManager_Instance_GameRestart");
		this.notInitialized = true;
		base.StartCoroutine(this.SetInit());
	}

	private void GameManager_Instance_GameStarted()
	{
		Debug.LogError("GameManager_Instance_GameStarted");
		this.notInitialized = true;
		base.StartCoroutine(this.SetInit());
	}

	private void GameManager_Instance_GameFinished()
	{
		Debug.LogError("GameManager_Instance_GameFinished");
		this.notInitialized = true;
	}

	private IEnumerator SetInit()
	{
		yield return new WaitForSeconds(0.5f);
		this.SetInitialDistance();
		this.notInitialized = false;
		yield break;
	}

	private void SetInitialDistance()
	{
		this.baseFPS = PMFPS.Instance.Fps;
	}

	private void Update()
	{
		if (this.notInitialized)
		{
			return;
		}
		// The baseline moves at most 1 FPS per frame, damping single-frame spikes.
		this.baseFPS = Mathf.MoveTowards(this.baseFPS, PMFPS.Instance.Fps, 1f);
		if (this.baseFPS < this.MinFPSThreshold)
		{
			this.distFactor = this.baseFPS / this.MinFPSThreshold;
		}
		else
		{
			// FPS between the two thresholds leaves the camera and LOD bias untouched.
			if (this.baseFPS <= this.MaxFPSThreshold)
			{
				return;
			}
			this.distFactor = this.baseFPS / this.MaxFPSThreshold;
		}
		// Example: MinFPSThreshold 30 and a baseline of 24 give factor 0.8; a far plane of 500
		// targets 400 (within MinDistance and MaxDistance) and, with SpeedFactor 5, moves to 495
		// this frame.
		this.camera.farClipPlane = Mathf.MoveTowards(this.camera.farClipPlane, Mathf.Clamp(this.camera.farClipPlane * this.distFactor, this.MinDistance, this.MaxDistance), this.SpeedFactor);
		if (this.biasChangeEnabled)
		{
			QualitySettings.lodBias = Mathf.MoveTowards(QualitySettings.lodBias, Mathf.Clamp(QualitySettings.lodBias * this.distFactor, this.MinLODBias, this.MaxLODBias), this.BiasStep);
		}
	}
}
