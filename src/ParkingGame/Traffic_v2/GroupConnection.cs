/*
 * Serializable link from one traffic line group to another, holding the direction, the transition
 * shape and its curve points; only the four-argument constructor sets a transition type other than
 * Linear.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	[System.Serializable]
    public class GroupConnection
    {
		public TransitionType transitionType;
		public Vector3 curvePoint;
		/// <summary>
		/// No constructor here sets curvePoint2 or transitionLength, so they stay zero unless
		/// assigned directly or by serialization.
		/// </summary>
		public Vector3 curvePoint2;
		public TrafficLineGroup group;
		public Direction direction;
		public float transitionLength;

		public GroupConnection(TrafficLineGroup group, Direction direction)
		{
			this.group = group;
			this.direction = direction;

			// This constructor and the next one default to a straight, linear transition.
			this.transitionType = TransitionType.Linear;
		}

		public GroupConnection(TrafficLineGroup group, Direction direction, Vector3 curvePoint)
		{
			this.group = group;
			this.direction = direction;

			this.transitionType = TransitionType.Linear;
			this.curvePoint = curvePoint;
		}

		public GroupConnection(TrafficLineGroup group, Direction direction, TransitionType transitionType, Vector3 curvePoint)
		{
			this.group = group;
			this.direction = direction;

			this.transitionType = transitionType;
			this.curvePoint = curvePoint;
		}

	}
}
