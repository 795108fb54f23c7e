using UnityEngine;

/// <summary>
/// The airplane: its speed, shared for the effects that follow it.
/// </summary>
public class FlyScript : MonoBehaviour
{
	public static float speedAirPlane;

	void FixedUpdate()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		speedAirPlane = body != null ? body.velocity.magnitude : 0f;
	}
}
