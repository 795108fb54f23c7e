/*
 * Checks the tween library: the AnimationContainer classes, their PMGUI counterparts and the
 * static coroutines of Animator, aliased here as Tweens. Each test starts its tweens, steps
 * frames, and then calls MoveNext, which reports whether a tween is still running. The tests
 * compare eased values at the midpoint of a one-second tween with pinned end values afterwards.
 * They also check that RealTime tweens advance while Time.timeScale is zero, while GameTime tweens
 * stand still.
 */
using AnimationContainers;
using UnityEngine;
using Xunit;
using Tweens = AnimationContainers.Animator;

namespace Game.Tests
{
    public class TweenTests : GameTest
    {
        [Fact]
        public void TheTweensEaseTheirTargetsAndPinTheEndValueOnceOver()
        {
            Transform t = new GameObject("Target").transform;
            exSpriteFont font = new GameObject("Font").AddComponent<exSpriteFont>();
            exSprite sprite = new GameObject("Sprite").AddComponent<exSprite>();
            AnimationContainer[] tweens =
            {
                new MoveAnimation(t, Vector3.zero, new Vector3(4f, 0f, 0f), 1f, Ease.Linear) { timeMode = TimeMode.GameTime },
                new ScaleAnimation(t, Vector3.one, new Vector3(3f, 3f, 3f), 1f, Ease.InQuad) { timeMode = TimeMode.GameTime },
                new RotationAnimation(t, Vector3.zero, new Vector3(0f, 0f, 90f), 1f, Ease.OutQuad) { timeMode = TimeMode.GameTime },
                new exFontColorAnimation(font, Color.black, Color.black, Color.white, Color.red, 1f, Ease.Linear) { timeMode = TimeMode.GameTime },
                new exSpriteColorAnimation(sprite, Color.black, Color.white, 1f, Ease.InOutQuad) { timeMode = TimeMode.GameTime },
            };
            foreach (AnimationContainer tween in tweens) tween.Start();
            // The expected values are those at t = 0.5. Linear 0→4 gives 2. InQuad gives 0.25, so
            // the scale is 1 + 2·0.25 = 1.5. OutQuad gives 1 − 0.5² = 0.75, so the angle is
            // 90·0.75 = 67.5. Black→white gives r = 0.5, and black→red keeps g at 0.
            StandIn.Frames(30);
            foreach (AnimationContainer tween in tweens) Assert.True(tween.MoveNext());
            Assert.Equal(2f, t.localPosition.x, 3);
            Assert.Equal(1.5f, t.localScale.x, 3);
            Assert.Equal(67.5f, t.localEulerAngles.z, 2);
            Assert.Equal(0.5f, font.topColor.r, 3);
            Assert.Equal(0f, font.botColor.g, 3);
            Assert.Equal(0.5f, sprite.color.r, 3);
            // The sprite must have committed its change exactly once at this point.
            Assert.Equal(1, sprite.commits);
            // Another 31 frames take every tween past its end. MoveNext then returns false, and
            // targets sit exactly on their end values, not merely near them.
            StandIn.Frames(31);
            foreach (AnimationContainer tween in tweens) Assert.False(tween.MoveNext());
            Assert.Equal(new Vector3(4f, 0f, 0f), t.localPosition);
            Assert.Equal(Color.red, font.botColor);
            // Reset puts the move tween's target back at its start value.
            tweens[0].Reset();
            Assert.Equal(Vector3.zero, t.localPosition);
        }

        [Fact]
        public void RealTimeTweensRunWhileTheGameIsPausedAndGameTimeOnesWait()
        {
            Transform real = new GameObject("Real").transform, game = new GameObject("Game").transform;
            var pmMove = new AnimationContainersPMGUI.MoveAnimation(real, Vector3.zero, Vector3.one, 1f, AnimationContainersPMGUI.EasePMGUI.Linear) { timeMode = TimeMode.RealTime };
            var pmScale = new AnimationContainersPMGUI.ScaleAnimation(real, Vector3.one, new Vector3(2f, 2f, 2f), 1f, AnimationContainersPMGUI.EasePMGUI.OutCubic) { timeMode = TimeMode.RealTime };
            var pmTurn = new AnimationContainersPMGUI.RotationAnimation(real, Vector3.zero, new Vector3(0f, 90f, 0f), 1f, AnimationContainersPMGUI.EasePMGUI.Linear) { timeMode = TimeMode.RealTime };
            var gameMove = new MoveAnimation(game, Vector3.zero, Vector3.one, 1f, Ease.Linear) { timeMode = TimeMode.GameTime };
            pmMove.Start();
            pmScale.Start();
            pmTurn.Start();
            gameMove.Start();
            // With time scale at zero, only the RealTime tweens are expected to progress over the
            // 30 frames.
            Time.timeScale = 0f;
            StandIn.Frames(30);
            Assert.True(pmMove.MoveNext() && pmScale.MoveNext() && pmTurn.MoveNext());
            Assert.True(gameMove.MoveNext());
            Assert.Equal(0.5f, real.localPosition.x, 3);
            // At t = 0.5, OutCubic gives 1 − 0.5³ = 0.875, so the scale is 1 + 0.875 = 1.875. The
            // linear move gives 0.5 and the linear turn gives 45°.
            Assert.Equal(1.875f, real.localScale.x, 3);
            Assert.Equal(45f, real.localEulerAngles.y, 2);
            // The game-time move still reports running but has not moved at all.
            Assert.Equal(0f, game.localPosition.x);
        }

