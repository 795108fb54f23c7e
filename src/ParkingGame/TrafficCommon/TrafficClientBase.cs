using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	/// <summary>
	/// Something that drives along the traffic lanes: where it is, whether it brakes, and where it stands with
	/// the next crossroad.
	/// </summary>
	public class TrafficClientBase : MonoBehaviour
	{
		/// <summary>How far before an obstacle or a stop line the front of the car stops.</summary>
		public float frontStopOffset = 4f;

		public Transform CarTransform { get; private set; }

		public Vector3 CarPosition { get; set; }

		public bool Braking { get; set; }

		public bool WaitingOnCrossroad { get; set; }

		public bool OnCrossroad { get; set; }

		public Traffic_v2.Direction CarTurnDirection { get; set; }

		protected virtual void Awake()
		{
			CarTransform = transform;
			CarPosition = transform.position;
		}
	}
}
