// The start: it does Unity's part. It builds the scenes' objects in code, as the scene files would, runs the
// frames, and plays as a player would; everything printed is computed by the game's code.
using System;
using System.Collections.Generic;
using Hints;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.GameStateRecording;
using ParkingGame.Traffic_v2.Pool;
using Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    /// <summary>
    /// The builders for all three scenes and every console watcher are attached before the first
    /// load, so nothing raised while "init" loads goes unseen. The run then goes strictly in order:
    /// reach the menu, swipe, tap Play, drive, report traffic, and wait for the end screen.
    /// </summary>
    static void Main()
    {
        StandIn.Reset();
        StandIn.RegisterScene("init", BuildStartUpScene);
        StandIn.RegisterScene(UnitySceneManager.MenuSceneName, BuildMenuScene);
        StandIn.RegisterScene(UnitySceneManager.GameSceneName, BuildGameScene);
        UnitySceneManager.LoadSceneFinished += name => Console.WriteLine("scene loaded: " + name);
        MenuManager.Instance.MenuOpen += menu => Console.WriteLine("menu opens: " + menu.name);
        ApplicationInitialization.InitializedEvent += () => Console.WriteLine("application initialized");
        // GameManager.Instance can be null until the game scene's builder adds the GameManager, so
        // its events are subscribed from WatchGame when InstanceInit fires.
        GameManager.InstanceInit += WatchGame;

        SceneManager.LoadScene("init");
        // Frames run until the startup scene has handed over to the menu, with 600 as the cap on
        // the wait.
        StandIn.RunUntil(() => UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName), 600);

        // In the menu the player swipes the vehicle list to its second page, then taps Play, which loads the
        // chosen level (the first career level).
        Swipe(new Vector3(2f, 5f, 0f), -6f);
        // The name is read before the tap, so it is the level already set in the settings when
        // Play is pressed.
        Console.WriteLine("player taps Play for " + GameSettings.Instance.levelSettings.LevelName);
        Tap(GameObject.Find("Play"));
        // Both checks are needed, because the manager appears as the game scene is built while its
        // Vehicle is set later.
        StandIn.RunUntil(() => GameManager.Instance != null && GameManager.Instance.Vehicle != null, 600);

        Drive();
        // Every traffic car is made from the template in BuildTraffic, which carries a
        // RouteWrapperTraffic_v2. So GetComponent finds one, and GetCurrentGroup names the lane
        // the car is on.
        foreach (TrafficCarBehaviour traffic in UnityEngine.Object.FindObjectsOfType<TrafficCarBehaviour>())
            Console.WriteLine("traffic car on lane " + traffic.GetComponent<RouteWrapperTraffic_v2>().GetCurrentGroup().name + " at " + traffic.transform.position);
        // After EndGameScreen is reached, with 1200 as the cap, the time and unlock flag read next
        // are the finished level's.
        StandIn.RunUntil(() => GameManager.Instance.GameState == GameState.EndGameScreen, 1200);
        Console.WriteLine("elapsed time " + GameManager.Instance.ElapsedTime.ToString("0.00") + " s, next level open: " + GameManager.Instance.NextUnlocked);
    }

    // The player holds the throttle pedal, then brakes to a stop inside the parking zone.
    static void Drive()
    {
        // The car is built at the origin. The throttle is held until the car passes z 12, then the
        // brakes until its speed is under 0.05. The parking zone's trigger, centred at z 22 and 8
        // deep, spans z 18 to 26.
        Vehicle car = GameManager.Instance.Vehicle;
        Hold(GameObject.Find("Throttle"), () => car.transform.position.z >= 12f);
        // Velocity times the manager's unitToKm gives the printed figure.
        Console.WriteLine("player lets go of the throttle at " + (car.Velocity * GameManager.Instance.unitToKm).ToString("0") + " km/h");
        Hold(GameObject.Find("Brakes"), () => car.Velocity < 0.05f);
        Console.WriteLine("player stops at " + car.transform.position);
    }

    /// <summary>
    /// Finger 1 goes down on the pedal's screen point, which DragObserver's raycast turns back into
    /// the pedal's collider. It stays down while frames run, with a cap of 1200. The extra frame
    /// after lifting lets the release reach DragObserver before the caller reads the car. Tap, Hold
    /// and Swipe use fingers 0, 1 and 2, so they never share an entry in DragObserver's per-finger
    /// table.
    /// </summary>
    static void Hold(GameObject pedal, Func<bool> until)
    {
        StandIn.TouchDown(1, DragObserver.Instance.Cam.WorldToScreenPoint(pedal.transform.position));
        StandIn.RunUntil(until, 1200);
        StandIn.TouchUp(1);
        StandIn.Frame();
    }

    /// <summary>
    /// This is reached through InstanceInit, so GameManager.Instance is already set. Each handler
    /// only prints.
    /// </summary>
    static void WatchGame()
    {
        GameManager game = GameManager.Instance;
        game.LevelPreload += () => Console.WriteLine("level preload");
        game.LevelLoaded += () => Console.WriteLine("level loaded: " + GameSettings.Instance.levelSettings.LevelName);
        game.VehicleLoaded += () => Console.WriteLine("vehicle loaded: " + game.Vehicle.name);
        game.GameStarted += () => Console.WriteLine("game started");
        game.GameStateChanged += state => Console.WriteLine("game state: " + state);
        game.EndGameAnimationStarted += () => Console.WriteLine("end-game animation started");
        game.GameFinished += () => Console.WriteLine("level finished");
    }

    /// <summary>
    /// The startup scene is a single object carrying the two scene-loading components. Main waits
    /// until the menu scene is current.
    /// </summary>
    static void BuildStartUpScene()
    {
        var go = new GameObject("StartUp");
        go.AddComponent<LoadSceneAfterInit>();
        go.AddComponent<LoadSceneOnStart>();
    }

    // A finger taps the object through the GUI camera: down in one frame, up in the next.
    static void Tap(GameObject target)
    {
        // The world position goes through the same camera DragObserver raycasts with, so the touch
        // lands back on the target's collider.
        Vector3 screen = DragObserver.Instance.Cam.WorldToScreenPoint(target.transform.position);
        StandIn.TouchDown(0, screen);
        StandIn.Frame();
        StandIn.TouchUp(0);
        StandIn.Frame();
    }

    // A finger drags from the point by dx world units, a small step each frame.
    static void Swipe(Vector3 from, float dx)
    {
        // From Main, a start of (2, 5, 0) with dx -6 makes 30 steps of -0.2 world units, ending at
        // (-4, 5, 0). The start lies at the vehicle list's height of 5, and 6 is one item's width.
        // The finger goes down in its own frame, so every step is a move of a tracked finger, and
        // a further second of frames runs after release.
        Camera cam = DragObserver.Instance.Cam;
        StandIn.TouchDown(2, cam.WorldToScreenPoint(from));
        StandIn.Frame();
        for (int i = 1; i <= 30; i++)
        {
            StandIn.TouchMove(2, cam.WorldToScreenPoint(from + Vector3.right * dx * i / 30f));
            StandIn.Frame();
        }
        StandIn.TouchUp(2);
        StandIn.RunFor(1f);
    }

    /// <summary>
    /// The pedal stays inactive until its collider, ObserverCollider, Pedal and sprite child are
    /// all in place. Unity delays Awake and OnEnable of components added to an inactive object
    /// until it is activated. The 2 by 2 box is what DragObserver's ray hits.
    /// </summary>
    static void AddPedal(string name, Vector3 position)
    {
        var pedal = new GameObject(name);
        pedal.SetActive(false);
        pedal.transform.position = position;
        pedal.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
        pedal.AddComponent<ObserverCollider>();
        pedal.AddComponent<Pedal>();
        new GameObject("Sprite").AddComponent<exSprite>().transform.parent = pedal.transform;
        pedal.SetActive(true);
    }

    static void BuildMenuScene()
    {
        // The orthographic camera at z -10 with the default rotation looks along +z, so rays from
        // screen points reach the colliders at z 0.
        var gui = new GameObject("GUICamera");
        gui.transform.position = new Vector3(0f, 0f, -10f);
        gui.AddComponent<Camera>().orthographic = true;
        gui.AddComponent<DragObserver>();
        new GameObject("Loading").AddComponent<MenuWindow>();
        // menuName refers to the "Loading" MenuWindow made on the line before.
        new GameObject("CloseLoading").AddComponent<CloseMenuAtStart>().menuName = "Loading";
        var play = new GameObject("Play");
        // The button is built inactive for the same reason as the pedals. levelName is the game
        // scene whose builder Main registers.
        play.SetActive(false);
        play.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 0.1f);
        play.AddComponent<ObserverCollider>();
        play.AddComponent<Button>();
        play.AddComponent<LoadLevelCommand>().levelName = UnitySceneManager.GameSceneName;
        play.SetActive(true);

        // The garage's vehicle list, a page per vehicle, filled from its items.
        var list = new GameObject("Vehicles");
        // The list stays inactive until its three items exist under the ListManager, so SlideList
        // and ListManager wake with the pages already present.
        list.SetActive(false);
        list.transform.position = new Vector3(0f, 5f, 0f);
        var slide = list.AddComponent<SlideList>();
        slide.visibleArea = new Vector2(8f, 3f);
        slide.direction = Direction.Forward;
        slide.FocusChange += element => Console.WriteLine("vehicle list shows " + element.name);
        var items = new GameObject("VehicleItems").AddComponent<ListManager>();
        items.list = slide;
        foreach (string name in new[] { "Car0", "Car1", "Car2" })
        {
            var item = new GameObject(name);
            item.transform.parent = items.transform;
            item.AddComponent<BoundsObject>().bounds = new Bounds(Vector3.zero, new Vector3(6f, 2f, 1f));
        }
        list.SetActive(true);
    }

    /// <summary>
    /// The GameManager is added first, on an active object, so it exists when later lines read
    /// GameManager.Instance.
    /// </summary>
    static void BuildGameScene()
    {
        new GameObject("GameManager").AddComponent<GameManager>();

        // The trigger box spans z 18 to 26 and x -2 to 2, and carries the "TruckPlacement" tag.
        var zone = new GameObject("ParkingZone") { tag = "TruckPlacement" };
        zone.transform.position = new Vector3(0f, 0f, 22f);
        var zoneBox = zone.AddComponent<BoxCollider>();
        zoneBox.size = new Vector3(4f, 2f, 8f);
        zoneBox.isTrigger = true;

        // At z 8, the hints trigger lies between the car's start at the origin and the zone.
        var hint = new GameObject("HintsTrigger");
        hint.transform.position = new Vector3(0f, 0f, 8f);
        hint.AddComponent<HintsTrigger>();

        // "Vehicle" is one of the layers in the traffic cars' crashLayer mask, set in
        // BuildTraffic.
        var car = new GameObject("PlayerCar") { layer = LayerMask.NameToLayer("Vehicle") };
        car.AddComponent<Rigidbody>().mass = 1200f;
        car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
        foreach (Type part in new[] { typeof(Axles), typeof(Drivetrain), typeof(CarController), typeof(CarDynamics), typeof(SoundController), typeof(Car) })
            car.AddComponent(part);

        // The game scene makes its own GUI camera. SetInstance makes the newest DragObserver the
        // Instance, so Hold and Tap use this camera from here on.
        var gui = new GameObject("GUICamera");
        gui.transform.position = new Vector3(0f, 0f, -10f);
        gui.AddComponent<Camera>().orthographic = true;
        gui.AddComponent<DragObserver>();
        AddPedal("Throttle", new Vector3(6f, -3f, 0f));
        AddPedal("Brakes", new Vector3(-6f, -3f, 0f));

        BuildTraffic();

        // A port barrier at the parking place, opened for a car under it.
        var gate = new GameObject("Gate");
        // Gate and barrier are activated only after their components are attached and set, child
        // first. At z 20 the gate lies inside the parking zone.
        gate.SetActive(false);
        gate.transform.position = new Vector3(0f, 0f, 20f);
        gate.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 2f);
        gate.AddComponent<PortCustoms.PortScriptAnimationTrigger>();
        var bar = new GameObject("Barrier");
        bar.SetActive(false);
        bar.transform.parent = gate.transform;
        var barrier = bar.AddComponent<PortCustoms.PortScriptAnimations>();
        barrier.transformType = PortCustoms.PortAnimationTransformType.Rotation;
        barrier.distanceToCover = 90f;
        barrier.animationSpeed = 2f;
        barrier.AnimationStarted += () => Console.WriteLine("barrier opens at " + GameManager.Instance.ElapsedTime.ToString("0.0") + " s");
        bar.SetActive(true);
        gate.SetActive(true);

        // The end-of-level panel: it slides in while the level ends, and is put back once it has ended.
        var panel = new GameObject("EndPanel");
        // The panel starts at y -10. guiMembers is given an empty array rather than left null.
        panel.SetActive(false);
        var slideIn = panel.AddComponent<GameObjectAnimation>();
        slideIn.firstFramePosition = new Vector3(0f, -10f, 0f);
        panel.AddComponent<HUDElementAnimationController>().guiMembers = new GUIMember[0];
        GameManager.Instance.GameFinished += () => Console.WriteLine("end panel slid in to " + panel.transform.localPosition);
        panel.SetActive(true);

        var radar = new GameObject("RadarCamera");
        radar.transform.position = new Vector3(0f, 50f, 0f);
        radar.AddComponent<MRCameraFollowAfterTarget>();
    }

    // A one-way road beside the parking place, with one pooled traffic car driving it.
    static void BuildTraffic()
    {
        // Seven points are placed at z -20, 0, 20 and so on up to 100, all at x 8, beside the
        // car's line at x 0. Each point is named before it is parented, so childCount gives Road.0
        // to Road.6. Neighbours are linked both ways, and the last point has no next connection.
        var lane = new GameObject("Road").AddComponent<TrafficLineGroup>();
        TrafficPoint previous = null;
        for (int z = -20; z <= 100; z += 20)
        {
            var point = new GameObject("Road." + lane.transform.childCount).AddComponent<TrafficPoint>();
            point.transform.parent = lane.transform;
            point.transform.position = new Vector3(8f, 0f, z);
            point.group = lane;
            if (previous != null)
            {
                previous.nextConnection = new Connection { point = point };
                point.prevConnection = new Connection { point = previous };
            }
            previous = point;
        }
        // The route refers to the lane by its name. Spawn point 0 is the first point, at z -20.
        var route = new TrafficRoute { RouteType = RouteType.Inteligent, RoadEndAction = RoadEndAction.Despawn };
        route.GroupsGUIDS.Add(lane.name);
        route.SpawnPoints.Add(new SpawnPoint { PointId = 0, SpawnType = SpawnType.Certain, PreferedVehicle = PreferedVehicle.Random });
        new GameObject("Routes").AddComponent<TrafficRouteContainer>().routes.Add(route);

        var car = new GameObject("TrafficCar") { layer = LayerMask.NameToLayer("TrafficCar") };
        // The template is built inactive and only handed to the pool once complete. Its wheels sit
        // 0.8 to each side and 1.3 fore and aft.
        car.SetActive(false);
        car.AddComponent<Rigidbody>().mass = 1000f;
        car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.4f, 4f);
        var wheels = new List<WheelCollider>();
        foreach (Vector3 at in new[] { new Vector3(-0.8f, 0f, 1.3f), new Vector3(0.8f, 0f, 1.3f), new Vector3(-0.8f, 0f, -1.3f), new Vector3(0.8f, 0f, -1.3f) })
        {
            var wheel = new GameObject("Wheel").AddComponent<WheelCollider>();
            wheel.transform.parent = car.transform;
            wheel.transform.localPosition = at;
            wheels.Add(wheel);
        }
        var body = new GameObject("Body");
        body.transform.parent = car.transform;
        body.AddComponent<MeshRenderer>();
        body.AddComponent<TrafficCarBody>();
        car.AddComponent<AudioSource>();
        var driver = car.AddComponent<TrafficCarBehaviour>();
        driver.wheelColliders = wheels;
        // The braking curve rises linearly from 0 at 0 to 20 at 40.
        driver.brakingCurve = AnimationCurve.Linear(0f, 0f, 40f, 20f);
        driver.crashLayer = LayerMask.GetMask("Default", "TrafficCar", "Vehicle");
        car.AddComponent<RouteWrapperTraffic_v2>();
        car.AddComponent<NewTrafficCarStateRecorder>();

        var traffic = new GameObject("Traffic");
        // The manager is fully configured before its object is activated.
        traffic.SetActive(false);
        var manager = traffic.AddComponent<TrafficManager>();
        manager.enabledNewTraffic = true;
        manager.spawnCarsInView = true;
        manager.vehicleData.Add(new TrafficVehiclePoolData { vehiclePrefab = StandIn.Prefab(car), defaultVehiclePool = 1 });
        traffic.SetActive(true);
    }
}
