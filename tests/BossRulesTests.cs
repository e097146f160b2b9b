using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using static JoustingGame.Tests.EnemyRulesTests;

namespace JoustingGame.Tests
{
    /// <summary>
    /// The bosses of Levels 4 to 7 against the knight and the lance, updated as their levels update
    /// them, with the level's own steps between their phases.
    /// </summary>
    [Collection("Game")]
    public class BossRulesTests
    {
        readonly GameHarness game;

        public BossRulesTests(GameHarness game)
        {
            this.game = game;
            game.WaitUntil(() => game.Screens.isLoaded, 3000);
        }

        static void Until(Func<bool> done, Action step, int most)
        {
            for (int i = 0; i < most && !done(); i++)
                step();
            Assert.True(done());
        }

        /// <summary>A lance step that ends just past the target's plane, 2 off it in X and Y.</summary>
        static readonly Vector3 Through = new Vector3(2, 2, 10), Step = new Vector3(0, 0, 20);

        /// <summary>
        /// Boss4 and Boss7a: the ball charged while the fight runs strikes a knight left alone, the
        /// spikes strike him only in their lanes, and the lance hits the wizard while it charges,
        /// one hit a cycle, until it fades away.
        /// </summary>
        void FightWizard(dynamic boss, int firstPhaseHits, int hits)
        {
            boss.load();
            boss.reset();
            int health = 100, score = 0, bossHealth = 100;
            boss.activeBossPos = new Vector3(0, 0, 100);
            Vector3 knight = new Vector3(48, 12, 0);
            Vector3 lance = knight;
            Action update = () => boss.Update(Frame(), knight, lance, Step, ref health, ref score, ref bossHealth);

            Until(() => boss.state == 2, update, 300);
            Until(() => health < 100, update, 200);
            Assert.Equal(95, health);
            Assert.True(boss.playHit);

            // The spikes rise 50 past the wizard; the knight crossing 7 short of them is struck in
            // a spike's lane and not between lanes.
            Until(() => boss.attackMode == 1 && boss.attackCounter > 75, update, 300);
            knight = new Vector3(48, 12, 143);
            update();
            Assert.Equal(95, health);
            knight = new Vector3(0, 12, 143);
            update();
            Assert.Equal(85, health);
            knight = new Vector3(48, 12, 0);

            // The level moves each odd state on as it sends the riders, and the defeated state 9.
            Until(() => boss.state == 11, () =>
            {
                int state = boss.state;
                if (state % 2 == 1 && state < 11)
                    boss.state++;
                bool open = boss.attackMode == 0 && boss.attackCounter > 10 && boss.attackCounter < 98 &&
                            !GameHarness.Field<bool>(boss, "hit");
                lance = open ? (Vector3)boss.wizzardPos + Through : knight;
                update();
                // The first hit ends the first phase only where one hit is all that phase takes.
                if (open && score == 1)
                    Assert.Equal(firstPhaseHits == 1 ? 3 : 2, (int)boss.state);
            }, 10000);
            Assert.Equal(hits, score);
            Assert.Equal(100 - 20 * hits, bossHealth);
            Assert.Equal(85, health);
        }

        [Fact]
        public void Boss4TakesTwoHitsThenOneAPhaseAndStrikesWithBallAndSpikes()
        {
            game.Do(() => FightWizard(new Boss4(game.Game), 2, 5));
        }

        [Fact]
        public void Boss7aTakesOneHitAPhaseAndStrikesWithBallAndSpikes()
        {
            game.Do(() => FightWizard(new Boss7a(game.Game), 1, 4));
        }

