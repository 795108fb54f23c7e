/*
 * Helpers are used in sequence: Lane builds point chains, Link joins lanes into a graph, Route and
 * Spawn describe which lanes a route follows and where its cars appear, Routes gathers routes, and
 * Manager creates the traffic manager with a car pool made from CarPrefab. A route records its
 * lanes only by their GameObject names.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.GameStateRecording;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;

namespace Game.Tests
{
    // Builds in code the traffic network a level's scene holds: lanes of connected points, crossroads, routes,
    // and the traffic manager with a pool of cars.
    static class Roads
    {
        /// <summary>
        /// Points become children named lane.index in the given order; each point but the last
        /// faces the next one, the last copies its predecessor's rotation, and next and previous
        /// connections form a doubly linked chain, while a single point gets neither.
        /// </summary>
        public static TrafficLineGroup Lane(string name, PointType type, params Vector3[] points)
        {
            var lane = new GameObject(name).AddComponent<TrafficLineGroup>();
            lane.pointType = type;
            TrafficPoint previous = null;
            foreach (Vector3 p in points)
            {
                var point = new GameObject(name + "." + lane.transform.childCount).AddComponent<TrafficPoint>();
                point.transform.parent = lane.transform;
                point.transform.position = p;
                point.group = lane;
                point.pointType = type;
                if (previous != null)
                {
                    previous.transform.rotation = Quaternion.LookRotation(p - previous.transform.position);
                    point.transform.rotation = previous.transform.rotation;
                    previous.nextConnection = new Connection { point = point };
                    point.prevConnection = new Connection { point = previous };
                }
                previous = point;
            }
            return lane;
        }

        public static void Link(TrafficLineGroup from, params TrafficLineGroup[] to)
        {
            // Each target adds one connection with Direction.None, in order, repeats included.
            foreach (TrafficLineGroup next in to) from.NextGroups.Add(new GroupConnection(next, ParkingGame.Traffic_v2.Direction.None));
        }

        public static TrafficRouteContainer Routes(params TrafficRoute[] routes)
        {
            var container = new GameObject("Routes").AddComponent<TrafficRouteContainer>();
            container.routes.AddRange(routes);
            return container;
        }

        public static TrafficRoute Route(RouteType type, RoadEndAction end, IEnumerable<TrafficLineGroup> lanes, params SpawnPoint[] spawns)
        {
            var route = new TrafficRoute { RouteType = type, RoadEndAction = end };
            // The GUID list is filled with the lanes' GameObject names.
            route.GroupsGUIDS.AddRange(lanes.Select(l => l.name));
            route.SpawnPoints.AddRange(spawns);
            return route;
        }

        public static SpawnPoint Spawn(int pointId, SpawnType type = SpawnType.Certain)
        {
            // Spawns default to Certain, always with a random preferred vehicle.
            return new SpawnPoint { PointId = pointId, SpawnType = type, PreferedVehicle = PreferedVehicle.Random };
        }

        // A traffic car as its prefab holds it: a body on four wheel colliders with its driver, route and recorder.
        public static GameObject CarPrefab()
        {
            // The car stays inactive while built, so Awake on its components waits until a copy is
            // activated.
            var car = new GameObject("TrafficCar") { layer = LayerMask.NameToLayer("TrafficCar") };
            car.SetActive(false);
            car.AddComponent<Rigidbody>().mass = 1000f;
            car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.4f, 4f);
            var wheels = new List<WheelCollider>();
            // Wheels sit 0.8 to either side and 1.3 fore and aft.
            foreach (Vector3 at in new[] { new Vector3(-0.8f, 0f, 1.3f), new Vector3(0.8f, 0f, 1.3f), new Vector3(-0.8f, 0f, -1.3f), new Vector3(0.8f, 0f, -1.3f) })
            {
                var wheel = new GameObject("Wheel").AddComponent<WheelCollider>();
                wheel.transform.parent = car.transform;
                wheel.transform.localPosition = at;
                wheel.radius = 0.35f;
                wheels.Add(wheel);
            }
            var body = new GameObject("Body");
            body.transform.parent = car.transform;
            body.AddComponent<MeshRenderer>();
            body.AddComponent<TrafficCarBody>();
            car.AddComponent<AudioSource>();
            var driver = car.AddComponent<TrafficCarBehaviour>();
            driver.wheelColliders = wheels;
            // Braking rises linearly from 0 at 0 to 20 at 40, and both ends of the velocity range
            // are 8.
            driver.brakingCurve = AnimationCurve.Linear(0f, 0f, 40f, 20f);
            driver.crashLayer = LayerMask.GetMask("Default", "TrafficCar", "Vehicle");
            driver.maxVelocityRange = new Vector2(8f, 8f);
            car.AddComponent<RouteWrapperTraffic_v2>();
            car.AddComponent<NewTrafficCarStateRecorder>();
            return car;
        }

        public static TrafficManager Manager(int pool = 2, float green = 10f)
        {
            var go = new GameObject("Traffic");
            // The manager's object is inactive while its settings and pool are filled, then
            // activated so it starts with them.
            go.SetActive(false);
            var manager = go.AddComponent<TrafficManager>();
            manager.enabledNewTraffic = true;
            manager.spawnCarsInView = true;
            manager.greenLightTime = green;
            manager.yellowLightTime = 1f;
            manager.allRedLightTime = 1f;
            // StandIn.Prefab makes the built car the pool's vehicle prefab, and pool sets the
            // default pool size.
            manager.vehicleData.Add(new TrafficVehiclePoolData { vehiclePrefab = StandIn.Prefab(CarPrefab()), defaultVehiclePool = pool });
            go.SetActive(true);
            return manager;
        }
    }
}
