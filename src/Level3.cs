/*
 * Runs the third level of a jousting game: it loads the terrain and scenery, then moves groups of
 * enemies, guard towers, a fort and a boss through numbered sectors as the knight advances along
 * Z. `loadContent` must run before `Update` or `DrawLevel`, because `heightMapInfo`, the models
 * and each component's content come only from it. Each frame, `Update` runs the block for the
 * current `sector`. That block updates the groups in play, snaps their Y to the terrain, turns
 * each group's `playHit` flag into a sound and a knight reaction, and moves to the next sector
 * once `knightPos.Z` passes that sector's threshold. `health` and `score` are shared with every
 * group by `ref`, and `reset` restores them along with the sector, boss and tower flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace JoustingGame
{
    public class Level3 : LevelTemplate
    {
        Model tree1, guardTower;
        /// <summary>
        /// Only indices 0 to 3 are filled, in `loadContent`. `checkTowerCol` sends index 4 to the
        /// fort's two towers instead of this array.
        /// </summary>
        Vector3[] towerPosses = new Vector3[5];

        Swordsmen swordsmen1;
        Swordsmen swordsmen2;
        Bowmen bowmen1;
        HorseArchers horseArchers1;
        HorseArchers horseArchers2;
        BonusTargets bonusTargets;
        Trebuchets trebuchet1;
        OpenableFort fort;
        Boss3 boss;

        Model forest;

        /// <summary>
        /// One flag per tower index. A flag is set when the knight touches that tower and is
        /// cleared only by `loadContent` or `reset`, so each tower costs health once per run.
        /// </summary>
        bool[] towerHit = new bool[6];


        /// <summary>
        /// Only creates the components; none of them has content until `loadContent` runs.
        /// </summary>
        public Level3(Game game)
            : base(game)
        {
            myKnight = new Knight(game);
            swordsmen1 = new Swordsmen(game);
            swordsmen2 = new Swordsmen(game);
            bowmen1 = new Bowmen(game);
            horseArchers1 = new HorseArchers(game);
            horseArchers2 = new HorseArchers(game);
            bonusTargets = new BonusTargets(game, 3);
            trebuchet1 = new Trebuchets(game);
            fort = new OpenableFort(game);
            boss = new Boss3(game);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        
        /// <summary>
        /// Stores the shared model kit, runs the base class's shared loading, loads every
        /// component, then loads the level's own models. It returns true on success and throws if
        /// the terrain lacks height data.
        /// </summary>
        public bool loadContent(ref modelKit m)
        {
            models = m;
            sharedLoad();
            myKnight.LoadContent(ref m);
            swordsmen1.load(ref m);
            swordsmen2.load(ref m);
            bowmen1.load(ref m);
            horseArchers1.load(ref m);
            horseArchers2.load(ref m);
            bonusTargets.load();
            trebuchet1.load();
            fort.load();
            boss.load();

            skyDome = Game.Content.Load<Model>("terrain\\skyDome2");
            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\WayMarker");
            tree1 = Game.Content.Load<Model>("Models\\Scenery\\treeGroup1");
            guardTower = Game.Content.Load<Model>("Models\\Scenery\\guardTower1");
            terrainModel = Game.Content.Load<Model>("terrain\\Level3");
            // `as` gives null when the terrain model's `Tag` holds no `HeightMapInfo`, so the
            // check below stops loading before `GetHeight` calls in `Update` could fail on a null.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;

            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo object attached. Are you sure you are using the TerrainProcessor?";

                throw new InvalidOperationException(message);
            }

            // `lightSharedModels` is the base class's step; `lightModels` adds default lighting to
            // the tree group only.
            lightSharedModels(); lightModels();

            // Tower Z values match the sectors that check them: tower 0 (Z 1269) in sector 1,
            // before the 1435 threshold; tower 1 (2239) in sector 2; towers 2 and 3 (5545 and
            // 4682) in sector 3.
            towerPosses[0] = new Vector3(157, -465, 1269);
            towerPosses[1] = new Vector3(-42, -455, 2239);
            towerPosses[2] = new Vector3(-129, -366, 5545);
            towerPosses[3] = new Vector3(91, -441, 4682);

            towerHit[0] = false;
            towerHit[1] = false;
            towerHit[2] = false;
            towerHit[3] = false;
            towerHit[4] = false;
            towerHit[5] = false;

            // Every component gets the level's far-plane distance, so they clip at the same depth
            // as the level's own drawing.
            myKnight.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            swordsmen2.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            horseArchers1.farPlaneDist = farPlaneDist;
            horseArchers2.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;
            trebuchet1.farPlaneDist = farPlaneDist;
            fort.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;

            return true;
        }

        /// <summary>
        /// Walks every mesh of the tree model and switches each `BasicEffect` to default lighting;
        /// it expects every effect on those meshes to be a `BasicEffect`.
        /// </summary>
        void lightModels()
        {
            foreach (ModelMesh mesh in tree1.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }
        }


        /// <summary>
        /// Puts the level back at its start for a replay: sector 0, state 0, full health and boss
        /// health, knight at Z 30, five bonus targets cleared, and all six tower flags cleared.
        /// Group setups are not touched here; sector 0 and later sector changes reapply them
        /// through `set`.
        /// </summary>
        public override void reset()
        {
            score = 0;
            health = 100;
            boss.reset();
            sector = 0;
            state = 0;
            knightPos = new Vector3(0, 0, 30);
            myKnight.reset();
            for (int i = 0; i < 5; i++)
                bonusTargets.bested[i] = false;
            bossHealth = 100;
            towerHit[0] = false;
            towerHit[1] = false;
            towerHit[2] = false;
            towerHit[3] = false;
            towerHit[4] = false;
            towerHit[5] = false;
        }

        /// <summary>
        /// The sector blocks are separate `if`s, not `else if`, so when one block raises `sector`,
        /// the next block also runs in the same frame. For example, sector 0 moves to 1 and the
        /// sector 1 updates run at once.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            sharedUpdate(gameTime);

            // Bonus targets are updated in every sector, outside the sector state machine.
            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);

            if (sector == 0)
            {
                // Sector 0 only configures the first groups and falls straight through to sector
                // 1.
                swordsmen1.set(3, 1);
                swordsmen2.set(3, 2);
                bowmen1.set(3, 1);
                sector++;
            }

            if (sector == 1)
            {
                checkTowerCol(0);

                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                // The group raises `playHit`; clearing it here makes the sound and the knight's
                // hit reaction happen once per hit, not once per frame.
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    // Each group has five members. Foot soldiers stand 5.5 units above the terrain
                    // height at their X/Z; horse archers below use 10.
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                swordsmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen2.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen2.pos[i])) + 5.5f;
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                // Passing Z 1435 reconfigures the next wave. `swordsmen1` is reused with a new
                // setup rather than a new object.
                if (knightPos.Z > 1435)
                {
                    horseArchers1.set(3, 1);
                    horseArchers2.set(3, 2);
                    swordsmen1.set(3, 4);
                    trebuchet1.set(3, 1);
                    sector++;
                }
            }

            if (sector == 2)
            {
                checkTowerCol(1);

                horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    horseArchers1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                }

                horseArchers2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    horseArchers2.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers2.pos[i])) + 10;
                }

                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                // Passing Z 3180 reuses `swordsmen1`, `bowmen1` and `horseArchers1` with new
                // setups for sector 3.
                if (knightPos.Z > 3180)
                {
                    swordsmen1.set(3, 3);
                    bowmen1.set(3, 2);
                    horseArchers1.set(3, 3);
                    sector++;
                }
            }

            if (sector == 3)
            {
                checkTowerCol(2);
                checkTowerCol(3);

                // The trebuchet gets only the projectile position, not the knight's health or
                // score.
                trebuchet1.Update(gameTime, projectilePos);

                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    horseArchers1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                }

                // Passing Z 5817 sets up the fort and five groups for sector 4.
                if (knightPos.Z > 5817)
                {
                    swordsmen1.set(3, 5);
                    swordsmen2.set(3, 6);
                    bowmen1.set(3, 3);
                    fort.setFort(3, 1);
                    horseArchers1.set(3, 4);
                    horseArchers2.set(3, 5);
                    sector++;
                }
            }

            if (sector == 4)
            {
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                swordsmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen2.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen2.pos[i])) + 5.5f;
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    horseArchers1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                }

                horseArchers2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    horseArchers2.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers2.pos[i])) + 10;
                }

                fort.Update(gameTime, projectilePos);

                // Index 4 checks the fort's towers and, once the fort is hit, its gateway.
                checkTowerCol(4);

                // Sector 5 is entered without any `set` call; the boss needs no setup here.
                if (knightPos.Z > 8380)
                {
                    sector++;
                }
            }

            if (sector == 5)
            {
                // In sector 5 the boss's `playHit` is not checked, so no hit sound comes from the
                // boss yet. The boss is held 100 units ahead of the knight with Y on the terrain.
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);

                boss.activeBossPos.Z = knightPos.Z + 100;
                boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                boss.chariotPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.chariotPos));

                // Boss state 2 ends the approach: the level state becomes 2 and the fight sector
                // begins.
                if (boss.state == 2)
                {
                    state = 2;
                    sector++;
                }
            }

            if (sector == 6)
            {
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);
                if (boss.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    boss.playHit = false;
                    myKnight.hit();
                }

                boss.activeBossPos.Z = knightPos.Z + 100;
                boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                boss.chariotPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.chariotPos));

                // States 3 and 6 each start a horse-archer wave: the group is reconfigured, all
                // five riders are moved to X -400, and the boss state is advanced at once. This
                // runs the spawn only once and gives 4 or 7.
                if ((boss.state == 3) || (boss.state == 6))
                {
                    horseArchers1.set(3, 1);

                    for (int i = 0; i < 5; i++)
                        horseArchers1.pos[i].X = -400;

                    boss.state++;
                }

                // A wave ends when the group is switched off or all five riders are bested. State
                // 4 then becomes 5; the matching check below moves 7 to 8.
                if (boss.state == 4)
                {
                    if ((!horseArchers1.on) || (horseArchers1.bested[0] && horseArchers1.bested[1] && horseArchers1.bested[2] && horseArchers1.bested[3] && horseArchers1.bested[4]))
                    {
                        boss.state++;
                    }
                }

                // Archers keep moving through states 4, 5, 7 and 8, but only while the group is
                // on.
                if ((boss.state == 4) || (boss.state == 5) || (boss.state == 7) || (boss.state == 8))
                {
                    if (horseArchers1.on)
                    {
                        horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                        if (horseArchers1.playHit)
                        {
                            models.hit.Play(0.8f, 0.5f, 0f);
                            horseArchers1.playHit = false;
                            myKnight.hit();
                        }
                        for (int i = 0; i < 5; i++)
                        {
                            horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                        }
                    }
                }

                if (boss.state == 7)
                {
                    if ((!horseArchers1.on) || (horseArchers1.bested[0] && horseArchers1.bested[1] && horseArchers1.bested[2] && horseArchers1.bested[3] && horseArchers1.bested[4]))
                    {
                        boss.state++;
                    }
                }

                // Boss health below 1 sets level state 3; the boss's own state may still run on.
                if (bossHealth < 1)
                {
                    state = 3;
                }
            }

            // Checked every frame, outside the sector blocks, so boss state 10 sets level state 4
            // whatever the sector.
            if (boss.state == 10)    state = 4;           

            // Past Z 13500 the knight is moved back 3840 units, together with the three boss
            // positions and all five horse archers, so their spacing is kept. For example, Z 13510
            // becomes 9670. Other groups are not shifted.
            if (knightPos.Z > 13500)
            {
                knightPos.Z -= 3840;
                boss.activeBossPos.Z -= 3840;
                boss.chariotPos.Z -= 3840;
                boss.numberTwoPos.Z -= 3840;
                for (int i = 0; i < 5; i++)
                    horseArchers1.pos[i].Z -= 3840;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Hits the knight once per tower. It tests squared X/Z distance against 630, about 25.1
        /// units of radius. For example, a knight 20 units along X and 10 along Z from tower 0
        /// gives 400 + 100 = 500, which is a hit. A hit costs 10 health, plays the sound at default
        /// settings and sets the flag.
        /// </summary>
        public void checkTowerCol(int t)
        {
            if (!towerHit[t])
            {
                if (t < 4)
                {
                    if ((Math.Pow(knightPos.X - towerPosses[t].X, 2) + Math.Pow(knightPos.Z - towerPosses[t].Z, 2)) < 630)
                    {
                        health -= 10;
                        models.hit.Play();
                        myKnight.hit();
                        towerHit[t] = true;
                    }
                }
                else
                {
                    // Either fort tower, at `towerPos` or `opTowerPos`, counts with the same
                    // radius.
                    if ((Math.Pow(knightPos.X - fort.towerPos.X, 2) + Math.Pow(knightPos.Z - fort.towerPos.Z, 2)) < 630
                        || (Math.Pow(knightPos.X - fort.opTowerPos.X, 2) + Math.Pow(knightPos.Z - fort.opTowerPos.Z, 2)) < 630)
                    {
                        health -= 10;
                        models.hit.Play();
                        myKnight.hit();
                        towerHit[t] = true;
                    }
                    else if (fort.hit)
                    {
                        // Once the fort is hit, a thin band also counts: Z within 1 unit before
                        // `towerPos.Z`, and X between the two towers' X values. This expects
                        // `opTowerPos.X` to be the smaller X.
                        if (knightPos.Z > fort.towerPos.Z - 1 && knightPos.Z < fort.towerPos.Z && knightPos.X < fort.towerPos.X && knightPos.X > fort.opTowerPos.X)
                        {
                            health -= 10;
                            models.hit.Play();
                            myKnight.hit();
                            towerHit[t] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every group is drawn each frame whatever the sector; guard towers are drawn only in the
        /// sectors that test them for collisions. The boss appears from sector 5 on. The shared
        /// scene draws after the level's objects, the lance only while `state` is below 98, and the
        /// HUD last so it sits on top.
        /// </summary>
        public void DrawLevel()
        {
            swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            swordsmen2.draw(cameraPos, cameraLookAt, aspectRatio);
            bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            horseArchers1.draw(cameraPos, cameraLookAt, aspectRatio);
            horseArchers2.draw(cameraPos, cameraLookAt, aspectRatio);
            trebuchet1.draw(cameraPos, cameraLookAt, aspectRatio);
            fort.draw(cameraPos, cameraLookAt, aspectRatio);

            if (sector == 1)
            {
                drawGuardTower(towerPosses[0]);
            }

            if (sector == 2)
            {
                drawGuardTower(towerPosses[1]);
            }

            if (sector == 3)
            {
                drawGuardTower(towerPosses[2]);
                drawGuardTower(towerPosses[3]);
            }

            if (sector > 4)
            {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
            }

            bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);

            sharedDraw();

            if (state<98)
                drawLance();
            drawHud();

        }

        /// <summary>
        /// Each mesh uses its bone transform, then a 0.25 scale, then a move to `towerPos`, in that
        /// order, so the scale does not change the position. View and projection are rebuilt per
        /// effect with a 45-degree field of view, near plane 1 and the shared far plane.
        /// </summary>
        public void drawGuardTower(Vector3 towerPos)
        {
            Matrix[] transforms = new Matrix[guardTower.Bones.Count];
            guardTower.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in guardTower.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.25f) * Matrix.CreateTranslation(towerPos);
                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1, farPlaneDist);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Markers repeat every `terrainScale * 7` along Z. `offsetZ` snaps the first row to the
        /// grid point at or behind the knight, and five rows are drawn from there. With a period of
        /// 210 and the knight at Z 1000, `offsetZ` is 160 and the rows fall at 840, 1050 and so on.
        /// </summary>
        protected override void drawWaymarkers()
        {
            int offsetZ = (int)knightPos.Z % ((int)terrainScale * 7);
            for (int i = 0; i < 5; i++)
            {
                //left side
                Vector3 tempPos = new Vector3(-maxKnightX - 10, 0, knightPos.Z - offsetZ + i * terrainScale * 7);
                // Off the heightmap, Y is left as it was: 0 for a marker, or the last height set
                // for a tree, since `tempPos` is reused.
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(tempPos)))
                {
                    tempPos.Y = heightMapInfo.GetHeight(posOnLandscape(tempPos));
                }
                drawPart(wayMarker, tempPos, 0f);
                tempPos.X = maxKnightX + 10;
                for(int j = 0; j < 3; j++)
                {
                    // Steps add `j` plus a third of the period, so the three trees fall about one,
                    // two and three thirds of a period past the marker. The last lands about 3
                    // units beyond the next row's Z.
                    tempPos.Z += (j + terrainScale*7/3);
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(tempPos)))
                    {
                        tempPos.Y = heightMapInfo.GetHeight(posOnLandscape(tempPos));
                    }
                    drawPart(tree1, tempPos, 0f);
                }
            }
        }
    }
}
