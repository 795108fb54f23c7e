/*
 * Pedestrians are placed when the vehicle loads, through a handler subscribed in Start and removed
 * in OnDestroy. The pavement points come from level groups that are pavements and not disabled,
 * and they are shuffled. One pedestrian is placed per point, up to maxPedestrians. Pedestrians
 * spawned earlier are reused by index, and only missing ones are instantiated, as children of this
 * manager. DisablePedestrian restarts a pedestrian on a random pavement point, or deactivates it
 * when there are none.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// Puts pedestrians on the pavements: when the vehicle is loaded, copies of pedestrianTemplate start on
	/// random pavement points, up to maxPedestrians; a pedestrian that leaves the pavements out of view is put
	/// back on another point.
	/// </summary>
	public class PedestrianManager : MonoBehaviour
	{
		public static PedestrianManager Instance { get; private set; }

		public PedestrianBehaviour pedestrianTemplate;
		public int maxPedestrians = 10;

		readonly List<PedestrianBehaviour> pedestrians = new List<PedestrianBehaviour>();

		public List<TrafficLineGroup> TrafficGroups
		{
			get { return TrafficRouteContainer.LevelGroups(); }
		}

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.VehicleLoaded += SpawnPedestrians;
			}
		}

		void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.VehicleLoaded -= SpawnPedestrians;
			}
		}

		List<TrafficPointData> PavementPoints()
		{
			return TrafficGroups.Where(g => g.pointType == PointType.Pavement && !g.Disabled).SelectMany(g => g.points).ToList();
		}

		void SpawnPedestrians()
		{
			List<TrafficPointData> points = ParkingGame.Traffic_v2.TrafficUtils.ShuffleList(PavementPoints());
			// With 4 points and maxPedestrians 10, four are placed. Any pedestrians in the list
			// beyond that count are left as they were.
			for (int i = 0; i < points.Count && i < maxPedestrians; i++)
			{
				PedestrianBehaviour pedestrian = i < pedestrians.Count ? pedestrians[i] : Spawn();
				// A pedestrian that is already running is disabled before it is initialised on its
				// new point.
				if (pedestrian.Initialized)
				{
					pedestrian.DisablePedestrian();
				}
				pedestrian.gameObject.SetActive(true);
				pedestrian.Init(points[i]);
			}
		}

		PedestrianBehaviour Spawn()
		{
			PedestrianBehaviour pedestrian = Instantiate(pedestrianTemplate, transform);
			pedestrians.Add(pedestrian);
			return pedestrian;
		}

		public void DisablePedestrian(PedestrianBehaviour pedestrian)
		{
			pedestrian.DisablePedestrian();
			List<TrafficPointData> points = PavementPoints();
			if (points.Count > 0)
			{
				// The random point can be the same one the pedestrian has just left.
				pedestrian.Init(points[Random.Range(0, points.Count)]);
			}
			else
			{
				pedestrian.gameObject.SetActive(false);
			}
		}
	}
}