        [Fact]
        public void TheAnimatorCoroutinesMoveScaleTurnAndColourOnGameOrRealTime()
        {
            var host = new GameObject("Host").AddComponent<ObserverCollider>();
            Transform a = new GameObject("A").transform, b = new GameObject("B").transform, c = new GameObject("C").transform;
            exSprite sprite = new GameObject("Sprite").AddComponent<exSprite>();
            var mesh = new Mesh { vertices = new Vector3[3] };
            // MoveTo and RotateTo follow game time, while the RealTime variants follow real time.
            // All five coroutines start before time is paused.
            host.StartCoroutine(Tweens.MoveTo(a, new Vector3(2f, 0f, 0f), 1f, Ease.Linear));
            host.StartCoroutine(Tweens.ScaleToRealTime(b, new Vector3(3f, 3f, 3f), 1f));
            host.StartCoroutine(Tweens.RotateTo(c, new Vector3(0f, 0f, 90f), 1f));
            host.StartCoroutine(Tweens.LerpExSpriteColorRealTime(sprite, Color.black, Color.white, 1f, Ease.Linear));
            host.StartCoroutine(Tweens.LerpMeshColorRealTime(mesh, Color.black, Color.blue, 1f));
            Time.timeScale = 0f;
            StandIn.Frames(31);
            // After 31 paused frames, the game-time move has not started. The real-time scale
            // (1→3) and sprite colour are about half way, checked to one decimal.
            Assert.Equal(0f, a.localPosition.x);
            Assert.Equal(2f, b.localScale.x, 1);
            Assert.Equal(0.5f, sprite.color.r, 1);
            // With time restored, 1.2 s is enough for every coroutine to finish on exact end
            // values. This includes blue on each of the mesh's three vertices.
            Time.timeScale = 1f;
            StandIn.RunFor(1.2f);
            Assert.Equal(new Vector3(2f, 0f, 0f), a.localPosition);
            Assert.Equal(new Vector3(3f, 3f, 3f), b.localScale);
            Assert.Equal(90f, c.localEulerAngles.z, 3);
            Assert.Equal(Color.white, sprite.color);
            Assert.Equal(new[] { Color.blue, Color.blue, Color.blue }, mesh.colors);
        }

        [Fact]
        public void APingPongAnimationGoesBackAndForthUntilStopped()
        {
            var host = new GameObject("Host").AddComponent<ObserverCollider>();
            Transform t = new GameObject("Buoy").transform;
            // PingPongAnimation takes MoveTo as a delegate and moves the target between up and
            // down, taking 1 s each way.
            host.StartCoroutine(Tweens.PingPongAnimation(Tweens.MoveTo, t, Vector3.up, Vector3.down, 1f, host));
            StandIn.RunFor(0.5f);
            // Half a second in, the buoy is about midway between y = 1 and y = −1.
            Assert.InRange(t.localPosition.y, -0.1f, 0.1f);
            Assert.True(StandIn.RunUntil(() => t.localPosition == Vector3.up, 40));
            Assert.True(StandIn.RunUntil(() => t.localPosition == Vector3.down, 70));
            Assert.True(StandIn.RunUntil(() => t.localPosition == Vector3.up, 70));
            StandIn.Frames(5);
            // Stopping the host's coroutines ends the ping-pong, and the position then stays
            // fixed.
            host.StopAllCoroutines();
            float stopped = t.localPosition.y;
            StandIn.RunFor(0.5f);
            Assert.Equal(stopped, t.localPosition.y);
        }
    }
}
