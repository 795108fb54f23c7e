/*
 * Checks HUD parts both inside a running level and on their own: the end panel that slides with
 * dialogs and end-game states, the checkpoint label's timed and persistent messages, InfoPanel's
 * vehicle sheet, and exSpriteFontLayout's wrapping and scaling. Level tests create their extra
 * objects in the Scenes.RegisterGame callback, so those objects exist when the level starts. Time
 * is then driven through StandIn, and the tests assert positions, texts and states.
 */
using ParkingGame.Gameplay;
using ParkingGame.Story;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HudTests : GameTest
    {
        [Fact]
        public void TheHudElementSlidesInAtTheEndOfAGameAndOutAfterADialog()
        {
            GameObjectAnimation panel = null;
            Scenes.RegisterGame(() =>
            {
                new GameObject("Story").AddComponent<StoryManager>();
                var go = new GameObject("EndPanel");
                // The object stays inactive until its components are configured, so their start-up
                // sees firstFramePosition, duration and guiMembers already set.
                go.SetActive(false);
                panel = go.AddComponent<GameObjectAnimation>();
                panel.firstFramePosition = new Vector3(0f, -10f, 0f);
                panel.duration = 0.5f;
                var hud = go.AddComponent<HUDElementAnimationController>();
                hud.guiMembers = new[] { new GameObject("Button").AddComponent<GUIMember>() };
                go.SetActive(true);
            });
            GameManager game = Scenes.PlayLevel();
            // At level start the panel rests at firstFramePosition, y = -10.
            Assert.Equal(-10f, panel.transform.localPosition.y);
            // Starting a dialog puts the panel at 0 without any frame running. Finishing the
            // dialog starts a 0.5 s slide back.
            StoryManager.Instance.OnDialogStarted();
            Assert.Equal(0f, panel.transform.localPosition.y);
            StoryManager.Instance.OnDialogFinished();
            StandIn.RunFor(0.25f);
            // After 0.25 s of the 0.5 s slide the panel is about halfway from 0 to -10. A range is
            // checked instead of exactly -5, and 0.3 s more ends the slide at -10.
            Assert.InRange(panel.transform.localPosition.y, -7f, -3f);
            StandIn.RunFor(0.3f);
            Assert.Equal(-10f, panel.transform.localPosition.y);

            Scenes.DriveTo(game.Vehicle, 20f);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameAnimation, 300));
            // Once the end-game animation starts, the panel slides in to 0 within 0.6 s. The
            // end-game screen sends it back to -10.
            StandIn.RunFor(0.6f);
            Assert.Equal(0f, panel.transform.localPosition.y);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
            Assert.Equal(-10f, panel.transform.localPosition.y);
        }

        [Fact]
        public void TheCheckpointLabelShowsTimedAndPersistentMessagesAndHidesOnRestart()
        {
            CheckPointCounter counter = null;
            // CheckPointCounter works with an exSpriteFont on the same object, so the font is
            // added first.
            Scenes.RegisterGame(() => counter = new GameObject("Label").AddComponent<exSpriteFont>().gameObject.AddComponent<CheckPointCounter>());
            GameManager game = Scenes.PlayLevel();
            Assert.Same(counter, CheckPointCounter.instance);
            Assert.False(counter.GetFontActive());
            // A message with a single colour enables the font and sets its bottom colour to that
            // colour.
            counter.SetMessage(Color.red, "Checkpoint 1", 2f);
            Assert.True(counter.font.enabled);
            Assert.Equal(Color.red, counter.font.botColor);
            StandIn.RunFor(1.5f);
            // The second message, set at 1.5 s, restarts the timer. At 2.5 s, past the first
            // message's 2 s, the label still shows, and it hides only by 3.6 s, 2.1 s after the
            // second message.
            counter.SetMessage(Color.yellow, Color.green, "Checkpoint 2", 2f);
            StandIn.RunFor(1f);
            Assert.True(counter.GetFontActive());
            Assert.Equal("Checkpoint 2", counter.GetText());
            StandIn.RunFor(1.1f);
            Assert.False(counter.GetFontActive());

            counter.SetFontActive(true);
            // With no duration the message stays, still visible after 5 s.
            counter.SetMessage(Color.white, "Park here");
            StandIn.RunFor(5f);
            Assert.True(counter.GetFontActive());
            game.Vehicle.Rigidbody.velocity = Vector3.forward;
            StandIn.Frame();
            game.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            Assert.True(StandIn.RunUntil(() => game.GameState == GameState.EndGameScreen, 300));
            // Restarting the level hides even a persistent message.
            game.RestartLevel();
            Assert.False(counter.GetFontActive());
        }

        [Fact]
        public void TheInfoPanelShowsTheSheetOfTheVehicleForTheDifficulty()
        {
            var go = new GameObject("Info");
            InfoPanel panel = go.AddComponent<InfoPanel>();
            // Each field gets its own exSpriteFont so that its text can be read back separately.
            panel.inputFields = new InfoPanel.InputFields
            {
                speed = go.AddComponent<exSpriteFont>(), steering = go.AddComponent<exSpriteFont>(), axles = go.AddComponent<exSpriteFont>(),
                weight = go.AddComponent<exSpriteFont>(), lenght = go.AddComponent<exSpriteFont>()
            };
            panel.units = new InfoPanel.Units();
            // Two entries match Car1 on Normal, and the 60mph result shows the first one is used.
            // Default Units append mph, tn and m to speed, weight and length.
            panel.vehicleInfos = new[]
            {
                new InfoPanel.VehicleInfo { carType = VehicleType.Car1, gameMode = GameDifficulty.Normal, speed = 60f, steering = "front", axles = 2f, weight = 1.5f, length = 4.2f },
                new InfoPanel.VehicleInfo { carType = VehicleType.Car1, gameMode = GameDifficulty.Normal, speed = 99f },
            };
            panel.LoadCarInfo(VehicleType.Car1, GameDifficulty.Normal);
            Assert.Equal(new[] { "60mph", "front", "2", "1.5tn", "4.2m" },
                new[] { panel.inputFields.speed.text, panel.inputFields.steering.text, panel.inputFields.axles.text, panel.inputFields.weight.text, panel.inputFields.lenght.text });
            // Car2 has no entry: the preview type still changes, the fields keep the Car1 texts,
            // and "INFO NOT FOUND" is logged.
            panel.LoadCarInfo(VehicleType.Car2, GameDifficulty.Normal);
            Assert.Equal(VehicleType.Car2, panel.previewCarType);
            Assert.Equal("60mph", panel.inputFields.speed.text);
            Assert.Contains(StandIn.Logged, l => l.Value == "INFO NOT FOUND");
        }

        [Fact]
        public void TheFontLayoutWrapsWordsAtTheMaximumWidthWithoutAnEmptyFirstRowAndShrinksPastTheRowLimit()
        {
            var go = new GameObject("Text");
            go.AddComponent<exSpriteFont>();
            exSpriteFontLayout layout = go.AddComponent<exSpriteFontLayout>();
            layout.MaxWidth = 10f;
            layout.maxRows = 2;
            // A frame runs so the layout has started before text is assigned.
            StandIn.Frame();
            layout.text = "the quick brown fox jumps";
            // Width 10 fits two words per row, and each row keeps its trailing space before the
            // newline. Three rows exceed maxRows 2, so SetFontScale shrinks both axes by 2/3, that
            // is maxRows / Rows.
            Assert.Equal("the quick \nbrown fox \njumps", layout.SpriteFont.text);
            Assert.Equal(3, layout.Rows);
            Assert.True(layout.SpriteFont.useMultiline);
            Assert.Equal(new Vector2(2f / 3f, 2f / 3f), layout.SetFontScale());
            layout.text = "Supercalifragilistic car";
            // A word wider than the limit stays whole on the first row instead of leaving an empty
            // row before it. Two rows fit the limit, so the scale stays one.
            Assert.Equal("Supercalifragilistic \ncar", layout.SpriteFont.text);
            Assert.Equal(Vector2.one, layout.SetFontScale());
        }
    }
}
