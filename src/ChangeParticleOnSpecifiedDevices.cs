/*
 * Sets the ParticleSystem's maxParticles from the first configured entry whose class passes
 * DevicePerformance.ClassSlowerEqual and whose maxParticles is not -1. It reacts to
 * PerformanceClassChanged only, and also applies once in Start if DevicePerformance is already
 * initialized. Array order matters. For [A:100, B:-1, C:50], if A fails and B passes, B is skipped
 * because of -1 and C is then checked.
 */
using UnityEngine;
using System;
using Performance;

public class ChangeParticleOnSpecifiedDevices : MonoBehaviour {

	[Serializable]
	public class ParticleSystemClassParameters
	{
		public DevicePerformanceClass devicePerformance;
		public int maxParticles;
	}
	private ParticleSystem particles;
	public ParticleSystemClassParameters[] particleSystemClassParameters;
	
	// Use this for initialization
	void Start () {
		particles = GetComponent<ParticleSystem>();
		// Without a ParticleSystem on this object nothing is subscribed and nothing changes.
		if(particles != null)
		{
			DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;
			if(DevicePerformance.Instance.IsInitialized)
			{
				CheckParticleSettings();
			}
		}
	}
	
	// Handles the performance class changed.
	void HandlePerformanceClassChanged ()
	{
		CheckParticleSettings();
	}
	
	void OnDestroy()
	{
		DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
	}
	
	//Checks the particle settings.
	private void CheckParticleSettings()
	{
		// The break makes the first passing entry win, so earlier entries take priority.
		for (int i = 0; i < particleSystemClassParameters.Length; i++) 
		{
			if(DevicePerformance.Instance.ClassSlowerEqual(particleSystemClassParameters[i].devicePerformance) && !Single.IsNaN(particleSystemClassParameters[i].maxParticles) && particleSystemClassParameters[i].maxParticles != -1)
			{
				particles.maxParticles = particleSystemClassParameters[i].maxParticles;
				break;
			}
		}
	}
}
