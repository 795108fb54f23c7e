/*
 * Drives exhaust particle emission and opacity from engine rpm, boosted while throttle is applied.
 */
using UnityEngine;

public class ExhaustParticleController : MonoBehaviour
{
	public ParticleSystem particle;
	public Drivetrain drivetrain;
	private float newIntensity;
	private float intensity = 0.2f;
	
	private float Intensity
	{	
		get { return intensity; }
		set
		{
			// The clamp keeps the emission rate between 1.4 and 14.
			intensity = Mathf.Clamp(value, 0.1f, 1f);
			if (particle != null)
			{
				particle.emissionRate = 14f * intensity;
				Color c = particle.startColor;
				c.a = intensity;
				particle.startColor = c;
			}
		}
	}

	void Start()
	{
		Intensity = 0.1f;
	}
	
	void Update()
	{
		if(drivetrain != null)
		{						
			// For example, rpm 3000 at maxPowerRPM 6000 gives 0.6; with throttle this becomes 1.5,
			// clamped to 1.
			newIntensity = (drivetrain.rpm / drivetrain.maxPowerRPM) * 1.2f;
			
			if(PlayerInput.Instance.Throttle != 0)
			{
				newIntensity *= 2.5f;
			}
			
			// Changes under 0.05 are ignored.
			if(Mathf.Abs(Intensity - newIntensity) > 0.05f)
			{
				Intensity = newIntensity;
			}
		}
	}
}
