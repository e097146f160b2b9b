/*
 * Builds and runs level six: it creates the knight, the boss, the enemy groups and the bonus
 * targets, loads their content, then steps through sectors as the knight's Z grows. Each sector
 * arms its groups with set and updates only those. It also pins their Y to the terrain height map
 * and turns each playHit into a sound and a knight reaction. Past Z 8000 the boss phase keeps the
 * boss ahead of the knight and shifts every Z back when the knight gets far enough. loadContent
 * must run before Update or DrawLevel, and reset restarts a run at sector 0.
 */
using System;
using Microsoft.Xna.Framework; //making use of XNA
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace JoustingGame {
    public class Level6:LevelTemplate {


        /// <summary>
        /// This cube model is drawn as the translucent stack under the boss in DrawLevel.
        /// </summary>
        Model water3;

        Swordsmen swordsmen1;
        Swordsmen swordsmen2;
        Bowmen bowmen1;
        Bowmen bowmen2;
        DeathRollers deathRollers1;
        DeathRollers deathRollers2;
        HawkArchers hawkArchers1;
        BonusTargets bonusTargets;
        Boss6 boss;



        /// <summary>
        /// Only constructs the actors; nothing is loaded until loadContent and nothing is placed
        /// until the first Update.
        /// </summary>
        public Level6(Game game)
            : base(game) {


            myKnight = new Knight(game);
            boss = new Boss6(game);

            swordsmen1 = new Swordsmen(game);
            swordsmen2 = new Swordsmen(game);
            bowmen1 = new Bowmen(game);
            bowmen2 = new Bowmen(game);
            deathRollers1 = new DeathRollers(game);
            deathRollers2 = new DeathRollers(game);
            hawkArchers1 = new HawkArchers(game);
            bonusTargets = new BonusTargets(game, 6);

        }

        public override void Initialize() {

            base.Initialize();
        }

        /// <summary>
        /// sharedLoad runs before the actors load, and farPlaneDist is handed out only after all
        /// loading. heightMapInfo must exist before Update, which reads terrain heights every
        /// frame. The method throws if the terrain lacks a HeightMapInfo tag.
        /// </summary>
        public bool loadContent(ref modelKit m) {

            models = m;

            sharedLoad();

            //load the characters
            myKnight.LoadContent(ref m);
            boss.load();

            //load ememies
            swordsmen1.load(ref m);
            swordsmen2.load(ref m);
            bowmen1.load(ref m);
            bowmen2.load(ref m);
            deathRollers1.load(ref m);
            deathRollers2.load(ref m);
            hawkArchers1.load(ref m);

            // load bonus targets
            bonusTargets.load();

            water3 = Game.Content.Load<Model>("terrain\\cube");

            //load the level's track, landscape and skyDome
            skyDome = Game.Content.Load<Model>("terrain\\skyDome2");
            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\WayMarker");
            terrainModel = Game.Content.Load<Model>("terrain/Level6");
            heightMapInfo = terrainModel.Tag as HeightMapInfo;

            //error checking useful for troubleshooting
            if (heightMapInfo == null) {
                String errorMessage = "The terrain model did not have a HeightMapInfo " +
                                            "object attached. Are you sure you are using " +
                                            "the TerrainProcessor?";
                throw new InvalidOperationException(errorMessage);
            }

            //make the model see the terrain lighting
            lightSharedModels();

            // Each actor keeps its own copy of this float, so a later change to the level's
            // farPlaneDist does not reach them unless copied again.
            myKnight.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            swordsmen2.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            bowmen2.farPlaneDist = farPlaneDist;
            deathRollers1.farPlaneDist = farPlaneDist;
            deathRollers2.farPlaneDist = farPlaneDist;
            hawkArchers1.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;

            return true;
        }


        /// <summary>
        /// Setting sector 0 makes the next Update re-arm the first groups through set. Only the
        /// five bonus targets' flags are cleared here; DeathRollers clears its own flags in set.
        /// </summary>
        public override void reset() {

            //reset game only variables
            score = 0;
            health = 100;
            boss.reset();

            //return these variables to defaults, used so debugging of other levels can be improved by jumping directly to this one
            sector = 0;
            state = 0;

            //put the camera at a nice location
            knightPos = new Vector3(0, 0, 30);
            myKnight.reset();

            //reset bonus targets
            for (int i = 0; i < 5; i++)
                bonusTargets.bested[i] = false;

      

            bossHealth = 100;

        }
        /// <summary>
        /// The sector checks are separate ifs, not else-if. A block that advances sector therefore
        /// lets the next sector's block run in the same frame.
        /// </summary>
        public override void Update(GameTime gameTime) {

            sharedUpdate(gameTime);

            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);

            // deathRollers1 is armed here but only updated from sector 2, so until then it stands
            // still while DrawLevel already draws it.
            if (sector == 0) {
                swordsmen1.set(6, 1);
                swordsmen2.set(6, 2);
                bowmen1.set(6, 1);
                bowmen2.set(6, 2);
                hawkArchers1.set(6, 1);
                deathRollers1.set(6, 1);

                sector = 1;
            }

            if (sector == 1) {
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the swordsmen sit on the terrain
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                swordsmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen2.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen2.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the swordsmen sit on the terrain
                    swordsmen2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen2.pos[i])) + 5.5f;
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                bowmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen2.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen2.playHit = false;
                    myKnight.hit();
                }

                hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (hawkArchers1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    hawkArchers1.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the hawk archers sit on the terrain
                    hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10f;
                }



                // Past Z 3580, bowmen1 is re-placed as group 3 and hawkArchers1 is re-armed. The
                // swordsmen and bowmen2 stop updating but are still drawn.
                if (knightPos.Z > 3580) {
                    bowmen1.set(6, 3);
                    hawkArchers1.set(6, 1);
                    sector = 2;
                }
            }
            if (sector == 2) {
                // Y is pinned after Update, so the riders, placed from ballPos inside Update, use
                // the previous frame's height. The 13.5 lift keeps each ball above the ground.
                deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;
                if (deathRollers1.playHit) {
                    models.hit.Play();
                    deathRollers1.playHit = false;
                    myKnight.hit();
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (hawkArchers1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    hawkArchers1.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the hawk archers sit on the terrain
                    hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10f;
                }



                // Past Z 5350 both death-roller groups are armed, deathRollers2 for the first
                // time; DeathRollers.set clears its groups' flags again.
                if (knightPos.Z > 5350) {
                    bowmen1.set(6, 4);
                    bowmen2.set(6, 5);
                    swordsmen1.set(6, 3);
                    swordsmen2.set(6, 4);
                    deathRollers1.set(6, 2);
                    deathRollers2.set(6, 3);
                    sector = 3;
                }
            }
            if (sector == 3) {

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }

                bowmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen2.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    bowmen2.playHit = false;
                    myKnight.hit();
                }

                deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;
                if (deathRollers1.playHit) {
                    models.hit.Play();
                    deathRollers1.playHit = false;
                    myKnight.hit();
                }
                deathRollers2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                deathRollers2.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers2.ballPos[0])) + 13.5f;
                deathRollers2.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers2.ballPos[1])) + 13.5f;
                if (deathRollers2.playHit) {
                    models.hit.Play();
                    deathRollers2.playHit = false;
                    myKnight.hit();
                }


                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen1.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the swordsmen sit on the terrain
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                swordsmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (swordsmen2.playHit) {
                    models.hit.Play(0.8f, 0.5f, 0);
                    swordsmen2.playHit = false;
                    myKnight.hit();
                }

                for (int i = 0; i < 5; i++) {
                    //make the swordsmen sit on the terrain
                    swordsmen2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen2.pos[i])) + 5.5f;
                }

                // Past Z 8000 the enemy groups stop updating, the boss phase starts and state
                // rises by one.
                if (knightPos.Z > 8000) {
                    sector = 10;
                    state++;
                }

            }
            if (sector == 10) {
                // Level state follows the boss: boss state 1 sets state 2, and boss state 3 sets
                // state 4 below.
                if (boss.state == 1) state = 2;
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);
                if (boss.playHit) {
                    models.hit.Play();
                    myKnight.hit();
                    // The knight loses 10 health here, on top of whatever boss.Update takes
                    // through the same reference.
                    health -= 10;
                    boss.playHit = false;
                }
                // The boss base is kept on X 0, 200 ahead of the knight, resting on the ground;
                // the fireball is held 15 above the terrain.
                boss.bossBasePos.X = 0;
                boss.bossBasePos.Z = knightPos.Z + 200;
                boss.bossBasePos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.bossBasePos));

                boss.fireBallPos.Y = 15 + heightMapInfo.GetHeight(posOnLandscape(boss.fireBallPos));

                // Past Z 13500 the knight and every boss Z move back 3840 together, so the gaps
                // between them stay the same. For example, a knight at 13501 goes to 9661 and the
                // base at 13701 goes to 9861.
                if (knightPos.Z > 13500) {
                    knightPos.Z = knightPos.Z - 3840;
                    boss.bossBasePos.Z = boss.bossBasePos.Z - 3840;
                    boss.bossPos.Z = boss.bossPos.Z - 3840;
                    boss.fireBallPos.Z = boss.fireBallPos.Z - 3840;
                    boss.actualBossPos.Z = boss.actualBossPos.Z - 3840;
                    boss.bossTargetPos.Z = boss.bossTargetPos.Z - 3840;
                }

                if (boss.state == 3) {
                    state = 4;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the shared scene, then the boss only from sector 10, then every group in every
        /// sector (each decides whether to show itself), the bonus targets, the boss shadow, the
        /// lance and the HUD.
        /// </summary>
        public void DrawLevel() {
            sharedDraw();
            if (sector > 9) {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
            }
            swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            swordsmen2.draw(cameraPos, cameraLookAt, aspectRatio);
            bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            bowmen2.draw(cameraPos, cameraLookAt, aspectRatio);
            deathRollers1.draw(cameraPos, cameraLookAt, aspectRatio);
            deathRollers2.draw(cameraPos, cameraLookAt, aspectRatio);
            hawkArchers1.draw(cameraPos, cameraLookAt, aspectRatio);

            bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);

            // fake shadow for boss
            Vector3 hole3Pos = new Vector3(-750, -500, 0);
            // The shadow starts 500 ahead of the knight at X -750.
            hole3Pos.Z = knightPos.Z + 500;
            float alpha3 = 0.5f;
            // Blending is on only for the shadow stack and is switched off after it, so later
            // draws are opaque.
            Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;


            // Four cubes, each fainter and shifted. Alpha goes 0.5, 0.45, 0.4, 0.35 and X rises by
            // 5 each time. Z grows by q squared, so the cubes sit at knight Z +500, +500, +501 and
            // +505.
            for (int q = 0; q < 4; q++) {
                Matrix[] boneTransforms3 = new Matrix[water3.Bones.Count];
                water3.CopyAbsoluteBoneTransformsTo(boneTransforms3);

                foreach (ModelMesh mesh in water3.Meshes) {
                    foreach (BasicEffect effect in mesh.Effects) {
                        effect.Alpha = alpha3;
                        // Scale 0.5 and the translation follow the bone transform; the rotation by
                        // 0 changes nothing.
                        effect.World = boneTransforms3[mesh.ParentBone.Index] * Matrix.CreateScale(0.5f) * Matrix.CreateRotationY(0) * Matrix.CreateTranslation(hole3Pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                hole3Pos.Y += 0.1f;
                hole3Pos.X += 5;
                hole3Pos.Z += q * q * 1f;
                alpha3 -= 0.05f;
            }
            Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;


            // The lance is hidden once state reaches 98; the HUD draws in every state.
            if (state < 98) drawLance();
            drawHud();
        }
    }
}
