using System.Collections.Generic;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	/// <summary>
	/// A driver's way along its route, handed out point by point: the points of the current lane, then the lane
	/// chosen at its end (nextCrossroadDirection, an index into GetNextGroups; -1 while not chosen), with the
	/// crossroads' lights and occupancy.
	/// </summary>
	public abstract class RouteWrapperBase : MonoBehaviour
	{
		public TrafficCrossing lastCrossing;
		public int currentGroupOnPath;
		public int nextCrossroadDirection = -1;

		public abstract void SetTriggeredStartEvent();

		public abstract TrafficPointData GetCurrentPoint();

		public abstract TrafficPointData GetNextPoint();

		public abstract bool HasNextPoint();

		public abstract bool HasNextGroup();

		public abstract bool HasGreenLight();

		public abstract List<GroupConnection> GetNextGroups();

		/// <summary>
		/// Chooses the lane to take at the end of this one, sets nextCrossroadDirection to it and returns it.
		/// </summary>
		public abstract int GetNextCrossroadDirection(List<GroupConnection> nextGroups);

		public abstract Traffic_v2.Direction GetCrossroadDirection(CrossroadSide outgoingSide);

		/// <summary>
		/// The driver has reached a lane belonging to crossing (null: none): it has left the crossroad before.
		/// </summary>
		public abstract void RemoveFromCrossroad(TrafficCrossing crossing);

		public abstract void NoticeRoadEnd();

		public abstract void OnDisableVehicle();
	}
}
