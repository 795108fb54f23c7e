using System;
using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// Judges the player's crashes: hitting an obstacle at breakingSpeed or faster breaks the vehicle, a cruel
	/// crash ends the level. Either raises ShouldGameEnd.
	/// </summary>
	public class CrashHandling : MonoBehaviour
	{
		public enum CrashHandlingResult
		{
			EndLevel,
			BrokenVehicle
		}

		public enum CrashContext
		{
			CruelCrash
		}

		public static CrashHandling Instance { get; private set; }

		public event Action<CrashHandlingResult> ShouldGameEnd;

		/// <summary>Relative speed, in metres a second, from which a collision breaks the vehicle.</summary>
		public float breakingSpeed = 5f;

		void Awake()
		{
			Instance = this;
		}

		public void HandleCrash(CrashContext context)
		{
			EndGame(CrashHandlingResult.EndLevel);
		}

		public void HandleCollision(Collision collision)
		{
			if (collision.relativeVelocity.magnitude >= breakingSpeed)
			{
				EndGame(CrashHandlingResult.BrokenVehicle);
			}
		}

		void EndGame(CrashHandlingResult result)
		{
			if (ShouldGameEnd != null)
			{
				ShouldGameEnd(result);
			}
		}
	}
}
