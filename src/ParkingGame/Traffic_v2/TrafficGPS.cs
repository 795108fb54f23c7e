/*
 * Every updateInterval seconds, Update rebuilds the GPS route, looking only at Traffic-type lanes
 * and ignoring pavements. It takes the point nearest the vehicle and the point nearest the
 * destination, and FindPath searches breadth first along the lanes' NextGroups connections. It
 * then flattens the chain of lanes into point positions. The list is replaced, and onPatchChanged
 * raised, only when the positions differ from the previous list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// The player's GPS: every updateInterval seconds it finds the traffic point nearest the player's vehicle
	/// (ClosestPoint, on StartGroup) and the shortest way along the lanes from there to the lane point nearest
	/// the destination; pathPointsPositions holds that way's points, and onPatchChanged tells when it changes.
	/// </summary>
	public class TrafficGPS : MonoBehaviour
	{
		static TrafficGPS instance;

		public Transform destination;
		public MRMap Minimap;
		public float updateInterval = 0.5f;
		public List<Vector3> pathPointsPositions = new List<Vector3>();

		public event Action onPatchChanged;

		float nextUpdate;

		public static TrafficGPS Instance
		{
			get
			{
				// The instance is found once with FindObjectOfType and cached after that.
				if (instance == null)
				{
					instance = FindObjectOfType<TrafficGPS>();
				}
				return instance;
			}
		}

		public bool isPlayerOnCrossroad { get; set; }

		public TrafficPointData ClosestPoint { get; private set; }

		public TrafficLineGroup StartGroup { get; private set; }

		void Update()
		{
			// With updateInterval 0.5, an update at Time.time 3.2 sets the next one for 3.7.
			// Frames with no game manager or no vehicle do nothing and do not push the time on.
			if (Time.time < nextUpdate || GameManager.Instance == null || GameManager.Instance.Vehicle == null)
			{
				return;
			}
			nextUpdate = Time.time + updateInterval;
			List<TrafficLineGroup> groups = TrafficRouteContainer.LevelGroups().Where(g => g.pointType == PointType.Traffic).ToList();
			Vector3 player = GameManager.Instance.Vehicle.transform.position;
			ClosestPoint = Nearest(groups, player);
			// StartGroup is the first lane whose points contain the nearest point.
			StartGroup = ClosestPoint != null ? groups.First(g => g.points.Contains(ClosestPoint)) : null;
			// Without a destination or any traffic point, the route becomes empty.
			List<Vector3> path = destination != null && ClosestPoint != null ? FindPath(StartGroup, ClosestPoint, Nearest(groups, destination.position)) : new List<Vector3>();
			// SequenceEqual compares the positions element by element, so an unchanged route
			// raises no event.
			if (!path.SequenceEqual(pathPointsPositions))
			{
				pathPointsPositions = path;
				if (onPatchChanged != null)
				{
					onPatchChanged();
				}
			}
		}

		static TrafficPointData Nearest(List<TrafficLineGroup> groups, Vector3 position)
		{
			// Squared distance orders points the same way as distance, without a square root. The
			// result is null when there are no points.
			return groups.SelectMany(g => g.points).OrderBy(p => (p.cachedGlobalPosition - position).sqrMagnitude).FirstOrDefault();
		}

		// Breadth first over the lanes' connections, so the way crosses the fewest lanes.
		static List<Vector3> FindPath(TrafficLineGroup start, TrafficPointData from, TrafficPointData to)
		{
			var cameFrom = new Dictionary<TrafficLineGroup, TrafficLineGroup> { { start, null } };
			var queue = new Queue<TrafficLineGroup>();
			queue.Enqueue(start);
			TrafficLineGroup goal = null;
			while (queue.Count > 0 && goal == null)
			{
				TrafficLineGroup group = queue.Dequeue();
				// A lane holding the target ends the search, except on the starting lane, where
				// the target must not lie behind the start (its pointId must be at least from's).
				if (group.points.Contains(to) && (group != start || to.pointId >= from.pointId))
				{
					goal = group;
					break;
				}
				// cameFrom doubles as the visited set, so each lane is queued at most once, and it
				// records the lane it was reached from.
				foreach (GroupConnection next in group.NextGroups.Where(c => c.group != null && !cameFrom.ContainsKey(c.group)))
				{
					cameFrom[next.group] = group;
					queue.Enqueue(next.group);
				}
			}
			var lanes = new List<TrafficLineGroup>();
			// Walking back from the goal builds the lanes in order. With no goal the loop never
			// runs and the route is empty.
			for (TrafficLineGroup g = goal; g != null; g = cameFrom[g])
			{
				lanes.Insert(0, g);
			}
			var path = new List<Vector3>();
			foreach (TrafficLineGroup lane in lanes)
			{
				// pointId is used as an index into points. For example, starting at pointId 3 and
				// ending at pointId 2 on another lane gives points 3 to the end of the first lane,
				// whole middle lanes, then points 0 to 2 of the last lane.
				int first = lane == start ? from.pointId : 0, last = lane == goal ? to.pointId : lane.points.Count - 1;
				path.AddRange(lane.points.Skip(first).Take(last - first + 1).Select(p => p.cachedGlobalPosition));
			}
			return path;
		}
	}
}
