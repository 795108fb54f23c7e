using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// A lane: the TrafficPoints whose group it is, in the order of their connections, the lanes it leads to,
	/// its speed limit in km/h and, for lanes at a crossroad, the crossroad and its sides the lane comes in and
	/// goes out by.
	/// </summary>
	public class TrafficLineGroup : MonoBehaviour
	{
		public string GUID = string.Empty;
		public PointType pointType = PointType.Traffic;
		public float maxAllowedSpeed = 50f;
		public TrafficCrossing crossing;
		public CrossroadSide incomingSide;
		public CrossroadSide outgoingSide;
		public List<GroupConnection> NextGroups = new List<GroupConnection>();
		public bool Disabled;

		[System.NonSerialized] public List<TrafficPointData> points = new List<TrafficPointData>();

		public int ObjectsOnGroup { get; set; }

		public bool CachedForOptional { get; set; }

		/// <summary>
		/// Reads the lane's points, from the one without a previous point along the next connections.
		/// </summary>
		internal void CachePoints(int groupId)
		{
			if (string.IsNullOrEmpty(GUID))
			{
				GUID = name;
			}
			List<TrafficPoint> mine = FindObjectsOfType<TrafficPoint>().Where(p => p.group == this).ToList();
			points = new List<TrafficPointData>();
			TrafficPoint point = mine.FirstOrDefault(p => p.prevConnection == null || p.prevConnection.point == null);
			Connection arrival = null;
			while (point != null && points.Count < mine.Count)
			{
				Vector3 position = point.transform.position;
				points.Add(new TrafficPointData
				{
					position = position,
					cachedGlobalPosition = position,
					cachedGlobalRotation = point.transform.eulerAngles,
					transitionType = arrival != null ? arrival.transitionType : TransitionType.Linear,
					curvePoint1 = arrival != null ? arrival.curvePoint1 : Vector3.zero,
					curvePoint2 = arrival != null ? arrival.curvePoint2 : Vector3.zero,
					transitionLength = points.Count > 0 ? Vector3.Distance(points[points.Count - 1].cachedGlobalPosition, position) : 0f,
					groupId = groupId,
					pointId = points.Count,
					newGroup = points.Count == 0,
					crossing = crossing
				});
				arrival = point.nextConnection;
				point = arrival != null ? arrival.point : null;
			}
		}
	}
}
