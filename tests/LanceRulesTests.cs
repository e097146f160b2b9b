using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>The lance and the knight under LevelTemplate's rules, on Level 3 with the gamepad.</summary>
    [Collection("Game")]
    public class LanceRulesTests
    {
        readonly GameHarness game;
        readonly Level3 level;

        public LanceRulesTests(GameHarness game)
        {
            this.game = game;
            game.ToTitle();
            game.WaitUntil(() => game.Screens.isLoaded3, 3000);
            level = game.Screens.level3;
        }

        /// <summary>Sets the sticks and buttons, lets SDL take them, then updates the level.</summary>
        void Ride(int frames, Action<GameHarness> pad)
        {
            game.Do(() => pad(game));
            game.Frames(2);
            game.Do(() =>
            {
                for (int i = 0; i < frames; i++)
                    level.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
            });
        }

        void Start(int controlStyle, bool invertY)
        {
            game.Do(() =>
            {
                level.reset();
                level.controlStyle = controlStyle;
                level.invertY = invertY;
            });
            // Sticks centred; a released trigger is the bottom of SDL's axis.
            Ride(40, p => { for (int axis = 0; axis < 6; axis++) p.SetAxis(axis, axis < 4 ? 0 : -1); p.SetButton(GameHarness.A, false); });
        }

        [Fact]
        public void ControlStylesAndInvertSteerTheLance()
        {
            // Style 1: the right stick held up points the tip down with invert on, up with it off.
            Start(1, true);
            Ride(40, p => p.SetAxis(3, -1));
            Assert.True(level.lanceTipPos.Y < level.handPos.Y - 5);
            Start(1, false);
            Ride(40, p => p.SetAxis(3, -1));
            Assert.True(level.lanceTipPos.Y > level.handPos.Y + 5);
            float knightX = level.knightPos.X;

            // Style 2: the right stick turns the lance a little each frame, up to its limit.
            Start(2, true);
            Ride(10, p => p.SetAxis(2, 1));
            float early = level.lanceTipPos.X - level.handPos.X;
            Ride(300, p => p.SetAxis(2, 1));
            float late = level.lanceTipPos.X - level.handPos.X;
            Assert.True(late < early - 1);
            Assert.Equal(-11 * (float)Math.Sin(0.8), late, 2);

            // Style 4: the right stick steers the knight as well; in style 1 it did not.
            Assert.Equal(0, knightX, 3);
            Start(4, true);
            Ride(40, p => p.SetAxis(2, 1));
            Assert.True(level.knightPos.X < -20);
            Start(1, true);
        }

        [Fact]
        public void ShotFliesOutThenRestsOnTheTipAgain()
        {
            Start(1, true);
            Ride(1, p => p.SetButton(GameHarness.A, true));
            Vector3 launch = level.projectileDirection;
            Assert.Equal(22, launch.Length(), 1);
            Vector3 start = level.projectilePos;
            Ride(5, p => p.SetButton(GameHarness.A, false));
            Assert.Equal(start.Z + 5 * launch.Z, level.projectilePos.Z, 1);

            Ride(10, p => { });
            Assert.False(game.Do(() => GameHarness.Field<bool>(level, "shotReleased")));
            Ride(1, p => { });
            Assert.Equal(level.lanceTipPos, level.projectilePos);
        }

        [Fact]
        public void HealthBelowOneUnhorsesTheKnightAndTheLevelStartsAgain()
        {
            Start(1, true);
            game.Do(() => { level.health = 0; level.score = 3; });
            Ride(1, p => { });
            Assert.True(level.myKnight.unHorsed);
            Assert.Equal(98, level.state);
            Ride(120, p => { });
            Assert.Equal(99, level.state);
            Ride(200, p => { });
            Assert.Equal(100, level.health);
            Assert.Equal(0, level.score);
            Assert.False(level.myKnight.unHorsed);
        }
    }
}
