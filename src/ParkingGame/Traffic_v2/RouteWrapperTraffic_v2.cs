/*
 * Each traffic car tracks its place as a lane (group) and an index into that lane's points.
 * GetNextPoint steps along the lane, and at the lane's end it moves to the chosen connected lane.
 * While doing so it keeps each lane's ObjectsOnGroup count current and enters any crossing the new
 * lane belongs to. The chosen next lane is stored in nextCrossroadDirection, so HasGreenLight and
 * GetNextPoint act on the same lane until the car takes it. InitRoute has to run first, because it
 * sets the car, route, lane and start index that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.TrafficCommon;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// A traffic car's route: a predefined route takes its listed lanes in turn; an intelligent one chooses a
	/// random open lane at each lane's end. Entering a crossroad's lane needs the crossroad's green light for the
	/// side it comes in by (or a right turn, where turning right on red is allowed); a car that has to wait is
	/// told when the light turns green. At the route's end onPathEnd is raised.
	/// </summary>
	public class RouteWrapperTraffic_v2 : RouteWrapperBase
	{
		TrafficCarBehaviour car;
		TrafficRoute route;
		TrafficLineGroup group;
		int pointIndex;

		public event Action<TrafficCarBehaviour, TrafficRoute, SpawnPoint> onPathEnd;

		public SpawnPoint StartingSpawnPoint { get; private set; }

		public TrafficLineGroup GetCurrentGroup()
		{
			return group;
		}

		public void InitRoute(SpawnPoint spawnPoint, TrafficRoute trafficRoute)
		{
			car = GetComponent<TrafficCarBehaviour>();
			StartingSpawnPoint = spawnPoint;
			route = trafficRoute;
			// The route restarts at its first listed lane, and this car is counted on that lane.
			currentGroupOnPath = 0;
			if (group != null && car.Initialized)
			{
				// A looping car leaves its last lane for the first.
				group.ObjectsOnGroup = Mathf.Max(0, group.ObjectsOnGroup - 1);
			}
			group = route.groups[0];
			group.ObjectsOnGroup++;
			// PointId is used as an index into the first lane's points, so the car starts partway
			// along the lane.
			pointIndex = spawnPoint.PointId;
			// -1 means no next lane has been chosen yet.
			nextCrossroadDirection = -1;
		}

		public override void SetTriggeredStartEvent()
		{
			TrafficManager.Instance.GroupTriggered += HandleGroupTriggered;
		}

		void HandleGroupTriggered(int groupId)
		{
			// Only a trigger for the group of the route's first point counts. The handler removes
			// itself, so one subscription sets Triggered at most once.
			if (route != null && route.groups.Count > 0 && route.groups[0].points.Count > 0 && route.groups[0].points[0].groupId == groupId)
			{
				TrafficManager.Instance.GroupTriggered -= HandleGroupTriggered;
				car.Triggered = true;
			}
		}

		public override TrafficPointData GetCurrentPoint()
		{
			return group.points[pointIndex];
		}

		public override bool HasNextPoint()
		{
			// For a lane of 7 points, index 5 has a next point and index 6 does not.
			return pointIndex + 1 < group.points.Count;
		}

		public override bool HasNextGroup()
		{
			return GetNextGroups().Count > 0;
		}

		public override List<GroupConnection> GetNextGroups()
		{
			// A predefined route goes to its next listed lane, counted by currentGroupOnPath. It
			// uses the existing connection to that lane, or a Direction.None connection when the
			// two lanes are not linked, so a listed lane is always offered. Any other route type
			// offers every connected lane that is not disabled.
			if (route.RouteType == RouteType.Predefined)
			{
				if (currentGroupOnPath + 1 >= route.groups.Count)
				{
					return new List<GroupConnection>();
				}
				TrafficLineGroup next = route.groups[currentGroupOnPath + 1];
				return new List<GroupConnection> { group.NextGroups.FirstOrDefault(c => c.group == next) ?? new GroupConnection(next, Direction.None) };
			}
			return group.NextGroups.Where(c => c.group != null && !c.group.Disabled).ToList();
		}

		public override int GetNextCrossroadDirection(List<GroupConnection> nextGroups)
		{
			// The random pick is stored, so later calls to ChosenConnection keep the same lane.
			nextCrossroadDirection = nextGroups.Count > 0 ? UnityEngine.Random.Range(0, nextGroups.Count) : -1;
			return nextCrossroadDirection;
		}

		public override Direction GetCrossroadDirection(CrossroadSide outgoingSide)
		{
			// Sides are numbered 0 to 3, and adding 4 keeps the difference non-negative before %
			// 4. For example, incoming side 3 and outgoing side 0 give (0 - 3 + 4) % 4 = 1, which
			// is Right. The same side gives 0, which is Back.
			switch (((int)outgoingSide - (int)group.incomingSide + 4) % 4)
			{
				case 1:
					return Direction.Right;
				case 2:
					return Direction.Straight;
				case 3:
					return Direction.Left;
				default:
					return Direction.Back;
			}
		}

		/// <summary>
		/// This reuses the stored choice while it still indexes the list, and otherwise picks
		/// again. It returns null when no lane follows.
		/// </summary>
		GroupConnection ChosenConnection()
		{
			List<GroupConnection> next = GetNextGroups();
			if (next.Count == 0)
			{
				return null;
			}
			if (nextCrossroadDirection < 0 || nextCrossroadDirection >= next.Count)
			{
				GetNextCrossroadDirection(next);
			}
			return next[nextCrossroadDirection];
		}

		public override bool HasGreenLight()
		{
			GroupConnection connection = ChosenConnection();
			TrafficCrossing crossing = connection != null ? connection.group.crossing : null;
			// The car may go when no crossing lies ahead, when the next lane belongs to the
			// crossing it is already on, or when that crossing is always green.
			if (crossing == null || crossing == group.crossing || crossing.AllwaysGreen)
			{
				return true;
			}
			CrossroadSide side = connection.group.incomingSide;
			bool rightOnRed = TrafficManager.Instance.allowsGoRightOnRed && GetCrossroadDirection(connection.group.outgoingSide) == Direction.Right;
			// The light is read at the index of the next lane's incoming side.
			if (crossing.lightsStates[(int)side] == TrafficCrossing.LightState.Green || rightOnRed)
			{
				return true;
			}
			// A car that must wait is flagged and registered with the crossing, and false tells
			// the caller not to advance.
			car.WaitingOnCrossroad = true;
			crossing.WaitForGreen(car, side);
			return false;
		}

		public override TrafficPointData GetNextPoint()
		{
			if (HasNextPoint())
			{
				pointIndex++;
				return group.points[pointIndex];
			}
			GroupConnection connection = ChosenConnection();
			if (connection == null)
			{
				return null;
			}
			// The last point's position on the old lane is handed to EnteredBy for the first point
			// of the new lane.
			Vector3 from = group.points[pointIndex].cachedGlobalPosition;
			// Clearing the choice makes the next lane's end pick again.
			nextCrossroadDirection = -1;
			// The count on the lane being left is decremented, clamped so it never goes below
			// zero.
			group.ObjectsOnGroup = Mathf.Max(0, group.ObjectsOnGroup - 1);
			group = connection.group;
			group.ObjectsOnGroup++;
			// This counter is what a predefined route uses to find its next listed lane.
			currentGroupOnPath++;
			pointIndex = 0;
			if (group.crossing != null)
			{
				car.OnCrossroad = true;
				group.crossing.Enter(car);
				lastCrossing = group.crossing;
			}
			return group.points[0].EnteredBy(connection, from);
		}

		public override void RemoveFromCrossroad(TrafficCrossing crossing)
		{
			// The recorded crossing is left only when a different one is given. Passing the same
			// crossing, or having none recorded, changes nothing.
			if (lastCrossing != null && lastCrossing != crossing)
			{
				lastCrossing.Leave(car);
				car.OnCrossroad = false;
				lastCrossing = crossing;
			}
		}

		public override void NoticeRoadEnd()
		{
			if (onPathEnd != null)
			{
				onPathEnd(car, route, StartingSpawnPoint);
			}
		}

		public override void OnDisableVehicle()
		{
			// A disabled car leaves any crossing it was on, forgets it, and drops its trigger
			// handler if a TrafficManager still exists.
			if (lastCrossing != null)
			{
				lastCrossing.Leave(car);
			}
			lastCrossing = null;
			if (TrafficManager.Instance != null)
			{
				TrafficManager.Instance.GroupTriggered -= HandleGroupTriggered;
			}
		}
	}
}
