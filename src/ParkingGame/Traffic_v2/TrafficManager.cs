/*
 * Runs pooled traffic cars on routes found in the loaded level. After application setup it builds
 * pool sizes for each device performance class. On the first vehicle load it collects spawn
 * points, creates the pool and spawns cars; later loads only respawn. Certain points are filled at
 * once, and optional points near the player are filled at once and then by a coroutine that keeps
 * scanning a ring around the player, while a second coroutine returns far, unseen optional cars to
 * the pool. Cars move between the idle dictionary and activeTrafficCars through SpawnVehicle,
 * DisableVehicle and UpdateVehicleStatus, and restarts, reloads and finishes stop the coroutines
 * and disable all cars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2.GameStateRecording;
using ParkingGame.Traffic_v2.Pool;
using ParkingGame.TrafficCommon;
using Performance;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// Main logic manager for traffic
	/// </summary>
	public class TrafficManager : MonoBehaviour
	{
		#region FIELDS

		private static TrafficManager _instance;
		/// <summary>
		/// Finds the scene instance on first access and caches it; returns null when the scene has
		/// none.
		/// </summary>
		public static TrafficManager Instance
		{
			get
			{
				if (_instance == null) _instance = FindObjectOfType<TrafficManager>();
				return _instance;
			}
		}
		/// <summary>
		/// Sum of the three light phase durations, set in Awake; with the defaults 10 + 4 + 2 = 16
		/// seconds. It stays 0 when enabledNewTraffic is false, since Awake returns before setting
		/// it.
		/// </summary>
		public float TotalLightsTimeCycle { get; private set; }
		/// <summary>
		/// When false, Awake returns before subscribing to anything, so no pool is built and no
		/// cars are spawned.
		/// </summary>
		public bool enabledNewTraffic = false;
		public bool spawnCarsInView = false;
		public AudioClip[] carHorn;
		/// <summary>
		/// When true, CollectSpawnPoints turns the interior points of every Traffic group into
		/// optional spawn points on generated routes that despawn at their end.
		/// </summary>
		public bool makeAllPointsOptional = false;
		[HideInInspector] public TrafficRouteContainer trafficRoute;
		[NonSerialized] public List<TrafficLineGroup> trafficGroups = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficVehiclePoolData> vehicleData = new List<TrafficVehiclePoolData>();
		private DisabledFunctionalityParams _localTrafficParams;
		/// <summary>
		/// Idle cars keyed by the int value of their TrafficVehicleType. A car is taken out when
		/// spawned and put back when disabled, so it sits either here or in activeTrafficCars.
		/// </summary>
		private Dictionary<int, List<TrafficCarBehaviour>> _vehiclesInstances = new Dictionary<int, List<TrafficCarBehaviour>>();
		[HideInInspector] public List<TrafficCarBehaviour> activeTrafficCars = new List<TrafficCarBehaviour>();
		public Action<int> GroupTriggered;
		/// <summary>
		/// Inner radius of the ring around the player where optional cars appear.
		/// spawnOptionalCarsRange is the ring's width, so the defaults give 100 to 150 units.
		/// </summary>
		public float spawnOptionalCarsFromDinstance = 100f;
		public float spawnOptionalCarsRange = 50f;
		public float spawnDistanceToOtherCars = 15f;
		public float despawnDistance = 200f;
		public bool allowsGoRightOnRed = true;

		/// <summary>
		/// Half-extents, in the local space of the player or a trailer, of a box that blocks nearby
		/// optional spawns. A point passes when it lies beyond either limit.
		/// </summary>
		public float minXSpawnDistance = 5f;
		public float minZSpawnDistance = 10f;

		/// <summary>
		/// Number of points or cars each coroutine examines before it yields a frame.
		/// </summary>
		public int checkPointsPerFrame = 5;
		/// <summary>
		/// Compared against the car count on a route's first group plus all of its next groups.
		/// </summary>
		public int maxCarsPerGroup = 3;
		public int maxActiveCars = 20;

		[Space]
		public float greenLightTime = 10f;
		public float yellowLightTime = 4f;
		public float allRedLightTime = 2f;

		public List<SpawnPoint> spawnPoints;
		#endregion
		#region UNITY METHODS
		private void Awake()
		{
			if (!enabledNewTraffic) return;
			ApplicationInitialization.InitializedEvent += Initialize;
			// Initialize runs now or when the event fires, so parameters are built whichever comes
			// first.
			if (ApplicationInitialization.IsInitialized) Initialize();
			GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
			TotalLightsTimeCycle = greenLightTime + yellowLightTime + allRedLightTime;
		}
		private void Initialize()
		{
			InitParams();
		}
		private void HandleLevelLoaded()
		{
			// Unsubscribes itself and below subscribes RespawnOnLevelLoaded, so the pool is built
			// only on the first vehicle load. The pool must exist before SpawnVehicles, which
			// takes cars from it.
			GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
			spawnPoints = CollectSpawnPoints();
			CreateVehiclesPool();
			if (spawnPoints.Count > 0) SpawnVehicles(spawnPoints);

			GameManager.Instance.VehicleLoaded += RespawnOnLevelLoaded;
			GameManager.Instance.GameRestart += HandleGameRestart;
			// HandleGameRestart is added to LevelDataReloaded before LevelDataReloaded, so cars
			// are pooled before the optional-route flags are cleared.
			GameManager.Instance.LevelDataReloaded += HandleGameRestart;
			GameManager.Instance.LevelDataReloaded += LevelDataReloaded;
			GameManager.Instance.GameFinished += HandleGameRestart;
		}

		private void HandleGameRestart()
		{
			StopAllCoroutines();
			if (activeTrafficCars.Count > 0) DisableAllVehicles();
		}

		private void LevelDataReloaded()
		{
			for (int i = 0; i < trafficGroups.Count; i++)
			{
				// Clearing the flag lets the next CollectSpawnPoints build an optional route for
				// this group again.
				trafficGroups[i].CachedForOptional = false;
			}
		}

		private void OnDestroy()
		{
			ApplicationInitialization.InitializedEvent -= Initialize;
			if (GameManager.Instance != null)
			{
				GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
				GameManager.Instance.VehicleLoaded -= RespawnOnLevelLoaded;
				GameManager.Instance.GameRestart -= HandleGameRestart;
				GameManager.Instance.GameFinished -= HandleGameRestart;
				GameManager.Instance.LevelDataReloaded -= HandleGameRestart;
				GameManager.Instance.LevelDataReloaded -= LevelDataReloaded;
			}
			StopAllCoroutines();
		}

		private void RespawnOnLevelLoaded()
		{
			spawnPoints = CollectSpawnPoints();
			if (spawnPoints.Count > 0)
			{
				SpawnVehicles(spawnPoints);
			}
		}
		private List<SpawnPoint> CollectSpawnPoints()
		{
			List<SpawnPoint> points = new List<SpawnPoint>();
			// The container is looked up on each call. Without one the list stays empty and
			// nothing spawns.
			trafficRoute = FindObjectOfType<TrafficRouteContainer>();
			if (trafficRoute != null)
			{
				// CacheRoutes is given trafficGroups, which the optional-route loop below reads.
				trafficRoute.CacheRoutes(trafficGroups);
				for (int i = 0; i < trafficRoute.routes.Count; i++)
				{
					points.AddRange(trafficRoute.routes[i].SpawnPoints);
				}

				if (makeAllPointsOptional)
				{
					for (int x = 0; x < trafficGroups.Count; x++)
					{
						if (trafficGroups[x].pointType != PointType.Traffic) continue;
						if (trafficGroups[x].CachedForOptional) continue;
						// This local shares the field's name, so the field is reached as
						// this.trafficRoute below. The new route holds only this group and
						// despawns at its end.
						TrafficRoute trafficRoute = new TrafficRoute();
						trafficRoute.RouteType = RouteType.Inteligent;
						trafficRoute.RoadEndAction = RoadEndAction.Despawn;
						trafficRoute.Triggered = false;
						trafficRoute.groups.Add(trafficGroups[x]);
						trafficRoute.GroupsGUIDS.Add(trafficGroups[x].GUID);
						this.trafficRoute.routes.Add(trafficRoute);
						// The first and last points are skipped, so a group of 5 points yields
						// spawn points 1, 2 and 3.
						for (int y = 1; y < trafficGroups[x].points.Count - 1; y++)
						{
							SpawnPoint point = new SpawnPoint();
							point.data = trafficGroups[x].points[y];
							point.PointId = y;
							point.SpawnType = SpawnType.Optional;
							point.PreferedVehicle = PreferedVehicle.Random;
							// RouteId is the index of the route just appended; SpawnVehicle uses
							// it to find the route.
							point.RouteId = this.trafficRoute.routes.Count - 1;
							trafficRoute.SpawnPoints.Add(point);
						}
						points.AddRange(trafficRoute.SpawnPoints);
						// The flag stops a second route being added on re-collection. The route
						// already added is picked up by the loop over routes above.
						trafficGroups[x].CachedForOptional = true;
					}
				}
			}
			return points;
		}
		#endregion
		#region METHODS
		//------------------------VEHICLE INIT AND CONFIGURATION-----------------------------
		private void InitParams()
		{
			// Rebuilds the local fallback sizes from vehicleData: for each device performance
			// class, a map from vehicle type name to pool size as text. If one type lists a class
			// twice, the later entry wins.
			_localTrafficParams = new DisabledFunctionalityParams();
			Dictionary<DevicePerformanceClass, Dictionary<string, string>> classParams =
				new Dictionary<DevicePerformanceClass, Dictionary<string, string>>();

			for (int i = 0; i < vehicleData.Count; i++)
			{
				for (int j = 0; j < vehicleData[i].vehiclePool.Count; j++)
				{
					Dictionary<string, string> perfClassParams;
					if (!classParams.TryGetValue(vehicleData[i].vehiclePool[j].devicePerformance, out perfClassParams))
					{
						perfClassParams = new Dictionary<string, string>();
						classParams[vehicleData[i].vehiclePool[j].devicePerformance] = perfClassParams;
					}
					perfClassParams[vehicleData[i].vehicleType.ToString()] =
						vehicleData[i].vehiclePool[j].vehiclePoolSize.ToString();
				}
			}
			// The array is sized to the number of distinct classes and filled in dictionary
			// enumeration order.
			_localTrafficParams.classParams = new DisabledClassParam[classParams.Count];
			var perfClasses = classParams.GetEnumerator();

			int k = 0;
			while (perfClasses.MoveNext())
			{
				_localTrafficParams.classParams[k] = new DisabledClassParam(perfClasses.Current.Key, 
					perfClasses.Current.Value);
				k++;
			}

		}
		private Dictionary<TrafficVehicleType, int> GetVehiclePoolSizes()
		{
			// Refreshing the local params first makes the fallback reflect the current
			// vehicleData.
			InitParams();

			DisabledFunctionalityParams trafficParams =
				DevicePerformance.Instance.GetRemoteSettings(PerformanceFunctionality.TRAFFIC);
			DisabledClassParam trafficPerfParams;
			// Remote traffic settings win when they are present and define classes; otherwise the
			// locally built ones are used. A null result for the current class leaves
			// GetParameters to use the defaults.
			if (trafficParams != null && trafficParams.ClassDefined)
			{
				trafficPerfParams = DevicePerformance.Instance.GetValueForCurrentClass(trafficParams);
			}
			else
			{
				trafficPerfParams = DevicePerformance.Instance.GetValueForCurrentClass(_localTrafficParams);
			}

			return GetParameters(trafficPerfParams == null ? null : trafficPerfParams.parameters);
		}
		/// <summary>
		/// Converts name-to-size text into sizes per vehicle type. Keys match enum names ignoring
		/// case. An unparsable value falls back to the first matching vehicleData default. For
		/// example {"car0":"4"} gives Car0 = 4, while {"car0":"x"} gives Car0 its
		/// defaultVehiclePool. The result is never null.
		/// </summary>
		private Dictionary<TrafficVehicleType, int> GetParameters(Dictionary<string, string> parameters)
		{
			Dictionary<TrafficVehicleType, int> result = new Dictionary<TrafficVehicleType, int>();
			if (parameters != null && parameters.Count > 0)
			{
				var types = Enum.GetValues(typeof(TrafficVehicleType));
				foreach (object type in types)
				{
					TrafficVehicleType vehicleType = (TrafficVehicleType)type;
					var paramsIt = parameters.GetEnumerator();

					while (paramsIt.MoveNext())
					{
						KeyValuePair<string, string> paramPair = paramsIt.Current;
						if (string.Equals(paramPair.Key, vehicleType.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							int poolSize;
							if (Int32.TryParse(paramPair.Value, out poolSize))
							{
								result[vehicleType] = poolSize;
							}
							else
							{
								for (int j = 0; j < vehicleData.Count; j++)
								{
									if (vehicleData[j].vehicleType == vehicleType)
									{
										result[vehicleType] = vehicleData[j].defaultVehiclePool;
										break;
									}
								}
							}
						}
					}
				}
			}
			// Types in vehicleData that were not set above get their default pool size.
			for (int i = 0; i < vehicleData.Count; i++)
			{
				if (!result.ContainsKey(vehicleData[i].vehicleType))
				{
					result.Add(vehicleData[i].vehicleType, vehicleData[i].defaultVehiclePool);
				}
			}
			return result;
		}

		//returns poolsize considering current device performance
		private int GetPoolSizeForPerformance(TrafficVehiclePoolData vehicleData)
		{
			// Among the entries for which ClassSlowerEqual returns true, keeps the one with the
			// lowest devicePerformance value and returns its size. No matching entry, or an empty
			// list, returns 0.
			if (vehicleData.vehiclePool.Count > 0)
			{
				int resultId = -1;
				for (int i = 0; i < vehicleData.vehiclePool.Count; i++)
				{
					if (DevicePerformance.Instance.ClassSlowerEqual(vehicleData.vehiclePool[i].devicePerformance))
					{
						if (resultId == -1)
						{
							resultId = i;
						}
						else
						{
							if (vehicleData.vehiclePool[resultId].devicePerformance >
									vehicleData.vehiclePool[i].devicePerformance)
							{
								resultId = i;
							}
						}
					}
				}
				if (resultId != -1)
				{
					return vehicleData.vehiclePool[resultId].vehiclePoolSize;
				}
				else
				{
					return 0;
				}
			}
			return 0;
		}

		#region VehiclesPool

		private void CreateVehiclesPool()
		{
			// Each vehicleData entry gets the size for its type, so two entries sharing a type
			// both use that size and feed one pool list.
			Dictionary<TrafficVehicleType, int> vehiclePoolSizes = GetVehiclePoolSizes();
			if (vehiclePoolSizes == null) return;

			for (int i = 0; i < vehicleData.Count; i++)
			{
				int poolSize;
				if (vehiclePoolSizes.TryGetValue(vehicleData[i].vehicleType, out poolSize))
				{
					for (int j = 0; j < poolSize; j++)
					{
						// The suffix joins the entry and instance indexes; entry 1, instance 2
						// gives " 12".
						CreateVehicleInstnace(vehicleData[i], " " + i + j);
					}
				}
			}
		}

		private void CreateVehicleInstnace(TrafficVehiclePoolData trafficVehicleData, string suffix)
		{
			GameObject go = Instantiate(trafficVehicleData.vehiclePrefab);
			go.transform.parent = transform;
			List<TrafficCarBehaviour> carInstances;
			if (!_vehiclesInstances.TryGetValue((int)trafficVehicleData.vehicleType, out carInstances))
			{
				carInstances = new List<TrafficCarBehaviour>();
				_vehiclesInstances[(int)trafficVehicleData.vehicleType] = carInstances;
			}
			// The behaviour may sit on a child of the prefab root; that child object is the one
			// pooled, deactivated and renamed.
			TrafficCarBehaviour carBehaviour = go.GetComponentInChildren<TrafficCarBehaviour>();
			carInstances.Add(carBehaviour);
			carBehaviour.gameObject.SetActive(false);
			carBehaviour.gameObject.name = carBehaviour.gameObject.name + suffix;
			RouteWrapperTraffic_v2 routeWrapperTraffic = carBehaviour.GetComponent<RouteWrapperTraffic_v2>();
			// Subscribed once per instance, so HandlePathFinished handles the path end of every
			// later spawn of this car.
			routeWrapperTraffic.onPathEnd += HandlePathFinished;
		}

		private TrafficCarBehaviour SpawnVehicle(TrafficVehicleType type, SpawnPoint point, TrafficCarBehaviour vehicle = null)
		{
			// Returns null when the active cap is reached, the type has no pool list, the pool is
			// empty and no car was supplied, or the point or its route's first group is unusable
			// or disabled. Callers treat null as no spawn.
			if (activeTrafficCars.Count >= maxActiveCars) return null;
			if (!_vehiclesInstances.ContainsKey((int)type) || (vehicle == null && _vehiclesInstances[(int)type].Count == 0)
				|| point == null || trafficRoute.routes[point.RouteId] == null || trafficRoute.routes[point.RouteId].groups.Count == 0
				|| trafficRoute.routes[point.RouteId].groups[0].points.Count < point.PointId)
			{
				return null;
			}
			if (trafficRoute.routes[point.RouteId].groups[0].Disabled) return null;
			TrafficCarBehaviour carBehaviour = vehicle;
			if (carBehaviour == null)
			{
				carBehaviour = _vehiclesInstances[(int)type][0];
			}
			// Removing a supplied car that is not in the pool does nothing, which is the looping
			// case from HandlePathFinished.
			_vehiclesInstances[(int)type].Remove(carBehaviour);
			if (!activeTrafficCars.Contains(carBehaviour)) activeTrafficCars.Add(carBehaviour);
			RouteWrapperTraffic_v2 routeWrapperTraffic = carBehaviour.GetComponent<RouteWrapperTraffic_v2>();
			// The route is set up before Init and activation, so the car starts on its path.
			routeWrapperTraffic.InitRoute(point, trafficRoute.routes[point.RouteId]);
			carBehaviour.Init(trafficRoute.routes[point.RouteId].Triggered);
			carBehaviour.gameObject.SetActive(true);
			return carBehaviour;
		}

		/// <summary>
		/// Returns a car to its type's pool, creating the list if needed, and lowers its current
		/// group's occupancy, never below zero; that count is what maxCarsPerGroup checks. Pass
		/// false for withRemoveFromActive only when the caller clears activeTrafficCars itself.
		/// </summary>
		public void DisableVehicle(TrafficCarBehaviour car, bool withRemoveFromActive)
		{
			List<TrafficCarBehaviour> carInstances;
			if (!_vehiclesInstances.TryGetValue((int)car.vehicleType, out carInstances))
			{
				carInstances = new List<TrafficCarBehaviour>();
				_vehiclesInstances[(int)car.vehicleType] = carInstances;
			}
			car.DisableCar();
			// Occupancy is adjusted only when the wrapper's exact type is RouteWrapperTraffic_v2.
			if (car.RouteWrapper.GetType() == typeof(RouteWrapperTraffic_v2))
			{
				TrafficLineGroup trafficLineGroup = ((RouteWrapperTraffic_v2)car.RouteWrapper).GetCurrentGroup();
				trafficLineGroup.ObjectsOnGroup = Mathf.Max(0, trafficLineGroup.ObjectsOnGroup - 1);
			}
			carInstances.Add(car);
			if (withRemoveFromActive)
			{
				activeTrafficCars.Remove(car);
			}
			car.gameObject.SetActive(false);
		}

		private void DisableAllVehicles()
		{
			// Passing false keeps the list intact while it is iterated; it is cleared in one step
			// afterwards.
			for (int i = 0; i < activeTrafficCars.Count; i++)
			{
				DisableVehicle(activeTrafficCars[i], false);
			}
			activeTrafficCars.Clear();
			NewTrafficCarStateRecorder[] recorders = GetComponentsInChildren<NewTrafficCarStateRecorder>();
			for (int i = 0; i < recorders.Length; i++)
			{
				recorders[i].RestartClear();
			}
		}

		public void SpawnVehicles(List<SpawnPoint> points)
		{
			// SpawnOnPoints removes consumed Certain points from the list, so the optional steps
			// and the coroutine see only the rest. Callers pass the spawnPoints field, so the
			// field is trimmed too.
			SpawnOnPoints(points, SpawnType.Certain);
			SpawnOptionalCarsInRange(points);
			var recorders = GetComponentsInChildren<NewTrafficCarStateRecorder>();
			for (int i = 0; i < recorders.Length; i++)
			{
				recorders[i].RestartClear();
				recorders[i].InitVariables();
			}
			// Both coroutines run until StopAllCoroutines in HandleGameRestart or OnDestroy.
			StartCoroutine(SpawnOnOptionalPoints(points));
			StartCoroutine(HandleDespawnOnOptionalPoints());
		}

		private void SpawnOnPoints(List<SpawnPoint> points, SpawnType spawnType)
		{
			// Points with a defined vehicle go first, then random ones. Each point is removed from
			// the list whether or not its spawn succeeded.
			List<SpawnPoint> list =
				points.Where(x =>
					x.SpawnType == spawnType && x.PreferedVehicle == PreferedVehicle.Defined &&
					x.data != null).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				SpawnVehicle(list[i].VehicleType, list[i]);
				points.Remove(list[i]);
			}
			list =
				points.Where(
					x => x.SpawnType == spawnType && x.PreferedVehicle == PreferedVehicle.Random && x.data != null).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				SpawnVehicle(GetRandomAvailableVehicleType(), list[i]);
				points.Remove(list[i]);
			}
		}

		private void SpawnOptionalCarsInRange(List<SpawnPoint> points)
		{
			// Keeps optional points within from + range of the player (150 units by default,
			// squared 22500) whose local offset exceeds minX or minZ. A point 3 units to the side
			// and 8 ahead fails both defaults and is dropped. Unlike the coroutine, this has no
			// inner radius and no camera check.
			List<SpawnPoint> list =
				points.Where(
					x =>
						x.SpawnType == SpawnType.Optional && x.data != null &&
						Vector3.SqrMagnitude(x.data.cachedGlobalPosition -
																	GameManager.Instance.Vehicle.transform.position) <
							Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2)
							&& (Mathf.Abs(GameManager.Instance.Vehicle.transform.InverseTransformPoint(x.data.cachedGlobalPosition).x) >
									minXSpawnDistance || Mathf.Abs(GameManager.Instance.Vehicle.transform.InverseTransformPoint(x.data.cachedGlobalPosition).z) > minZSpawnDistance))
							.ToList();
			// Shuffling spreads the limited pool over random points rather than list order.
			list = TrafficUtils.ShuffleList(list);
			for (int i = 0; i < list.Count; i++)
			{
				// Occupancy is counted on the route's first group plus its following groups.
				int carsOnGroup = trafficRoute.routes[list[i].RouteId].groups[0].ObjectsOnGroup;
				for (int j = 0; j < trafficRoute.routes[list[i].RouteId].groups[0].NextGroups.Count; j++)
				{
					carsOnGroup += trafficRoute.routes[list[i].RouteId].groups[0].NextGroups[j].group.ObjectsOnGroup;
				}
				bool spawn = carsOnGroup < maxCarsPerGroup;
				for (int j = 0; GameManager.Instance.Trailers != null && j < GameManager.Instance.Trailers.Length && spawn; j++)
				{
					if (Vector3.SqrMagnitude(list[i].data.cachedGlobalPosition -
																GameManager.Instance.Trailers[j].transform.position) <
							Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2))
					{
						// As for the player, a point is kept when it passes either local limit of a
						// trailer in range; a point inside both limits blocks the spawn.
						if (Mathf.Abs(GameManager.Instance.Trailers[j].transform.InverseTransformPoint(list[i].data.cachedGlobalPosition).x) > minXSpawnDistance ||
							Mathf.Abs(GameManager.Instance.Trailers[j].transform.InverseTransformPoint(list[i].data.cachedGlobalPosition).z) > minZSpawnDistance) continue;
						spawn = false;
						break;
					}
				}
				// Spacing check against every active car; with the default 15 units the squared
				// limit is 225.
				for (int j = 0; j < activeTrafficCars.Count && spawn; j++)
				{
					if (Vector3.SqrMagnitude(list[i].data.cachedGlobalPosition - activeTrafficCars[j].CarPosition) <
					    spawnDistanceToOtherCars * spawnDistanceToOtherCars)
					{
						spawn = false;
						break;
					}
				}
				if (spawn)
				{
					TrafficCarBehaviour vehicle;
					if (list[i].PreferedVehicle == PreferedVehicle.Defined)
					{
						vehicle = SpawnVehicle(list[i].VehicleType, list[i]);
					}
					else
					{
						vehicle = SpawnVehicle(GetRandomAvailableVehicleType(), list[i]);
					}

					// The first null ends the pass; SpawnVehicle returns null when the active cap
					// is reached or the pool is empty.
					if (vehicle == null)
					{
						break;
					}

				}
			}
		}

		/// <summary>
		/// Returns the type whose pool holds the most idle cars. A tie with the current best is
		/// settled by a coin flip as each tied entry is met. Pools of 2, 3 and 3 end on one of the
		/// two types with 3. Car0 is returned when the dictionary is empty.
		/// </summary>
		private TrafficVehicleType GetRandomAvailableVehicleType()
		{
			TrafficVehicleType vehicleType = TrafficVehicleType.Car0;
			int carInstances = 0;
			var instances = _vehiclesInstances.GetEnumerator();

			while (instances.MoveNext())
			{
				if (instances.Current.Value.Count > carInstances ||
				    (instances.Current.Value.Count == carInstances && Random.Range(0, 2) == 0))
				{
					carInstances = instances.Current.Value.Count;
					vehicleType = (TrafficVehicleType)instances.Current.Key;
				}
			}
			return vehicleType;
		}

		/// <summary>
		/// Routes that are null or not Predefined always despawn the car at path end. Predefined
		/// routes follow RoadEndAction, and Loop sends the same car back to its spawn point without
		/// taking another from the pool.
		/// </summary>
		private void HandlePathFinished(TrafficCarBehaviour vehicle, TrafficRoute trafficRoute,
			SpawnPoint spawnPoint)
		{
			if (trafficRoute == null || trafficRoute.RouteType != RouteType.Predefined)
			{
				DisableVehicle(vehicle, true);
			}
			else
			{
				switch (trafficRoute.RoadEndAction)
				{
					case RoadEndAction.Despawn:
						DisableVehicle(vehicle, true);
						break;
					case RoadEndAction.Loop:
						SpawnVehicle(vehicle.vehicleType, spawnPoint, vehicle);
						break;
				}
			}
		}

		/// <summary>
		/// Loops without end over the shuffled optional points. A point spawns only when the player
		/// is 100 to 150 units away by default, the route exists, group occupancy is under the
		/// limit, the point is off camera unless spawnCarsInView, no trailer is in that ring and no
		/// active car is too close.
		/// </summary>
		private IEnumerator SpawnOnOptionalPoints(List<SpawnPoint> points)
		{
			yield return null;
			List<SpawnPoint> spawns =
				points.Where(x => x.SpawnType == SpawnType.Optional && x.data != null).ToList();
			// With no optional points, the coroutine ends.
			if (spawns.Count == 0) yield break;
			spawns = TrafficUtils.ShuffleList(spawns);
			yield return null;
			int i = 0;
			while (true)
			{
				// Pauses while rewinding or while there is no player vehicle; the same point is
				// checked again next frame.
				if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding ||
				 GameManager.Instance.Vehicle == null)
				{
					yield return null;
					continue;
				}
				float distance = Vector3.SqrMagnitude(spawns[i].data.cachedGlobalPosition -
													GameManager.Instance.Vehicle.transform.position);
				if (distance >= spawnOptionalCarsFromDinstance * spawnOptionalCarsFromDinstance && distance <=
					Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2))
				{
					// An out-of-range route index does not advance i, so this point is checked
					// again every frame.
					if (trafficRoute.routes.Count <= spawns[i].RouteId)
					{
						yield return null;
						continue;
					}
					else
					{
						int carsOnGroup = trafficRoute.routes[spawns[i].RouteId].groups[0].ObjectsOnGroup;
						for (int j = 0; j < trafficRoute.routes[spawns[i].RouteId].groups[0].NextGroups.Count; j++)
						{
							carsOnGroup += trafficRoute.routes[spawns[i].RouteId].groups[0].NextGroups[j].group.ObjectsOnGroup;
						}
						bool spawn = carsOnGroup < maxCarsPerGroup &&
							(spawnCarsInView || !CheckIfCarIsInCamera(spawns[i].data.cachedGlobalPosition));
						// Here any trailer whose distance to the point falls inside the spawn ring
						// blocks the spawn.
						for (int j = 0; GameManager.Instance.Trailers != null && j < GameManager.Instance.Trailers.Length && spawn; j++)
						{
							distance = Vector3.SqrMagnitude(spawns[i].data.cachedGlobalPosition -
																				GameManager.Instance.Trailers[j].transform.position);
							if (distance >= spawnOptionalCarsFromDinstance * spawnOptionalCarsFromDinstance && distance <=
									Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2))
							{
								spawn = false;
								break;
							}
						}
						for (int j = 0; j < activeTrafficCars.Count && spawn; j++)
						{
							if (Vector3.SqrMagnitude(spawns[i].data.cachedGlobalPosition -
							                         activeTrafficCars[j].CarPosition) <
							    spawnDistanceToOtherCars * spawnDistanceToOtherCars)
							{
								spawn = false;
								break;
							}
						}
						if (spawn)
						{
							yield return null;
							TrafficCarBehaviour car = null;
							if (spawns[i].PreferedVehicle == PreferedVehicle.Defined)
							{
								car = SpawnVehicle(spawns[i].VehicleType, spawns[i]);
							}
							else
							{
								car = SpawnVehicle(GetRandomAvailableVehicleType(), spawns[i]);
							}
							if (car == null)
							{
								// After a failed spawn the scan waits half a second.
								yield return new WaitForSeconds(.5f);
							}
							else yield return null;
						}
					}
				}
				i++;
				// Wraps after the last point, then reshuffles.
				if (i >= spawns.Count)
				{
					i = 0;
					yield return null;
					spawns = TrafficUtils.ShuffleList(spawns);
					yield return null;
				}
				else
				{
					// Yields every checkPointsPerFrame points; with 5, once per five points
					// advanced.
					if (i % checkPointsPerFrame == 0) yield return null;
				}
			}
		}
		/// <summary>
		/// Loops without end, returning cars that started on optional points to the pool once they
		/// are at least despawnDistance from the player (200 units, squared 40000) and their
		/// CarBody is missing or not visible. Cars from certain points are never despawned here.
		/// </summary>
		private IEnumerator HandleDespawnOnOptionalPoints()
		{
			yield return null;
			while (true)
			{
				if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding ||
				 GameManager.Instance.Vehicle == null)
				{
					yield return null;
					continue;
				}
				// Walks the list backwards. The Count check is needed because the list can shrink
				// during the yields inside the loop.
				for (int i = activeTrafficCars.Count - 1; i >= 0 && i < activeTrafficCars.Count; i--)
				{
					// A rewind, or a car lacking a route wrapper or starting point, ends this pass
					// early.
					if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding ||
					 activeTrafficCars[i] == null || activeTrafficCars[i].RouteWrapper == null ||
						((RouteWrapperTraffic_v2)activeTrafficCars[i].RouteWrapper).StartingSpawnPoint == null)
						break;
					if (GameManager.Instance.Vehicle != null && ((RouteWrapperTraffic_v2)activeTrafficCars[i].RouteWrapper).StartingSpawnPoint.SpawnType == SpawnType.Optional &&
						Vector3.SqrMagnitude(activeTrafficCars[i].CarPosition - GameManager.Instance.Vehicle.transform.position) >=
						despawnDistance * despawnDistance)
					{
						if (activeTrafficCars[i].CarBody == null || !activeTrafficCars[i].CarBody.visible)
						{
							// After one despawn the pass ends, and the next pass starts again from
							// the end of the list.
							DisableVehicle(activeTrafficCars[i], true);
							yield return null;
							break;
						}
					}
					if (i % checkPointsPerFrame == 0) yield return null;
				}
				yield return null;
			}
		}

		bool CheckIfCarIsInCamera(Vector3 pos)
		{
			Camera cameraToCheck;
			// Uses the cabin camera in cabin view and the car camera otherwise.
			if (CameraSettingsManager.Instance.CurrentCamType == Cameras.CameraType.Cabin) cameraToCheck = CameraSettingsManager.Instance.CabCamera;
			else cameraToCheck = CameraSettingsManager.Instance.CarCamera.camera;
			Vector3 vpos = cameraToCheck.WorldToViewportPoint(pos);
			// A point counts as in view inside the viewport bounds and in front of the camera.
			return vpos.x > 0f && vpos.x < 1f && vpos.y > 0f && vpos.y < 1f && vpos.z > 0f;
		}

		#endregion

		/// <summary>
		/// Moves a car between the idle pool and activeTrafficCars without touching its GameObject
		/// or group counts. The pool list for its type must already exist, or the dictionary
		/// indexer throws.
		/// </summary>
		public void UpdateVehicleStatus(TrafficCarBehaviour car, bool active)
		{
			if (active)
			{
				if (!activeTrafficCars.Contains(car)) activeTrafficCars.Add(car);
				_vehiclesInstances[(int)car.vehicleType].Remove(car);
			}
			else
			{
				if (!_vehiclesInstances[(int)car.vehicleType].Contains(car))
					_vehiclesInstances[(int)car.vehicleType].Add(car);
				activeTrafficCars.Remove(car);
			}
		}
		public AudioClip GetRandomCarHornAudio()
		{
			if (carHorn == null || carHorn.Length == 0)
			{
				return null;
			}
			// Random.Range with ints excludes the upper bound, so every clip index can be chosen.
			return carHorn[Random.Range(0, carHorn.Length)];
		}

		#endregion
	}
}
