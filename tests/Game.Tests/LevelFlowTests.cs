/*
 * Takes a level through its life in GameManager: loading, winning by parking, losing by crashes,
 * restart, pause and choosing the next level name. Play registers the game scene with optional
 * extra setup, starts the level and records each GameManager event in the shared events list.
 * Tests can then assert both the final state and the order in which events fired. Handlers are
 * attached after PlayLevel returns, so anything raised during loading is not recorded.
 */
using System.Collections.Generic;
using Hints;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelFlowTests : GameTest
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this list starts empty every
        /// time.
        /// </summary>
        readonly List<string> events = new List<string>();

        GameManager Play(System.Action extra = null)
        {
            Scenes.RegisterGame(extra);
            GameManager game = Scenes.PlayLevel();
            game.GameStarted += () => events.Add("started");
            game.EndGameAnimationStarted += () => events.Add("end animation");
            game.GameFinished += () => events.Add("finished");
            game.GameRestart += () => events.Add("restart");
            game.LevelDataReloaded += () => events.Add("reloaded");
            return game;
        }

        [Fact]
        public void LoadLevelLoadsTheGameSceneAndItsElementsReceiveTheirParameters()
        {
            GameManager game = Play(() => new GameObject("HintsTrigger").AddComponent<HintsTrigger>());
            var hint = Object.FindObjectOfType<HintsTrigger>();
            Assert.True(game.IsLevelLoaded);
            Assert.Equal(1, game.LevelIndex);
            // Scene elements get their parameters at load: this trigger gets hintNumber 0 and a
            // trigger SphereCollider of radius 4.
            Assert.Equal(0, hint.elementParameters["hintNumber"]);
            Assert.Equal(4f, hint.GetComponent<SphereCollider>().radius);
            Assert.True(hint.GetComponent<SphereCollider>().isTrigger);
            Assert.Equal("PlayerCar", game.Vehicle.name);
            // A freshly loaded level waits for the player instead of playing.
            Assert.Equal(GameState.WaitingForPlayer, game.GameState);
        }

        [Fact]
        public void ParkingInTheZoneAtACorrectAngleWinsTheLevel()
        {
            GameManager game = Play();
            Scenes.DriveTo(game.Vehicle, 20f);
            // Driving to z 20 reaches the end screen. Events fire as started, end animation,
            // finished; elapsed time is about 4 to 6 s; the vehicle is kinematic; the next level
            // unlocks; and Career progress is stored as 1.
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
            Assert.Equal(new[] { "started", "end animation", "finished" }, events);
            Assert.InRange(game.ElapsedTime, 3.9f, 6f);
            Assert.True(game.Vehicle.Rigidbody.isKinematic);
            Assert.True(game.NextUnlocked);
            Assert.Equal(1, PlayerPrefs.GetInt(GameManager.ProgressKey(GameMode.Career)));
        }

        [Fact]
        public void ParkingAtAWrongAngleOrStillRollingDoesNotEndTheLevel()
        {
            GameManager game = Play();
            // Turned 150 degrees, the car reaches z 20 and stops, yet the level stays Playing for
            // 4 s. Facing straight but drifting sideways at 0.5 doesn't finish it either, so both
            // the angle and standing still are needed.
            game.Vehicle.transform.rotation = Quaternion.Euler(0f, 150f, 0f);
            game.Vehicle.Rigidbody.velocity = Vector3.forward * 5f;
            StandIn.RunUntil(() => game.Vehicle.transform.position.z >= 20f, 600);
            game.Vehicle.Rigidbody.velocity = Vector3.zero;
            StandIn.RunFor(4f);
            Assert.Equal(GameState.Playing, game.GameState);
            game.Vehicle.transform.rotation = Quaternion.identity;
            game.Vehicle.Rigidbody.velocity = new Vector3(0.5f, 0f, 0f);
            StandIn.RunFor(2f);
            Assert.Equal(GameState.Playing, game.GameState);
            Assert.False(game.NextUnlocked);
        }

        [Fact]
        public void AFatalCrashEndsTheLevelAndALightKnockDoesNot()
        {
            GameManager game = Play(() =>
            {
                var wall = new GameObject("Wall");
                wall.transform.position = new Vector3(0f, 0f, 10f);
                wall.AddComponent<BoxCollider>();
            });
            var results = new List<CrashHandling.CrashHandlingResult>();
            CrashHandling.Instance.ShouldGameEnd += r => results.Add(r);
            // The approach to z 7.4 stops short of the wall at z 10 and reports no ShouldGameEnd
            // result. Sending the car at 8 units/s into the wall then reports BrokenVehicle once
            // and moves to CheckingContinue before the end screen.
            Scenes.DriveTo(game.Vehicle, 7.4f, 2f);
            StandIn.Frames(5);
            Assert.Empty(results);
            Assert.Equal(GameState.Playing, game.GameState);
            game.Vehicle.Rigidbody.velocity = new Vector3(0f, 0f, 8f);
            StandIn.Frames(5);
            Assert.Equal(new[] { CrashHandling.CrashHandlingResult.BrokenVehicle }, results);
            Assert.Equal(GameState.CheckingContinue, game.GameState);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
            Assert.False(game.NextUnlocked);
        }

        [Fact]
        public void ACruelCrashEndsTheLevel()
        {
            GameManager game = Play();
            game.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
            // Only the end events are recorded: "started" never fires because the crash comes
            // while the level is still waiting.
            Assert.Equal(new[] { "end animation", "finished" }, events);
        }

        [Fact]
        public void RestartPutsTheVehicleBackAndResetsTheLevel()
        {
            GameManager game = Play();
            Scenes.DriveTo(game.Vehicle, 20f);
            StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300);
            game.RestartLevel();
            // Restart puts the car back at the origin, non-kinematic, with elapsed time 0, and
            // "reloaded" fires before "restart". With no input the level is still waiting 2 s
            // later.
            Assert.Equal(Vector3.zero, game.Vehicle.transform.position);
            Assert.False(game.Vehicle.Rigidbody.isKinematic);
            Assert.Equal(0f, game.ElapsedTime);
            Assert.Equal(GameState.WaitingForPlayer, game.GameState);
            Assert.Equal(new[] { "started", "end animation", "finished", "reloaded", "restart" }, events);
            StandIn.RunFor(2f);
            Assert.Equal(GameState.WaitingForPlayer, game.GameState);
        }

        [Fact]
        public void PauseStopsTheElapsedTime()
        {
            GameManager game = Play();
            game.Vehicle.Rigidbody.velocity = Vector3.forward;
            StandIn.RunFor(1f);
            game.PauseLevel(true);
            float paused = game.ElapsedTime;
            StandIn.RunFor(2f);
            Assert.True(game.IsPaused);
            // While paused, elapsed time holds. After resuming, one second adds about one, checked
            // within 0.1 either way.
            Assert.Equal(paused, game.ElapsedTime);
            game.PauseLevel(false);
            StandIn.RunFor(1f);
            Assert.InRange(game.ElapsedTime, paused + 0.9f, paused + 1.1f);
        }

        [Fact]
        public void NextLevelNameStepsThroughTheModeThenIntoTheNextMode()
        {
            GameManager game = Play();
            GameMode mode = GameMode.Career;
            // In Career, index 1 leads to level02 in the same mode. Index 50 moves the mode on to
            // Baby at level01, and in Fun, index 10 gives level10 with the mode unchanged.
            Assert.Equal("level02", game.GetNextLevelName(ref mode, game.LevelIndex));
            Assert.Equal(GameMode.Career, mode);
            Assert.Equal("level01", game.GetNextLevelName(ref mode, 50));
            Assert.Equal(GameMode.Baby, mode);
            mode = GameMode.Fun;
            Assert.Equal("level10", game.GetNextLevelName(ref mode, 10));
            Assert.Equal(GameMode.Fun, mode);
        }
    }
}