        [Fact]
        public void Boss5ShootsThroughItsOpeningsAndFallsToTenHits()
        {
            game.Do(() =>
            {
                Boss5 boss = new Boss5(game.Game);
                boss.load();
                boss.reset();
                int health = 100, score = 0, bossHealth = 100;
                boss.activeBossPos = new Vector3(0, 0, 90);
                Vector3 knight = new Vector3(0, 12, 0);
                Vector3 lance = knight;
                Action update = () => boss.Update(Frame(), knight, lance, Step, ref health, ref score, ref bossHealth);

                Until(() => boss.state == 2, update, 300);
                // The first opening's arrow strikes a knight who does not hit the rider.
                Until(() => health < 100, update, 600);
                Assert.Equal(95, health);
                Assert.True(boss.playHit);

                // Each opening takes one hit; three end the first fight, three the second, four
                // the last. The level moves states 3, 4, 6 and 7 on as its hawk archers come and go.
                Until(() => boss.state == 10, () =>
                {
                    if (boss.state == 3 || boss.state == 4 || boss.state == 6 || boss.state == 7)
                        boss.state++;
                    bool open = GameHarness.Field<bool>(boss, "shieldDown") && !GameHarness.Field<bool>(boss, "hit");
                    lance = open ? boss.actualPos + Through : knight;
                    int before = boss.state;
                    update();
                    if (open && boss.state != before)
                        Assert.Equal(before == 2 ? 70 : before == 5 ? 40 : 0, bossHealth);
                    // The falling chariot passes behind the knight.
                    if (boss.state == 9)
                        knight.Z = boss.numberTwoPos.Z + 1;
                }, 20000);
                Assert.Equal(10, score);
                Assert.Equal(0, bossHealth);
            });
        }

        [Fact]
        public void Boss6DivesAndBreathesFireAndIsBeatenAfterFiveHitDives()
        {
            game.Do(() =>
            {
                Boss6 boss = new Boss6(game.Game);
                boss.load();
                boss.reset();
                int health = 100, score = 0, bossHealth = 100;
                boss.bossBasePos = new Vector3(0, 0, 200);
                Vector3 knight = new Vector3(0, 12, 0);
                Vector3 lance = knight;
                Func<int> mode = () => GameHarness.Field<int>(boss, "attackMode");
                Func<int> counter = () => GameHarness.Field<int>(boss, "attackCounter");
                Action update = () =>
                {
                    boss.Update(Frame(), knight, lance, Step, ref health, ref score, ref bossHealth);
                    // The level keeps the fireball 15 above the ground.
                    boss.fireBallPos.Y = 15;
                };

                Until(() => boss.state == 1, update, 300);
                // A fireball is sent at the knight's X: one he stays in strikes him, one he
                // leaves by 40 misses.
                Until(() => mode() == 5 && counter() == 101, update, 1000);
                boss.playHit = false;
                Until(() => boss.playHit, update, 140);
                boss.playHit = false;
                Until(() => mode() == 6 && counter() == 101, update, 400);
                knight.X = 40;
                Until(() => mode() != 6, update, 140);
                Assert.False(boss.playHit);
                knight.X = 0;

                // A dive the lance does not meet ends with the knight told to get off.
                Until(() => mode() == 1 && counter() == 116, update, 1000);
                Assert.True(boss.playHit);
                Assert.Equal(100, bossHealth);

                // A lance within 10 in front of the diving dragon takes 20; at none left the
                // dragon falls when it next returns.
                Until(() => boss.state == 3, () =>
                {
                    lance = mode() == 1 && counter() > 40 ? boss.actualBossPos + new Vector3(2, 2, -5) : knight;
                    update();
                }, 15000);
                Assert.Equal(5, score);
                Assert.Equal(0, bossHealth);
            });
        }
    

