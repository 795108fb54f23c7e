using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public enum SignState
	{
		Idle,
		PlayerInZone
	}

	/// <summary>
	/// A traffic sign's zone (its trigger collider) and its end line (endLine, facing the way through). The
	/// player's vehicle in the zone sets PlayerInZone; crossing the end line that way calls OnEndLineEnter. A
	/// traffic car that checks for signs is made to stop at it.
	/// </summary>
	public class Sign : MonoBehaviour
	{
		public SignState state;
		public Transform endLine;

		float lastSide;

		void OnTriggerEnter(Collider other)
		{
			if (GameManager.IsPlayerVehicle(other))
			{
				state = SignState.PlayerInZone;
				lastSide = Side();
				return;
			}
			TrafficCarBehaviour car = other.GetComponentInParent<TrafficCarBehaviour>();
			if (car != null && car.CheckForSign)
			{
				car.CheckForSign = false;
				car.Sign = true;
				car.SignTime = 0f;
			}
		}

		void OnTriggerExit(Collider other)
		{
			if (GameManager.IsPlayerVehicle(other))
			{
				state = SignState.Idle;
			}
		}

		void Update()
		{
			if (state != SignState.PlayerInZone || endLine == null)
			{
				return;
			}
			float side = Side();
			if (lastSide < 0f && side >= 0f)
			{
				OnEndLineEnter();
			}
			lastSide = side;
		}

		float Side()
		{
			return endLine == null ? 0f : Vector3.Dot(GameManager.Instance.Vehicle.transform.position - endLine.position, endLine.forward);
		}

		public virtual void OnEndLineEnter()
		{
			state = SignState.Idle;
		}
	}
}
