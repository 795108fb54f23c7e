using System;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// A lane point as the drivers read it: where it is, how the lane reaches it from the point before, and
	/// which lane and crossroad it belongs to.
	/// </summary>
	public class TrafficPointData
	{
		public Vector3 position;
		public Vector3 cachedGlobalPosition;
		public Vector3 cachedGlobalRotation;
		public TransitionType transitionType;
		public Vector3 curvePoint1;
		public Vector3 curvePoint2;
		public float transitionLength;
		public int groupId;
		public int pointId;
		public bool newGroup;
		public TrafficCrossing crossing;

		/// <summary>
		/// The same point reached from another lane over a connection, with the connection's transition.
		/// </summary>
		public TrafficPointData EnteredBy(GroupConnection connection, Vector3 from)
		{
			var entered = (TrafficPointData)MemberwiseClone();
			entered.transitionType = connection.transitionType;
			entered.curvePoint1 = connection.curvePoint;
			entered.curvePoint2 = connection.curvePoint2;
			entered.transitionLength = connection.transitionLength > 0f ? connection.transitionLength : Vector3.Distance(from, cachedGlobalPosition);
			return entered;
		}
	}

	/// <summary>A point's link to the next or the previous point of its lane, with the way between them.</summary>
	[Serializable]
	public class Connection
	{
		public TrafficPoint point;
		public TransitionType transitionType = TransitionType.Linear;
		public Vector3 curvePoint1;
		public Vector3 curvePoint2;
	}
}