        [Fact]
        public void FinalWizardsShieldFallsToEightStonesInARowAndAMissStartsTheNotesAgain()
        {
            Level7 level = game.Screens.level7;
            Assert.True(level.loadContent(ref game.Screens.models));
            game.Do(() =>
            {
                level.reset();
                GameHarness.SetField(level, "sector", 7);
                Func<int> sector = () => GameHarness.Field<int>(level, "sector");
                Func<int> note = () => GameHarness.Field<int>(level, "noteIndex");
                Vector3[] stones = GameHarness.Field<Vector3[]>(level, "targetStonePos");
                // The knight is put on the next stone's line, or 40 beside it, before each frame.
                int aside = 0;
                Action ride = () =>
                {
                    float x = stones.Where(stone => stone.Z >= level.knightPos.Z).OrderBy(stone => stone.Z).Select(stone => stone.X).DefaultIfEmpty(0).First();
                    level.knightPos.X = x + (x > 0 ? -aside : aside);
                    level.Update(Frame());
                };

                // The wizard glides in; then each stone ridden over sounds a note two higher.
                Until(() => sector() == 9, ride, 500);
                Until(() => note() != 0, ride, 100);
                Assert.Equal(2, note());
                aside = 40;
                Until(() => note() == 0, ride, 100);
                aside = 0;
                Until(() => sector() == 10, ride, 8 * 60 + 60);
                Assert.False(GameHarness.Field<bool>(level, "shieldUp"));
                level.reset();
            });
        }

        /// <summary>
        /// The final wizard's ball strikes the riding knight for 5 and its spikes for 10, the spikes
        /// only in their lanes: at X 24 he meets both, at X 40, between lanes, the ball alone.
        /// </summary>
        [Fact]
        public void FinalWizardsBallStrikesForFiveAndItsSpikesForTenInTheirLanes()
        {
            Level7 level = game.Screens.level7;
            Assert.True(level.loadContent(ref game.Screens.models));
            game.Do(() =>
            {
                foreach (int x in new[] { 24, 40 })
                {
                    level.reset();
                    GameHarness.SetField(level, "sector", 7);
                    var losses = new System.Collections.Generic.SortedSet<int>();
                    for (int i = 0; i < 1200; i++)
                    {
                        level.knightPos.X = x;
                        int health = level.health;
                        level.Update(Frame());
                        if (level.health < health)
                            losses.Add(health - level.health);
                    }
                    Assert.Equal(x == 24 ? new[] { 5, 10 } : new[] { 5 }, losses);
                }
                level.reset();
            });
        }

        /// <summary>
        /// Past Z 13500 the track shifts back by 3840; a ball in flight shifts with the knight and
        /// still strikes him. A ball is judged where it crosses his plane.
        /// </summary>
        [Fact]
        public void FinalWizardsBallInFlightShiftsWithTheTrack()
        {
            Level7 level = game.Screens.level7;
            Assert.True(level.loadContent(ref game.Screens.models));
            game.Do(() =>
            {
                level.reset();
                GameHarness.SetField(level, "sector", 7);
                // reset leaves the attack cycle where an earlier ride left it: start on a fireball.
                level.attackMode = 0;
                level.attackCounter = 0;
                GameHarness.SetField(level, "hitW", false);
                Action ride = () =>
                {
                    level.knightPos.X = 40;
                    level.Update(Frame());
                };
                Until(() => GameHarness.Field<int>(level, "sector") == 9, ride, 500);
                // The ball leaves the wizard's hand at frame 100, with the knight 10 short of the shift.
                Until(() => level.attackCounter == 95, ride, 300);
                level.knightPos.Z = 13485;
                int health = level.health;
                Until(() => level.attackCounter == 200, ride, 200);
                Assert.True(level.knightPos.Z < 13500 - 3840 + 200);
                Assert.Equal(health - 5, level.health);

                // A ball that crosses his plane halfway through a sideways step of 4 is judged
                // where it crossed, 14 to his side: a hit.
                Until(() => level.attackCounter == 230, ride, 100);
                Vector3 knight = level.knightPos + new Vector3(0, 0, GameHarness.Field<float>(level, "runSpeed"));
                GameHarness.SetField(level, "ballDirection", new Vector3(4, 0, -3));
                GameHarness.SetField(level, "ballPos", knight + new Vector3(16 - 4, 5.5f, -1.5f + 3));
                health = level.health;
                ride();
                Assert.Equal(health - 5, level.health);
                level.reset();
            });
        }
    }
}
