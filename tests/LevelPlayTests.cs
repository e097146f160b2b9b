/*
 * Plays campaign levels 1, 2, 4, 5, 6 and 7 from the lobby to their tallies through the shared
 * harness. Each test gives Play a target chooser and, where needed, a lane chooser. Each is a
 * function built once from the level's boss and foe groups and called by PlayToTally as play goes
 * on. It returns the position to aim the lance at or the X to ride in, or null to leave that to
 * the harness. Start reaches the wanted level by passing each earlier level at its tally, and a
 * CampaignTests instance supplies the lobby route and the cleanup that Dispose runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>
    /// Behind the purchase check: each level played from the lobby's Start Next Level through its
    /// boss to its tally, with the gamepad, and back to the lobby.
    /// </summary>
    [Collection("Game")]
    public class LevelPlayTests : IDisposable
    {
        readonly GameHarness game;
        readonly ScreenManager screens;
        readonly CampaignTests campaign;

        public LevelPlayTests(GameHarness game)
        {
            this.game = game;
            screens = game.Screens;
            // Creating it also turns trial mode off; its Dispose turns it back on and clears the
            // levels.
            campaign = new CampaignTests(game);
        }

        public void Dispose()
        {
            campaign.Dispose();
        }

        static T Field<T>(object owner, string name)
        {
            return GameHarness.Field<T>(owner, name);
        }

        /// <summary>The nearest foe still standing within the lance's reach ahead of the knight.</summary>
        static Vector3? Foe(LevelTemplate level, params object[] groups)
        {
            Vector3? nearest = null;
            foreach (object group in groups)
            {
                // Each group type keeps its positions under its own field name, while all of them
                // share the bested flags.
                Vector3[] pos = Field<Vector3[]>(group, group is DeathRollers ? "manPos" : group is HawkArchers ? "actualPos" : "pos");
                bool[] bested = Field<bool[]>(group, "bested");
                // Only unbested foes from 20 to 300 units ahead of the knight in Z count, and the
                // smallest Z wins; the result is null when none is in that window. For example,
                // with the knight at Z 100 and foes at 110, 250 and 450, the foe at 250 is chosen.
                for (int i = 0; i < pos.Length; i++)
                    if (!bested[i] && pos[i].Z > level.knightPos.Z + 20 && pos[i].Z < level.knightPos.Z + 300 &&
                        (nearest == null || pos[i].Z < nearest.Value.Z))
                        nearest = pos[i];
            }
            return nearest;
        }

        /// <summary>
        /// Boss4's or Boss7a's wizard while it charges its ball, the only time the lance can hit
        /// it; between times the nearest of its riders.
        /// </summary>
        static Vector3 Wizard(LevelTemplate level, dynamic boss, object riders)
        {
            // boss is dynamic, so Boss4 and Boss7a both serve; their members are looked up at run
            // time.
            Vector3 wizard = boss.wizzardPos;
            // Only in attack mode 0, with the counter under 100 and before the hit flag is set, is
            // the wizard itself the target.
            if (boss.attackMode == 0 && boss.attackCounter < 100 && !Field<bool>(boss, "hit"))
                return wizard;
            // Otherwise the nearest rider in reach is the target, or the wizard when none is.
            return Foe(level, riders) ?? wizard;
        }

        /// <summary>The gap between the wizard's spikes nearest the knight, once they are about to rise.</summary>
        static float? SpikeGap(LevelTemplate level, dynamic boss, params float[] gaps)
        {
            // No lane until attack mode 1 has counted to 60.
            if (boss.attackMode != 1 || boss.attackCounter < 60)
                return null;
            // Picks the gap closest to the knight's X; with gaps -49 and 48 and the knight at X
            // 10, the distances are 59 and 38, so 48 is chosen.
            return gaps.OrderBy(gap => Math.Abs(gap - level.knightPos.X)).First();
        }

        /// <summary>From the lobby at the given level (the ones before it at their tally), starts that level.</summary>
        GameLobby Start(int number)
        {
            // ToLobby starts a fresh campaign, so the level states begin cleared.
            GameLobby lobby = campaign.ToLobby();
            LevelTemplate[] levels = campaign.Levels();
            // Each level before starts from the lobby, which begins the next one's load, as
            // GameLobby writes it, and is left at its tally.
            for (int before = 1; before < number; before++)
            {
                LevelTemplate done = levels[before - 1];
                // Waits on that level's load flag, read by name, up to the harness's 6000 limit,
                // before A can start it.
                game.WaitUntil(() => GameHarness.Field<bool>(screens, "isLoaded" + before), 6000);
                game.Press(GameHarness.A);
                game.WaitFor<GameplayScreen>();
                Assert.Equal(before, screens.onLevel);
                // State 4 is the tally, so Start leaves the level without it being played.
                game.Do(() => done.state = 4);
                game.Press(GameHarness.Start);
                game.WaitFor<GameLobby>();
            }
            // Only the wanted level is left running for the caller to play.
            game.WaitUntil(() => GameHarness.Field<bool>(screens, "isLoaded" + number), 6000);
            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(number, screens.onLevel);
            return lobby;
        }

        /// <summary>
        /// From the lobby at the given level, starts that level and plays it to its tally, then
        /// leaves it for the lobby at the next marker.
        /// </summary>
        void Play(int number, Func<LevelTemplate, Func<Vector3?>> target, Func<LevelTemplate, Func<float?>> lane = null)
        {
            GameLobby lobby = Start(number);
            LevelTemplate level = campaign.Levels()[number - 1];
            // lane?.Invoke gives null when a test passes no lane chooser; 25000 bounds the play.
            game.PlayToTally(level, target(level), 25000, lane?.Invoke(level));

            Assert.True(level.score > 0);
            Assert.InRange(level.health, 1, 100);
            // The final score is checked 320 frames after the tally is reached, against health
            // plus score.
            game.Frames(320);
            Assert.Equal(level.health + level.score, level.finalScore);
            game.Press(GameHarness.Start);
            game.WaitFor<GameLobby>();
            // Leaving the level moves the lobby on by one.
            Assert.Equal(number + 1, game.Do(() => Field<int>(lobby, "level")));
        }

        [Fact]
        public void Level1PlaysThroughTheAirshipToItsTally()
        {
            Play(1, level =>
            {
                // Read once here; the returned function then reads the boss afresh on each call.
                Boss1 boss = Field<Boss1>(level, "boss");
                return () =>
                {
                    // Aims only from sector 6 and in boss states 2, 6 or 10; at other times the
                    // harness rides on.
                    if (Field<int>(level, "sector") < 6 || (boss.state != 2 && boss.state != 6 && boss.state != 10))
                        return null;
                    // The first of the four parts whose flag is set gives the target: the ship's
                    // position less that part's position field.
                    foreach (string part in new[] { "leftProp", "rightProp", "leftPeddler", "rightPeddler" })
                        if (Field<bool>(boss, part))
                            return boss.shipPos - Field<Vector3>(boss, part + "Pos");
                    return null;
                };
            });
        }
    
        [Fact]
        public void Level2PlaysThroughTheWaggonsToItsTally()
        {
            Play(2, level =>
            {
                Boss2 boss = Field<Boss2>(level, "boss");
                Bowmen archers = Field<Bowmen>(level, "bowmen1");
                return () =>
                {
                    // Before sector 5 there is no target.
                    if (Field<int>(level, "sector") < 5)
                        return null;
                    // State 1 uses the first shield pair and archers 0 and 1, and state 2 the
                    // second pair and archers 2 to 4; an unhit shield comes before any archer.
                    string[] shields = boss.state == 1 ? new[] { "L1", "R1" } : boss.state == 2 ? new[] { "L2", "R2" } : new string[0];
                    foreach (string shield in shields)
                        if (!Field<bool>(boss, "hitShield" + shield))
                            return Field<Vector3>(boss, "shieldPos" + shield);
                    int[] onWaggon = boss.state == 1 ? new[] { 0, 1 } : boss.state == 2 ? new[] { 2, 3, 4 } : new int[0];
                    foreach (int i in onWaggon)
                        if (!archers.bested[i])
                            return archers.pos[i];
                    // In state 3 the target is numberTwoPos; any other state gives none.
                    return boss.state == 3 ? Field<Vector3>(boss, "numberTwoPos") : (Vector3?)null;
                };
            });
        }

        [Fact]
        public void Level4PlaysThroughTheWizardToItsTally()
        {
            Play(4, level =>
            {
                Boss4 boss = Field<Boss4>(level, "boss");
                object riders = Field<object>(level, "ghostRiders");
                object[] foes = { riders, Field<object>(level, "swordsmen1"), Field<object>(level, "bowmen1"), Field<object>(level, "bowmen2") };
                // The nearest foe of four groups before sector 6, then the wizard or its riders.
                return () => Field<int>(level, "sector") < 6 ? Foe(level, foes) : Wizard(level, boss, riders);
            }, level =>
            {
                Boss4 boss = Field<Boss4>(level, "boss");
                // Spike gaps at -150, -49, 48 and 150 are used only from sector 6.
                return () => Field<int>(level, "sector") < 6 ? null : SpikeGap(level, boss, -150, -49, 48, 150);
            });
        }

        [Fact]
        public void Level5PlaysThroughTheChariotToItsTally()
        {
            Play(5, level =>
            {
                Boss5 boss = Field<Boss5>(level, "boss");
                HawkArchers hawks = Field<HawkArchers>(level, "hawkArchers1");
                object[] foes = { Field<object>(level, "swordsmen1"), Field<object>(level, "swordsmen2"), Field<object>(level, "bowmen1"),
                                  Field<object>(level, "horseArchers1"), Field<object>(level, "deathRollers1"), hawks,
                                  Field<object>(level, "hawkArchers2") };
                return () =>
                {
                    // Before sector 7 the target is the nearest foe of seven groups, and after it
                    // the boss. In states 4 and 7, while the first hawk group is on, the first of
                    // its five archers still unbested comes first.
                    if (Field<int>(level, "sector") < 7)
                        return Foe(level, foes);
                    if ((boss.state == 4 || boss.state == 7) && hawks.on)
                        for (int i = 0; i < 5; i++)
                            if (!hawks.bested[i])
                                return hawks.actualPos[i];
                    return boss.actualPos;
                };
            });
        }

        [Fact]
        public void Level6PlaysThroughTheDragonToItsTally()
        {
            Play(6, level =>
            {
                Boss6 boss = Field<Boss6>(level, "boss");
                object[] foes = { Field<object>(level, "swordsmen1"), Field<object>(level, "swordsmen2"), Field<object>(level, "bowmen1"),
                                  Field<object>(level, "bowmen2"), Field<object>(level, "hawkArchers1"),
                                  Field<object>(level, "deathRollers1"), Field<object>(level, "deathRollers2") };
                // Foes before sector 10, then always the boss.
                return () => Field<int>(level, "sector") < 10 ? Foe(level, foes) : boss.actualBossPos;
            }, level =>
            {
                // While a fireball comes the knight keeps 40 to the side of it.
                Boss6 boss = Field<Boss6>(level, "boss");
                return () =>
                {
                    int mode = Field<int>(boss, "attackMode");
                    // The lane is set only from sector 10, in attack modes 3, 5 or 6, once the
                    // counter is at least 100.
                    if (Field<int>(level, "sector") < 10 || (mode != 3 && mode != 5 && mode != 6) || Field<int>(boss, "attackCounter") < 100)
                        return null;
                    // For example, a fireball at X -30 puts the knight at 10, and one at 60 puts
                    // him at 20.
                    return boss.fireBallPos.X + (boss.fireBallPos.X < 0 ? 40 : -40);
                };
            });
        }

        [Fact]
        public void Level7PlaysThroughTheWizardsToItsTally()
        {
            Play(7, level =>
            {
                Boss7a boss = Field<Boss7a>(level, "boss");
                object riders = Field<object>(level, "ghostRiders");
                return () =>
                {
                    int sector = Field<int>(level, "sector");
                    // Sectors 3 and 4 hold the wizard fight, and sectors 9 to 16 aim at the
                    // level's actualBossPos; elsewhere there is no target.
                    if (sector == 3 || sector == 4)
                        return Wizard(level, boss, riders);
                    return sector >= 9 && sector <= 16 ? Field<Vector3>(level, "actualBossPos") : (Vector3?)null;
                };
            }, level =>
            {
                Boss7a boss = Field<Boss7a>(level, "boss");
                Vector3[] stones = Field<Vector3[]>(level, "targetStonePos");
                return () =>
                {
                    int sector = Field<int>(level, "sector");
                    // Only the two inner gaps, in the same sectors as the wizard target.
                    if (sector == 3 || sector == 4)
                        return SpikeGap(level, boss, -49, 48);
                    // While the final wizard's shield is up the knight rides over the next stone.
                    if (sector == 9 || sector == 11 || sector == 13)
                        return stones.Where(stone => stone.Z >= level.knightPos.Z).OrderBy(stone => stone.Z).First().X;
                    return null;
                };
            });
        }

        /// <summary>
        /// In a campaign level the pause menu's Restart Level takes the knight back to his start,
        /// and Quit Game resets the level and returns to the lobby at the same marker.
        /// </summary>
        [Fact]
        public void Level4PauseRestartsAndQuitsToTheLobby()
        {
            // Start(4) passes levels 1 to 3 at their tallies first.
            GameLobby lobby = Start(4);
            LevelTemplate level = screens.level4;
            game.Frames(60);
            float ridden = game.Do(() => level.knightPos.Z);
            // Sixty frames of riding must carry the knight past Z 60, so that a restart can be
            // seen.
            Assert.True(ridden > 60);
            // Pause with Start, then Down picks Restart Level, which must leave the knight behind
            // where he was.
            game.Pause(GameHarness.Start, GameHarness.Down);
            game.WaitFor<GameplayScreen>();
            Assert.True(game.Do(() => level.knightPos.Z) < ridden);

            // Up from the pause menu's first entry reaches Quit Game, whose box A confirms.
            game.Pause(GameHarness.Start, GameHarness.Up);
            game.WaitFor<MessageBoxScreen>();
            game.Press(GameHarness.A);
            game.WaitFor<GameLobby>();
            Assert.DoesNotContain(game.ScreenStack(), s => s is GameplayScreen);
            // The lobby is still at level 4, and the level's state is reset to 0.
            Assert.Equal(4, game.Do(() => Field<int>(lobby, "level")));
            Assert.Equal(0, game.Do(() => level.state));
        }
    }
}
