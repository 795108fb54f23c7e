using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.TrafficCommon;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// A car's way through the level: the lanes it takes (by their GUIDs), how it chooses at crossroads, what it
	/// does at the end, whether it waits for a trigger, and where its cars appear.
	/// </summary>
	[Serializable]
	public class TrafficRoute
	{
		public RouteType RouteType;
		public RoadEndAction RoadEndAction;
		public bool Triggered;
		public List<string> GroupsGUIDS = new List<string>();
		public List<SpawnPoint> SpawnPoints = new List<SpawnPoint>();
		[NonSerialized] public List<TrafficLineGroup> groups = new List<TrafficLineGroup>();
	}

	/// <summary>
	/// A place a car appears: a point of its route's first lane, and the car it gets.
	/// </summary>
	[Serializable]
	public class SpawnPoint
	{
		public int RouteId;
		public int PointId;
		public SpawnType SpawnType;
		public PreferedVehicle PreferedVehicle;
		public TrafficVehicleType VehicleType;
		[NonSerialized] public TrafficPointData data;
	}

	/// <summary>
	/// The level's routes. CacheRoutes reads the lanes of the scene into the given list (a lane's groupId is its
	/// index there) and ties the routes and their spawn points to them.
	/// </summary>
	public class TrafficRouteContainer : MonoBehaviour
	{
		public List<TrafficRoute> routes = new List<TrafficRoute>();

		public void CacheRoutes(List<TrafficLineGroup> groups)
		{
			groups.Clear();
			groups.AddRange(FindObjectsOfType<TrafficLineGroup>());
			for (int i = 0; i < groups.Count; i++)
			{
				groups[i].CachePoints(i);
			}
			for (int r = 0; r < routes.Count; r++)
			{
				routes[r].groups = routes[r].GroupsGUIDS.Select(id => groups.FirstOrDefault(g => g.GUID == id)).Where(g => g != null).ToList();
				foreach (SpawnPoint point in routes[r].SpawnPoints)
				{
					point.RouteId = r;
					List<TrafficPointData> firstLane = routes[r].groups.Count > 0 ? routes[r].groups[0].points : null;
					point.data = firstLane != null && point.PointId < firstLane.Count ? firstLane[point.PointId] : null;
				}
			}
		}

		/// <summary>
		/// The level's lanes as TrafficManager holds them; read from the scene when nothing has read them yet.
		/// </summary>
		public static List<TrafficLineGroup> LevelGroups()
		{
			TrafficManager manager = TrafficManager.Instance;
			if (manager == null)
			{
				return new List<TrafficLineGroup>();
			}
			TrafficRouteContainer container = FindObjectOfType<TrafficRouteContainer>();
			if (manager.trafficGroups.Count == 0 && container != null)
			{
				container.CacheRoutes(manager.trafficGroups);
			}
			return manager.trafficGroups;
		}
	}
}
