/*
 * Runs one jousting level as a sector-by-sector state machine driven by the knight's Z position
 * along the track. The constructor creates the boss, knight, enemy groups, bonus targets and gate;
 * `loadContent` loads them with the scenery and terrain and must run before `Update` or
 * `DrawLevel`, because both read the terrain height map. `Update` advances `sector` when the
 * knight passes fixed Z thresholds, calls `set` on the enemy groups for the next stretch, applies
 * fixed collision bands that cost health, and snaps enemies to the ground. `health`, `score`,
 * `state` and `bossHealth` are shared with the enemy objects through `ref` arguments. `DrawLevel`
 * uses `sector` to choose which buildings and walls to draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Content;

namespace JoustingGame
{
    /// <summary>
    /// Level content layered on `LevelTemplate`; the inherited fields `sector`, `state`,
    /// `knightPos`, `health` and `score` carry progress between `Update` and `DrawLevel`.
    /// </summary>
    public class Level2 : LevelTemplate
    {
        /// <summary>
        /// Six wall placements drawn only while `sector` is 1, each paired in `DrawLevel` with its
        /// own small Z-axis tilt.
        /// </summary>
        Vector3 wall1pos = new Vector3(-454, -595, 543);
        Vector3 wall2pos = new Vector3(-354, -605, 543.1f);
        Vector3 wall3pos = new Vector3(-254, -599, 543);

        Vector3 wall4pos = new Vector3(-72, -585, 543);
        Vector3 wall5pos = new Vector3(28, -575, 543.1f);
        Vector3 wall6pos = new Vector3(128, -554, 543);

        /// <summary>
        /// Three wall placements drawn only while `sector` is 3.
        /// </summary>
        Vector3 wall7pos = new Vector3(-341, -595, 7000);
        Vector3 wall8pos = new Vector3(-155, -593, 7000);
        Vector3 wall9pos = new Vector3(-55, -588, 7000.1f);

        /// <summary>
        /// Enters play in sector 4; `DrawLevel` draws it only once `sector` is greater than 3.
        /// </summary>
        Boss2 boss;

        Bowmen bowmen1;
        BonusTargets bonusTargets;
        Swordsmen swordsmen1;
        HorseArchers horseArchers1;
        DeathRollers deathRollers1;
        OpenableGate gate1;
        Model wall;
        Model cottage;
        Model mediumHouse;
        Model largeHouse;
        Model church;
        
        /// <summary>
        /// Frame countdown for sector 4: it is set to 200 on entry and decremented once per
        /// `Update` call.
        /// </summary>
        int miscTimer;

        /// <summary>
        /// Only constructs the level's entities; nothing is loaded until `loadContent` runs.
        /// </summary>
        public Level2(Game game)
            : base(game)
        {
            boss = new Boss2(game);
            myKnight = new Knight(game);
            bowmen1 = new Bowmen(game);
            bonusTargets = new BonusTargets(game, 2);
            swordsmen1 = new Swordsmen(game);
            horseArchers1 = new HorseArchers(game);
            deathRollers1 = new DeathRollers(game);
            gate1 = new OpenableGate(game);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Shared assets from `sharedLoad` come first, then each entity loads from the same model
        /// kit. The terrain check runs after every other load, so a bad terrain model throws only
        /// after the other content is already in memory.
        /// </summary>
        public bool loadContent(ref modelKit m)
        {
            models = m;
            sharedLoad();
            boss.load();
            myKnight.LoadContent(ref m);
            bowmen1.load(ref m);
            bonusTargets.load();
            swordsmen1.load(ref m);
            horseArchers1.load(ref m);
            deathRollers1.load(ref m);
            gate1.load();
            //Loading models//
            wall = Game.Content.Load<Model>("Models\\Scenery\\greyStoneWall");
            cottage = Game.Content.Load<Model>("Models\\Scenery\\greyStoneSmallCottage");
            church = Game.Content.Load<Model>("Models\\Scenery\\greyStoneSmallChurch");
            largeHouse = Game.Content.Load<Model>("Models\\Scenery\\greyStoneLargeHouse");
            mediumHouse = Game.Content.Load<Model>("Models\\Scenery\\greyStoneMediumHouse1");
            skyDome = Game.Content.Load<Model>("terrain\\skyDome2");
            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\WayMarker");
            terrainModel = Game.Content.Load<Model>("terrain/Level2");
            // `Update` depends on this height map for all ground snapping. The `as` cast yields
            // null when the terrain's Tag is any other type, and the check below turns that into
            // an exception.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;
            //END Loading Models//

            //Checking heightMap loaded//
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                    "object attached. Are you sure you are using the " +
                    "TerrainProcessor?";

                // Fails loading outright instead of letting the first `GetHeight` call in `Update`
                // hit a null reference.
                throw new InvalidOperationException(message);
            }
            //End Heightmap Check//
            lightSharedModels();
            // Empty here, so only the lighting from `lightSharedModels` is applied.
            lightModels();

            //Far distances//
            boss.farPlaneDist = farPlaneDist;
            // Copies one far-plane distance to every entity, so that each projection matrix clips
            // at the same depth as the level's own scenery.
            myKnight.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            horseArchers1.farPlaneDist = farPlaneDist;
            deathRollers1.farPlaneDist = farPlaneDist;
            gate1.farPlaneDist = farPlaneDist;
            // Returns true on every path that reaches this point; a missing height map throws
            // instead of returning false.
            return true;
        }

        public bool unLoad()
        {
            return false;
        }

        /// <summary>
        /// Has no body, so calling it has no effect.
        /// </summary>
        private void lightModels()
        {
        }
        /// <summary>
        /// Puts the level back at sector 0, so the next `Update` calls `set` on the sector 1
        /// enemies again. The knight is placed at Z 30, before every sector threshold.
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
            // Clears exactly five bonus-target slots, so `bested` must hold at least five entries.
            for (int i = 0; i < 5; i++) bonusTargets.bested[i] = false;
            bossHealth = 100;
        }

        /// <summary>
        /// Sectors 0, 1 and 2 are linked by else-if, so those transitions take effect on the
        /// following frame. Sectors 3, 4 and 5 are separate `if` blocks, so when one of them
        /// increments `sector`, the next block also runs in the same frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //LOGIC//
            if (sector == 0) //actual gameplay code misses these out where triggers for sector changes are
            {
                // Runs for a single frame: it sets up the first stretch and moves straight to
                // sector 1. Its enemies are not updated until the next call.
                bowmen1.set(2, 1);
                swordsmen1.set(2, 1);
                gate1.set(2, 1);
                sector++;
                state = 1; //use lance
               
            }
            else if (sector == 1)
            {
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    // Each group sets its own `playHit` flag. The level plays the sound, clears
                    // the flag so the sound plays once per hit, and runs the knight's hit
                    // reaction.
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    // Done after `Update`, so the swordsmen are drawn standing 5.5 units above the
                    // terrain at wherever they moved this frame. The loop assumes `pos` holds at
                    // least five entries.
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                gate1.Update(gameTime, projectilePos);
                // The gate counts only while the knight's Z is within 0.5 of the gate's Z. The
                // check repeats every frame, so each frame spent in the band costs another 10
                // health.
                if (knightPos.Z > (gate1.pos.Z - 0.5f) && knightPos.Z < (gate1.pos.Z + 0.5f))
                {
                    // If the gate is not hit, any X below 226 collides. If it is hit, the knight
                    // still collides when X is below gate X + 2 or between gate X + 60 and 226.
                    // For example, with the gate hit, gate X + 30 passes and gate X + 1 costs 10
                    // health. Any X of 226 or more always passes.
                    if ((!gate1.hit && knightPos.X < 226) ||
                        (knightPos.X < gate1.pos.X + 2 || (knightPos.X > gate1.pos.X + 60 && knightPos.X < 226)))
                    {
                        models.hit.Play();
                        health -= 10;
                        myKnight.hit();
                    }
                }
                // Fixed obstacle band whose X range (-272 to -226) and Z (762) sit close to the
                // first cottage `DrawLevel` places at (-230, 763).
                if (knightPos.Z > (761.5f) && knightPos.Z < (762.5f))
                {
                    if (knightPos.X < -226 && knightPos.X > -272)
                    {
                        models.hit.Play();
                        health -= 10;
                        myKnight.hit();
                    }
                }
                // Band whose X range (-210 to -140) and Z (870) sit close to the second cottage at
                // (-206, 871).
                if (knightPos.Z > (869.5f) && knightPos.Z < (870.5f))
                {
                    if (knightPos.X < -140 && knightPos.X > -210)
                    {
                        models.hit.Play();
                        health -= 10;
                        myKnight.hit();
                    }
                }
                // Passing Z 1800 calls `set` on the groups for sector 2. Swordsmen and the gate
                // stop being updated from then on.
                if (knightPos.Z > 1800)
                {
                    bowmen1.set(2, 2);
                    horseArchers1.set(2, 1);
                    deathRollers1.set(2, 1);
                    sector++;
                }
            }
            else if (sector == 2)
            {
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }
                horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    horseArchers1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    // Horse archers are lifted 10 units above the ground, compared with 5.5 for
                    // swordsmen.
                    horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10f;
                }
                deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                // Only two balls are snapped, so the death rollers are assumed to have at least
                // two `ballPos` entries.
                deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;
                if (deathRollers1.playHit)
                {
                    models.hit.Play();
                    deathRollers1.playHit = false;
                    myKnight.hit();
                }

                // Any X below -177 inside this band costs 10 health; no lower bound applies.
                if (knightPos.Z > (4543.5f) && knightPos.Z < (4544.5f))
                {
                    if (knightPos.X < -177)
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }
                // Sector 3 brings back swordsmen and the gate, and calls `set` on bowmen and horse
                // archers again with new second arguments.
                if (knightPos.Z > 4590)
                {
                    sector++;
                    swordsmen1.set(2, 2);
                    bowmen1.set(2, 3);
                    horseArchers1.set(2, 2);
                    gate1.set(2, 2);
                }
            }

            // A plain `if`, so sector 3 logic already runs in the frame where sector 2 crossed Z
            // 4590.
            if (sector == 3)
            {
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }
                horseArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (horseArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    horseArchers1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10f;
                }
                gate1.Update(gameTime, projectilePos);
                // This gate band sits at Z 6997, next to the `wall7pos`–`wall9pos` row at Z 7000.
                if (knightPos.Z > (6996.5f) && knightPos.Z < (6997.5f))
                {
                    if (knightPos.X < 46)
                    {
                        // The opening lies between X -230 and -167, and it passes only once the
                        // gate is hit. For example, X -200 with the gate hit is safe; X -100, or
                        // any X below 46 before the hit, costs 10 health.
                        if (!gate1.hit || ((knightPos.X >= -167 || knightPos.X <= -230)))
                        {
                            myKnight.hit();
                            models.hit.Play();
                            health -= 10;
                        }
                    }
                }
                // The following bands are fixed obstacles, two X ranges in this one. Each is 1 Z
                // unit deep and costs 10 health per frame inside it.
                if (knightPos.Z > (6127.5f) && knightPos.Z < (6128.5f))
                {
                    if ((knightPos.X < -14 && knightPos.X > -82) ||
                        (knightPos.X < -194 && knightPos.X > -263))
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }
                if (knightPos.Z > (6242.5f) && knightPos.Z < (6243.5f))
                {
                    if (knightPos.X < -92 && knightPos.X > -143)
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }
                if (knightPos.Z > (6283.5f) && knightPos.Z < (6284.5f))
                {
                    if (knightPos.X < -69 && knightPos.X > -96)
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }
                if (knightPos.Z > (6404.5f) && knightPos.Z < (6405.5f))
                {
                    if (knightPos.X < 34 && knightPos.X > -12)
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }
                if (knightPos.Z > (6460.5f) && knightPos.Z < (6461.5f))
                {
                    if (knightPos.X < -201 && knightPos.X > -288)
                    {
                        myKnight.hit();
                        models.hit.Play();
                        health -= 10;
                    }
                }

                // Passing Z 8000 starts the boss sector and places the boss 100 units ahead of the
                // knight at X -50.
                if (knightPos.Z > 8000)
                {
                    sector++;
                    boss.activeBossPos = new Vector3(-50, 0, knightPos.Z + 100);
                    boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                    // Gives sector 4 200 frames before sector 5 starts.
                    miscTimer = 200;
                }
            }
            if (sector == 4)
            {
                // For 200 frames the boss is kept 100 units ahead of the knight and its parts are
                // snapped to the ground without an on-map check. On the 201st frame the else
                // branch moves to sector 5.
                if (miscTimer > 0)
                {
                    miscTimer--;
                    boss.activeBossPos.Z = knightPos.Z + 100;
                    boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                    boss.waggon1pos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.waggon1pos));
                    boss.waggon2pos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.waggon2pos));
                    boss.leadCarPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.leadCarPos));
                    // Boss hits are not turned into sounds or knight reactions during this phase;
                    // only sector 5 checks `boss.playHit`.
                    boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score,ref bossHealth);
                }
                else
                {
                    // Bowmen are set up here because in sector 5 they ride on the boss wagons.
                    sector++;
                    bowmen1.set(2, 0);
                    state = 2; //use lance AND sword
                }
            }
            if (sector == 5)
            {
                boss.activeBossPos.Z = knightPos.Z + 100;
                // Unlike sector 4, each part is snapped only when `IsOnHeightmap` accepts its
                // position; otherwise it keeps its previous Y.
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.activeBossPos)))
                    boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.waggon1pos)))
                    boss.waggon1pos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.waggon1pos));
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.waggon2pos)))
                    boss.waggon2pos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.waggon2pos));
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.leadCarPos)))
                    boss.leadCarPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.leadCarPos));

                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);
                if (boss.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    boss.playHit = false;
                    myKnight.hit();
                }

                // In boss state 1, bowmen 0 and 1 stand on wagon 1, 15 units either side of its X
                // and 45 above its Y. Bowmen 2 to 4 take wagon 2's X and Y offsets but a fixed Z
                // of 20000.
                if (boss.state == 1)
                {
                    bowmen1.pos[0].X = boss.waggon1pos.X - 15;
                    bowmen1.pos[0].Y = boss.waggon1pos.Y + 45;
                    bowmen1.pos[0].Z = boss.waggon1pos.Z;
                    bowmen1.pos[1].X = boss.waggon1pos.X + 15;
                    bowmen1.pos[1].Y = boss.waggon1pos.Y + 45;
                    bowmen1.pos[1].Z = boss.waggon1pos.Z;

                    bowmen1.pos[2].X = boss.waggon2pos.X - 20;
                    bowmen1.pos[2].Y = boss.waggon2pos.Y + 43;
                    bowmen1.pos[2].Z = 20000;
                    bowmen1.pos[3].X = boss.waggon2pos.X + 20;
                    bowmen1.pos[3].Y = boss.waggon2pos.Y + 43;
                    bowmen1.pos[3].Z = 20000;
                    bowmen1.pos[4].X = boss.waggon2pos.X;
                    bowmen1.pos[4].Y = boss.waggon2pos.Y + 50;
                    bowmen1.pos[4].Z = 20000;
                }
                // In boss state 2, bowmen 2 to 4 move to wagon 2's own Z, at X offsets of -20, +20
                // and 0.
                if (boss.state == 2)
                {
                    bowmen1.pos[2].X = boss.waggon2pos.X - 20;
                    bowmen1.pos[2].Y = boss.waggon2pos.Y + 43;
                    bowmen1.pos[2].Z = boss.waggon2pos.Z;
                    bowmen1.pos[3].X = boss.waggon2pos.X + 20;
                    bowmen1.pos[3].Y = boss.waggon2pos.Y + 43;
                    bowmen1.pos[3].Z = boss.waggon2pos.Z;
                    bowmen1.pos[4].X = boss.waggon2pos.X;
                    bowmen1.pos[4].Y = boss.waggon2pos.Y + 50;
                    bowmen1.pos[4].Z = boss.waggon2pos.Z;
                }

                // Bowmen update after being placed, so this frame's shots and hits use the
                // positions on the wagons.
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                // Runs before the boss-state check, so when the boss is in state 6, the assignment
                // of 4 below replaces 3 in the same frame.
                if (bossHealth < 1)
                {
                    state = 3; //triumphant fanfare - no weaps
                }
                if (boss.state == 6) state = 4; //freeze game when state == 4
                // Copies five flags from the bowmen into the boss every frame, so the boss sees
                // which wagon archers are already bested.
                for (int i = 0; i < 5; i++)
                {
                    boss.archersBested[i] = bowmen1.bested[i];
                }
                // Only the knight and the wagon positions are wrapped. activeBossPos follows on its
                // own because it is reset to knightPos.Z + 100 at the top of this block each
                // frame.
                if (knightPos.Z > 13500)
                {
                    // Subtracts 3840 (384 × 10) from the knight and every wagon together, keeping
                    // their relative spacing. For example, a knight at Z 13501 moves to 9661.
                    knightPos.Z -= (384 * 10);
                    boss.waggon1pos.Z -= (384 * 10);
                    boss.waggon2pos.Z -= (384 * 10);
                    boss.leadCarPos.Z -= (384 * 10);
                }
            }
         
            // Runs outside every sector block, so the bonus targets are active in all sectors,
            // including the single set-up frame of sector 0.
            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);

            // Level-specific logic runs first, so the shared update sees this frame's positions
            // and health.
            sharedUpdate(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws every enemy group in every sector. Sector-specific scenery follows, then shared
        /// scenery, the lance and the HUD, which comes last so it draws over everything else.
        /// </summary>
        public void DrawLevel()
        {
            drawLandscape();

            bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);
            horseArchers1.draw(cameraPos, cameraLookAt, aspectRatio);
            deathRollers1.draw(cameraPos, cameraLookAt, aspectRatio);
            gate1.draw(cameraPos, cameraLookAt, aspectRatio);

            if (sector == 1)
            {
                //buildings
                drawHouse(cottage, new Vector3(-230, -589, 763), (float)Math.PI / 2);
                drawHouse(cottage, new Vector3(-206, -585, 871), (float)-Math.PI);

                //walls
                Matrix[] transforms = new Matrix[wall.Bones.Count];
                // Bone transforms are computed once and reused for all six wall draws, since every
                // wall is the same model.
                wall.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Only the first wall pass enables lighting. Later passes use the same
                        // BasicEffect objects of the wall model, so the setting carries over.
                        effect.EnableDefaultLighting();
                        // The bone transform is applied first, then a tilt about Z (here -0.1
                        // radians, about -5.7°), then the move to the wall position. Changing the
                        // order would swing the wall around the world origin.
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(-0.1f) * Matrix.CreateTranslation(wall1pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                // Each following pass redraws the same meshes with a different tilt and position.
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.05f) * Matrix.CreateTranslation(wall2pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.07f) * Matrix.CreateTranslation(wall3pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.1f) * Matrix.CreateTranslation(wall4pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.2f) * Matrix.CreateTranslation(wall5pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.3f) * Matrix.CreateTranslation(wall6pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                //end walls
            }
            // Sector 2 scenery is a single large house near the Z 4590 threshold.
            if (sector == 2)
            {
                drawHouse(largeHouse, new Vector3(-179, -575, 4589), 0);
            }
            // Sector 3 scenery. Its walls use their own tilts of 0, 0.05 and 0.2 radians and copy
            // the bone transforms again, because `transforms` is scoped to each sector block.
            if (sector == 3)
            {
                drawHouse(church, new Vector3(-73, -547, 6330), 0);
                drawHouse(mediumHouse, new Vector3(-285, -584, 6462), (float)Math.PI);
                drawHouse(cottage, new Vector3(-8, -555, 6462), (float)-Math.PI / 2);
                drawHouse(cottage, new Vector3(-18, -577, 6166), 0);
                drawHouse(cottage, new Vector3(-260, -574, 6133), (float)Math.PI);

                //walls
                Matrix[] transforms = new Matrix[wall.Bones.Count];
                wall.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.0f) * Matrix.CreateTranslation(wall7pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.05f) * Matrix.CreateTranslation(wall8pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                foreach (ModelMesh mesh in wall.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(0.2f) * Matrix.CreateTranslation(wall9pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }

                //end walls
            }
            // The boss is drawn in sectors 4 and 5, and in any later sector.
            if (sector > 3)
            {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
            }
            sharedDraw();
            // Every value this class assigns to `state` (0 to 4) is below 98, so those states keep
            // the lance visible.
            if (state < 98) drawLance();
            drawHud();
        }
        /// <summary>
        /// Draws one building model at `modelPos`. It turns the model a quarter turn about X, then
        /// by `modelBearing` radians about the vertical Y axis. For example, a bearing of π/2 faces
        /// it a quarter turn round, and π or -π faces it opposite to a bearing of 0.
        /// </summary>
        public void drawHouse(Model model, Vector3 modelPos, float modelBearing)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];

            model.CopyAbsoluteBoneTransformsTo(transforms); //copies the matrix transform of each bone into a corresponding matrix in transforms

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // To work out where models should be drawn
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateRotationX(-(float)Math.PI / 2) * Matrix.CreateRotationY(modelBearing) * Matrix.CreateTranslation(modelPos);

                    // View and projection match those used for the walls: a 45° field of view, a
                    // near plane of 1 and the level's `farPlaneDist`.
                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                // Draws each mesh after all of its effects are set, so every part shares the same
                // placement.
                mesh.Draw();
            }
        }
    }
}
