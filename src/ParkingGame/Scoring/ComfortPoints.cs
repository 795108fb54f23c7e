using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Scoring
{
	/// <summary>
	/// The comfort score of a driving level: points won and lost for keeping or breaking the traffic rules, with
	/// the tunables of those rules, and the bus timetable: the time of the next stop and its stop scene.
	/// </summary>
	public class ComfortPoints : MonoBehaviour
	{
		public enum ComfortPointsType
		{
			Blinkers,
			Crossroad,
			Braking,
			Seatbelt,
			HeadLights,
			Speed,
			DoubleLine,
			Doors,
			Waypoint,
			Sign
		}

		static ComfortPoints instance;

		public bool trackBraking = true;
		public bool contantCurveTimeCalculate;
		/// <summary>Above this speed (km/h) braking counts; brakeTimeAllowed gives the seconds allowed by speed.</summary>
		public float safeBrakingSpeed = 20f;
		public AnimationCurve brakeTimeAllowed = AnimationCurve.Linear(20f, 4f, 100f, 1.5f);
		public float nextPenalityTimeForBrake = 3f;
		public float nextPenalityTimeForSeatbelt = 10f;
		public float nextPenalityTimeForHeadlights = 10f;
		public float defaultSpeedLimit = 50f;
		public float allowedSpeedExced = 5f;
		public float allowedTimeForExceededSpeed = 2f;
		public float nextPenalityTimeForSpeed = 5f;
		public float nextRewardTimeForSpeed = 10f;
		public float nextPenalityTimeForDoubleLine = 3f;
		/// <summary>Seconds between bus stops, and how long a stop's scene lasts.</summary>
		public float busStopInterval = 60f;
		public float busStopSceneTime = 3f;

		public float currentPoints;

		public static ComfortPoints Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<ComfortPoints>();
					if (instance == null)
					{
						instance = new GameObject("ComfortPoints").AddComponent<ComfortPoints>();
					}
				}
				return instance;
			}
		}

		/// <summary>How much of the allowed braking time the current braking has used, 0 to 1.</summary>
		public float CurrentBrakingValue { get; set; }

		public float NextBusStopTime { get; private set; }

		public bool InBusStopScene { get; private set; }

		void Start()
		{
			NextBusStopTime = busStopInterval;
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameRestart += () =>
				{
					currentPoints = 0f;
					NextBusStopTime = busStopInterval;
				};
			}
		}

		public void IncreasePoints(ComfortPointsType type, float amount = 1f)
		{
			currentPoints += amount;
		}

		public void DecreasePoints(ComfortPointsType type, float amount = 1f)
		{
			currentPoints -= amount;
		}

		/// <summary>
		/// Plays the stop's scene and sets the time of the next stop.
		/// </summary>
		public void StartBussStopCutscene()
		{
			InBusStopScene = true;
			NextBusStopTime = (GameManager.Instance != null ? GameManager.Instance.ElapsedTime : 0f) + busStopInterval;
			Invoke("EndBusStopScene", busStopSceneTime);
		}

		void EndBusStopScene()
		{
			InBusStopScene = false;
		}
	}
}
