using System;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    // Builds in code what the game's scene files hold, as the start does.
    static class Scenes
    {
        public static void RegisterStartUp(string target)
        {
            StandIn.RegisterScene("init", () =>
            {
                var go = new GameObject("StartUp");
                go.AddComponent<LoadSceneAfterInit>();
                go.AddComponent<LoadSceneOnStart>().sceneName = target;
            });
        }

        // A game scene with a parking zone facing +z at z = 22 and the player's car at the origin facing +z.
        public static void RegisterGame(Action extra = null, bool drivable = false)
        {
            StandIn.RegisterScene(UnitySceneManager.GameSceneName, () =>
            {
                new GameObject("GameManager").AddComponent<GameManager>();
                var zone = new GameObject("ParkingZone") { tag = "TruckPlacement" };
                zone.transform.position = new Vector3(0f, 0f, 22f);
                var box = zone.AddComponent<BoxCollider>();
                box.size = new Vector3(4f, 2f, 8f);
                box.isTrigger = true;
                var car = new GameObject("PlayerCar") { layer = LayerMask.NameToLayer("Vehicle") };
                car.AddComponent<Rigidbody>().mass = 1200f;
                car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
                if (drivable)
                {
                    foreach (Type t in new[] { typeof(Axles), typeof(Drivetrain), typeof(CarController), typeof(CarDynamics), typeof(SoundController), typeof(Car) })
                        car.AddComponent(t);
                }
                else car.AddComponent<Vehicle>();
                extra?.Invoke();
            });
        }

        // Loads the level into the game scene and runs until its vehicle is loaded.
        public static GameManager PlayLevel(string levelName = "level01", GameMode mode = GameMode.Career)
        {
            GameSettings.Instance.levelSettings.GameMode = mode;
            GameSettings.Instance.levelSettings.LevelName = levelName;
            LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
            StandIn.RunUntil(() => GameManager.Instance != null && GameManager.Instance.Vehicle != null, 100);
            return GameManager.Instance;
        }

        // Rolls the vehicle at speed until it reaches z, then stops it there.
        public static void DriveTo(Vehicle car, float z, float speed = 5f)
        {
            car.Rigidbody.velocity = car.transform.forward * speed;
            StandIn.RunUntil(() => Mathf.Abs(car.transform.position.z - z) < 0.1f, 2000);
            car.Rigidbody.velocity = Vector3.zero;
        }
    }
}
