using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>The enemies' hits on the knight and the knight's on them, as the levels call them.</summary>
    [Collection("Game")]
    public class EnemyRulesTests
    {
        readonly GameHarness game;

        public EnemyRulesTests(GameHarness game)
        {
            this.game = game;
            game.WaitUntil(() => game.Screens.isLoaded, 3000);
        }

        /// <summary>One update at 60 per second.</summary>
        internal static GameTime Frame()
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        }

        [Fact]
        public void BowmenShootTheKnightAndFallToTheLanceWithASquadBonus()
        {
            game.Do(() =>
            {
                Bowmen bowmen = new Bowmen(game.Game);
                bowmen.load(ref game.Screens.models);
                bowmen.set(1, 1);
                int health = 100, score = 0;

                // The knight waits 150 short of the first archer, in his line: arrows cross him.
                Vector3 knight = bowmen.pos[0] - new Vector3(0, 0, 150);
                Vector3 idle = knight;
                for (int i = 0; i < 300 && health == 100; i++)
                    bowmen.Update(Frame(), knight, idle, new Vector3(0, 0, 2), ref health, ref score);
                Assert.True(health < 100);
                Assert.True(bowmen.playHit);
                Assert.Equal(0, score);

                // A lance step that crosses an archer's plane within 10 of him bests him; a miss
                // by more does not.
                bowmen.Update(Frame(), knight, bowmen.pos[1] + new Vector3(11, 0, 1), new Vector3(0, 0, 2), ref health, ref score);
                Assert.False(bowmen.bested[1]);
                for (int i = 0; i < 5; i++)
                    bowmen.Update(Frame(), knight, bowmen.pos[i] + new Vector3(3, 3, 1), new Vector3(0, 0, 2), ref health, ref score);
                Assert.All(bowmen.bested, Assert.True);
                // One for each archer and five for the squad.
                Assert.Equal(10, score);
            });
        }
    
        [Fact]
        public void DeathRollersStrikeTheKnightOnceAndTheirRidersFallToTheLanceWithASquadBonus()
        {
            game.Do(() =>
            {
                DeathRollers rollers = new DeathRollers(game.Game);
                rollers.load(ref game.Screens.models);
                rollers.set(1, 1);
                int health = 100, score = 0;
                Vector3 still = new Vector3(0, 0, 2);

                // The knight rides on in the first ball's line until he draws level with it.
                Vector3 knight = new Vector3(rollers.ballPos[0].X, 0, rollers.ballPos[0].Z - 400);
                for (int i = 0; i < 400 && !rollers.hasStruck[0]; i++)
                {
                    knight.Z += 1;
                    rollers.Update(Frame(), knight, knight, still, ref health, ref score);
                }
                Assert.Equal(95, health);
                Assert.True(rollers.playHit);
                rollers.Update(Frame(), knight, knight, still, ref health, ref score);
                Assert.Equal(95, health);

                // The second rider, who sits 15 above his ball: a lance step through his plane
                // within 8 of him unseats him.
                Vector3 rider = rollers.ballPos[1] + new Vector3(0, 15, 0);
                rollers.Update(Frame(), knight, rider + new Vector3(0, 9, 1), still, ref health, ref score);
                Assert.False(rollers.bested[1]);
                rider = rollers.ballPos[1] + new Vector3(0, 15, 0);
                rollers.Update(Frame(), knight, rider + new Vector3(4, 4, 1), still, ref health, ref score);
                Assert.True(rollers.bested[1]);
                Assert.Equal(2, score);
                // Unseating the first rider as well pays two more and five for the squad.
                rollers.Update(Frame(), knight, rollers.ballPos[0] + new Vector3(4, 19, 1), still, ref health, ref score);
                Assert.True(rollers.bested[0]);
                Assert.Equal(9, score);
            });
        }
    
        [Fact]
        public void GhostRidersStrikeTheKnightOnceAndFallToTheLanceWithASquadBonus()
        {
            game.Do(() =>
            {
                GhostRiders riders = new GhostRiders(game.Game);
                riders.load(ref game.Screens.models);
                riders.farPlaneDist = 1000;
                riders.set(4, 1);
                int health = 100, score = 0;
                Vector3 step = new Vector3(0, 0, 20);

                // The knight rides at the first rider, who rides at him, until it is within 20.
                Vector3 knight = new Vector3(0, 12, riders.pos[0].Z - 600);
                for (int i = 0; i < 600 && !riders.hasStruck[0]; i++)
                {
                    knight.Z += 1;
                    riders.Update(Frame(), knight, knight, step, ref health, ref score);
                }
                Assert.Equal(92, health);
                Assert.True(riders.playHit);
                riders.Update(Frame(), knight, knight, step, ref health, ref score);
                Assert.Equal(92, health);

                // A lance step through a rider's plane within about 8.9 of him bests him.
                riders.Update(Frame(), knight, riders.pos[1] + new Vector3(0, 9, 10), step, ref health, ref score);
                Assert.False(riders.bested[1]);
                for (int u = 0; u < 5; u++)
                    riders.Update(Frame(), knight, riders.pos[u] + new Vector3(2, 2, 10), step, ref health, ref score);
                Assert.All(riders.bested, Assert.True);
                // Two for each rider and five for the squad.
                Assert.Equal(15, score);
            });
        }

        /// <summary>
        /// Holds the knight still in the row's line until an arrow crosses him, then steps the lance
        /// through each rider's plane where the last update left him.
        /// </summary>
        static void ShotAtThenBested(Action<Vector3, Vector3, Vector3> update, Vector3 knight,
                                     Func<bool> hit, Func<int, Vector3> rider, bool[] bested)
        {
            Vector3 still = new Vector3(0, 0, 2);
            for (int i = 0; i < 600 && !hit(); i++)
                update(knight, knight, still);
            Assert.True(hit());
            for (int u = 0; u < 5; u++)
                update(knight, rider(u) + new Vector3(2, 2, 1), still);
            Assert.All(bested, Assert.True);
        }

        [Fact]
        public void HawkArchersShootTheKnightAndFallToTheLance()
        {
            game.Do(() =>
            {
                HawkArchers archers = new HawkArchers(game.Game);
                archers.load(ref game.Screens.models);
                archers.set(1, 1);
                int health = 100, score = 0;
                Vector3 knight = new Vector3(0, 12, GameHarness.Field<float>(archers, "activateZ") + 1);
                ShotAtThenBested((k, p, d) => archers.Update(Frame(), k, p, d, ref health, ref score), knight,
                                 () => health < 100, u => archers.actualPos[u], archers.bested);
                Assert.True(archers.playHit);
                // One for each archer and five for the row.
                Assert.Equal(10, score);
            });
        }

        [Fact]
        public void HorseArchersShootTheKnightAndFallToTheLance()
        {
            game.Do(() =>
            {
                HorseArchers archers = new HorseArchers(game.Game);
                archers.load(ref game.Screens.models);
                archers.set(2, 1);
                int health = 100, score = 0;
                Vector3 knight = new Vector3(0, 12, GameHarness.Field<float>(archers, "activateZ") + 1);
                ShotAtThenBested((k, p, d) => archers.Update(Frame(), k, p, d, ref health, ref score), knight,
                                 () => health < 100, u => archers.pos[u], archers.bested);
                Assert.True(archers.playHit);
                Assert.True(score >= 5);
            });
        }
    
        [Fact]
        public void SwordsmenStrikeOnceWhenTheKnightReachesThemAndFallToTheLance()
        {
            game.Do(() =>
            {
                Swordsmen swordsmen = new Swordsmen(game.Game);
                swordsmen.load(ref game.Screens.models);
                swordsmen.set(1, 1);
                swordsmen.farPlaneDist = 1800;
                int health = 100, score = 0;
                Vector3 still = new Vector3(0, 0, 2);

                // The knight rides at the first soldier, in his line, until he has struck.
                Vector3 knight = new Vector3(swordsmen.pos[0].X, 12, swordsmen.pos[0].Z - 300);
                for (int i = 0; i < 400 && !swordsmen.hasStruck[0]; i++)
                {
                    knight.Z += 1;
                    knight.X = swordsmen.pos[0].X;
                    swordsmen.Update(Frame(), knight, knight, still, ref health, ref score);
                }
                Assert.True(health <= 95);
                Assert.True(swordsmen.playHit);

                // A lance step through a soldier's plane within 8 of him bests him.
                int before = score;
                Vector3 soldier = swordsmen.pos[4];
                swordsmen.Update(Frame(), knight, soldier + new Vector3(9, 0, 1), still, ref health, ref score);
                Assert.False(swordsmen.bested[4]);
                soldier = swordsmen.pos[4];
                swordsmen.Update(Frame(), knight, soldier + new Vector3(5, 5, 1), still, ref health, ref score);
                Assert.True(swordsmen.bested[4]);
                Assert.Equal(before + 1, score);
            });
        }

        [Fact]
        public void BonusTargetsPayFiveForALanceThroughThem()
        {
            game.Do(() =>
            {
                BonusTargets targets = new BonusTargets(game.Game, 1);
                targets.load();
                int health = 100, score = 0;
                Vector3 step = new Vector3(0, 0, 10);
                targets.Update(Frame(), Vector3.Zero, targets.pos[1] + new Vector3(10, 1, 5), step, ref health, ref score);
                Assert.False(targets.bested[1]);
                targets.Update(Frame(), Vector3.Zero, targets.pos[1] + new Vector3(6, 6, 5), step, ref health, ref score);
                Assert.True(targets.bested[1]);
                Assert.Equal(5, score);
                targets.Update(Frame(), Vector3.Zero, targets.pos[1] + new Vector3(0, 0, 5), step, ref health, ref score);
                Assert.Equal(5, score);
                Assert.Equal(100, health);
            });
        }

        [Fact]
        public void GateOpensWhenTheLanceTouchesItsShield()
        {
            game.Do(() =>
            {
                OpenableGate gate = new OpenableGate(game.Game);
                gate.load();
                gate.set(2, 1);
                Vector3 shield = GameHarness.Field<Vector3>(gate, "shieldPos");
                gate.Update(Frame(), shield + new Vector3(0, 13, 0));
                Assert.False(gate.hit);
                gate.Update(Frame(), shield + new Vector3(8, 8, 9));
                Assert.True(gate.hit);
                for (int i = 0; i < 20; i++)
                    gate.Update(Frame(), Vector3.Zero);
                Assert.Equal(-MathHelper.PiOver2, GameHarness.Field<float>(gate, "openRot"), 4);
            });
        }

        /// <summary>
        /// Level 4's tree trunks and Level 5's house walls: riding into one costs 10 health once,
        /// and riding just beside it costs nothing.
        /// </summary>
        [Fact]
        public void TreesAndHousesStrikeTheKnightRidingIntoThemOnce()
        {
            Level4 level4 = game.Screens.level4;
            Level5 level5 = game.Screens.level5;
            Assert.True(level4.loadContent(ref game.Screens.models));
            Assert.True(level5.loadContent(ref game.Screens.models));
            game.Do(() =>
            {
                // The riders and soldiers of those sectors are put back where they wait far behind.
                GameHarness.Field<GhostRiders>(level4, "ghostRiders").set(4, 1);
                foreach (string group in new[] { "bowmen1", "swordsmen1", "swordsmen2" })
                    GameHarness.Field<dynamic>(level5, group).set(5, 1);
                // Sector 4 checks tree group 7, whose first trunk stands at X -3, Z 5173 and hits
                // under 7.75 across; sector 3 group 4's third trunk, at X -46, Z 3081; sector 5
                // checks the wall at Z 9568 from X 18 to 106.
                RideThrough(level4, 4, 5173, -3 + 7, -3 + 8);
                RideThrough(level4, 3, 3081, -46 + 7, -46 + 8);
                RideThrough(level5, 5, 9568, 19, 17);
            });
        }

        static void RideThrough(LevelTemplate level, int sector, float z, float into, float beside)
        {
            foreach (float x in new[] { into, beside })
            {
                level.reset();
                GameHarness.SetField(level, "sector", sector);
                // Held in line from 50 short, so no steering is left in the stick average.
                level.knightPos = new Vector3(0, 0, z - 50);
                while (level.knightPos.Z < z + 7)
                {
                    level.knightPos.X = x;
                    level.Update(Frame());
                }
                Assert.Equal(x == into ? 90 : 100, level.health);
            }
            level.reset();
        }
    }
}
