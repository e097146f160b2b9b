/*
 * Runs the first level: builds the knight and its enemy groups, loads their content and the
 * terrain, then each frame advances a sector state machine keyed to how far the knight has
 * travelled along Z. Each sector updates only the groups active there, snaps their positions to
 * the terrain height, and turns each group's playHit flag into a sound and a knight hit reaction.
 * Health and score are passed by reference, so groups change them directly. After the last sector
 * the boss stays ahead of the knight, and its state drives the level state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace JoustingGame
{
    public class Level1 : LevelTemplate
    {

        // Scenery models
        Model StoneLargeHouse;
        Model StoneMediumHouse1;
        Model StoneSmallCottage;
        Model StoneSmallChurch;
        Model tree1;

        /// <summary>
        /// Enemy groups are created once in the constructor and reused across sectors; set(level,
        /// wave) reconfigures them at each sector change instead of making new objects.
        /// </summary>
        Bowmen bowmen1;
        Swordsmen swordsmen1;
        DeathRollers deathRollers1;
        HawkArchers hawkArchers1;
        BonusTargets bonusTargets;

        Boss1 boss;




        public Level1(Game game)
            : base(game)
        {
            myKnight = new Knight(game);
            bowmen1 = new Bowmen(game);
            swordsmen1 = new Swordsmen(game);
            deathRollers1 = new DeathRollers(game);
            boss = new Boss1(game);
            bonusTargets = new BonusTargets(game, 1);
            hawkArchers1 = new HawkArchers(game);
        }

        /// <summary>
        /// Must run before the first Update: it stores the shared kit in models, which Update uses
        /// for hit sounds, and fills heightMapInfo, which every terrain snap needs. Returns true on
        /// success; a terrain without height data throws instead.
        /// </summary>
        public bool loadContent(ref modelKit m)
        {
            models = m;
            sharedLoad();
            myKnight.LoadContent(ref m);
            bowmen1.load(ref m);
            swordsmen1.load(ref m);
            deathRollers1.load(ref m);
            boss.load();
            bonusTargets.load();
            hawkArchers1.load(ref m);


            StoneLargeHouse = Game.Content.Load<Model>("Models\\Scenery\\StoneLargeHouse");
            StoneMediumHouse1 = Game.Content.Load<Model>("Models\\Scenery\\StoneMediumHouse1");
            StoneSmallChurch = Game.Content.Load<Model>("Models\\Scenery\\StoneSmallChurch");
            StoneSmallCottage = Game.Content.Load<Model>("Models\\Scenery\\StoneSmallCottage");
            tree1 = Game.Content.Load<Model>("Models\\Scenery\\treeGroup1");

            skyDome = this.Game.Content.Load<Model>("terrain\\skyDome2");
            wayMarker = this.Game.Content.Load<Model>("Models\\Scenery\\WayMarker");

            terrainModel = this.Game.Content.Load<Model>("terrain/Level1");

            // The terrain model must carry height data in its Tag; the as-cast yields null for any
            // other Tag, which is caught just below.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                                 "object attached. Are you sure you are using " +
                                 "the TerrainProcessor?";
                throw new InvalidOperationException(message);
            }

            lightSharedModels();
            lightModels();

            // Every entity gets the level's far plane distance so they all draw with the same
            // cutoff.
            myKnight.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            deathRollers1.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;
            hawkArchers1.farPlaneDist = farPlaneDist;

            return true;
        }

        /// <summary>
        /// Returns the level to its start: sector 0 makes the next Update set up the first waves,
        /// and the knight goes back to Z 30 on the centre line with full health.
        /// </summary>
        public override void reset()
        {
            score = 0;
            health = 100;
            boss.reset();
            sector = 0;
            state = 0; // start state
            knightPos.X = 0;
            knightPos.Y = 0;
            knightPos.Z = 30f;
            myKnight.reset();
            bossHealth = 100;
            

        }


        private void lightModels()
        {
            
        }

        public override void Update(GameTime gameTime)
        {

            //SharedUpdate
            sharedUpdate(gameTime);


            // Bonus targets update in every sector, independent of the sector chain below.
            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection,
                                ref health, ref score);

            // Sector 0 only sets up the first waves and moves on at once, so enemies start
            // updating on the next frame.
            if (sector == 0)
            {
                bowmen1.set(1, 1);
                swordsmen1.set(1, 1);
                sector++;
            }


            else if (sector == 1)
            {
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                // The group's update raises playHit when it hits the knight. Clearing it here
                // makes each hit play the sound and knight reaction only once.
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                };

                // Swordsmen
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                };

                for (int i = 0; i < 5; i++)
                {
                    // Keeps each swordsman standing 5.5 units above the ground height beneath it;
                    // the loop assumes exactly five swordsmen.
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                };

                // Sector boundaries are Z distances: 2100 here, then 4310, 6100 and 7950. Crossing
                // one switches each group to its next wave.
                if (knightPos.Z > 2100f)
                {
                    sector++;
                    bowmen1.set(1, 2);
                    swordsmen1.set(1, 2);
                    deathRollers1.set(1, 1);
                };
            }

            else if (sector == 2)
            {
                // Bowmen
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                };

                // Swordsmen
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                };

                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                };

                // Death Rollers
                deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);

                // Rolling balls sit 13.5 units above the terrain, higher than swordsmen at 5.5.
                deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;

                if (deathRollers1.playHit)
                {
                    // Unlike the other groups, this hit sound uses the default volume and pitch.
                    models.hit.Play();
                    myKnight.hit();
                    deathRollers1.playHit = false;
                };

                if (knightPos.Z > 4310f)
                {
                    sector++;
                    bowmen1.set(1, 3);
                    swordsmen1.set(1, 3);
                    deathRollers1.set(1, 2);
                };
            }

            else if (sector == 3)
            {
                // Bowmen
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                };

                // Swordsmen
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                };

                for (int i = 0; i < 5; i++)
                {
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                };

                // Death Rollers
                deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);

                deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;

                if (deathRollers1.playHit)
                {
                    models.hit.Play();
                    myKnight.hit();
                    deathRollers1.playHit = false;
                };

                if (knightPos.Z > 6100f)
                {
                    // Only the hawk archers are set up for sector 4; the earlier groups stop
                    // updating from here on.
                    sector++;
                    hawkArchers1.set(1, 1);
                };
            }

            // A plain if rather than else if, so when sector 3 advances to 4 the hawk archers
            // update in that same frame. The same holds for 4 to 5 and 5 to 6 below.
            if (sector == 4)
            {

                // HawkArchers
                hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection,
                    ref health, ref score);
                if (hawkArchers1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    hawkArchers1.playHit = false;
                    myKnight.hit();
                    
                };
                for (int i = 0; i < 5; i++)
                {
                    // Archers are placed 10 units above the terrain.
                    hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
                };

                if (knightPos.Z > 7950f)
                {
                    sector++;
                    // The level state also advances as the boss section begins.
                    state++;
                };

            }

            if (sector == 5)
            {
                // Centres the boss on X once; sector 6 then follows in the same frame.
                boss.bossBasePos.X = 0;
                sector++;
            }

            if (sector == 6)
            {

                // The boss base stays 200 units ahead of the knight and on the ground beneath that
                // point, so riding forward never closes the gap.
                boss.bossBasePos.Z = knightPos.Z + 200;
                boss.bossBasePos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.bossBasePos));
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);

                // Maps boss states onto level states: boss state 2 sets level state 2, and boss
                // state 13 sets level state 4. Other boss states leave the level state unchanged.
                if (boss.state == 2) state = 2;
                if (boss.state == 13) state = 4;
                // Past Z 13500, the knight, boss base and ship all move back by two terrain scales
                // together. This keeps their spacing unchanged while pulling the knight back along
                // the terrain.
                if (knightPos.Z > 13500f)
                {
                    knightPos.Z -= terrainScale * 2;

                    boss.bossBasePos.Z -= terrainScale * 2;
                    boss.shipPos.Z -= terrainScale * 2;
                }


                


            }

            if (cameraMode == 2)
            {
                // In camera mode 2 the test point lies 100 units from the camera along its
                // bearing; a bearing of 0 puts it straight ahead along +Z.
                testVector.X = cameraPos.X + 100 * (float)Math.Sin(cameraBearing);
                testVector.Z = cameraPos.Z + 100 * (float)Math.Cos(cameraBearing);

                // Off the heightmap, the point keeps its last height and rises 0.2 per frame
                // instead.
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(testVector)))
                    testVector.Y = heightMapInfo.GetHeight(posOnLandscape(testVector));
                else
                    testVector.Y += 0.2f;
            }
            







            // The base update runs last, after this frame's positions and state are set.
            base.Update(gameTime);

        }

        public void DrawLevel()
        {
            // Enemies drawn here
            bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            deathRollers1.draw(cameraPos, cameraLookAt, aspectRatio);
            bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);
            hawkArchers1.draw(cameraPos, cameraLookAt, aspectRatio);

            // cottages
            drawPart(StoneSmallCottage, new Vector3(-356, -340, 1378), 4.5f);
            drawPart(StoneSmallCottage, new Vector3(-323, -338, 1411f), 0.5f);
            
            // The boss is drawn from sector 5 on, once the boss section has begun.
            if (sector > 4)
                boss.draw(cameraPos, cameraLookAt, aspectRatio);

            sharedDraw();

            // The lance is drawn only while state is below 98.
            if (state < 98)
                drawLance();

            // The HUD is drawn after everything else so it appears on top.
            drawHud();
        }

        protected override void drawWaymarkers()
        {
            //track progress and draw waymarker everytime it skips terrain seg
            int segmentsPassed = (int)knightPos.Z % ((int)terrainScale * 7); //just need the remainder

            for (int i = 0; i < 5; i++)
            {
                // The marker goes on the right, 10 units past maxKnightX. Y stays 0 if the point
                // is off the heightmap.
                Vector3 tempVect = new Vector3(maxKnightX + 10, 0,
                    knightPos.Z - segmentsPassed + i * terrainScale * 7);

                if (heightMapInfo.IsOnHeightmap(posOnLandscape(tempVect)))
                {
                    tempVect.Y = heightMapInfo.GetHeight(posOnLandscape(tempVect));
                }
                drawPart(wayMarker, tempVect, 0);
                // Trees go on the mirrored left side, stepping along Z from the marker's position.
                tempVect.X = -maxKnightX - 10;

                for (int j = 0; j < 3; j++)
                {
                    // Each step adds a third of the marker spacing plus j, so the second and third
                    // trees of a group land one and two units further along than even spacing.
                    tempVect.Z += j + terrainScale * 7 / 3;

                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(tempVect)))
                    {
                        // Off the heightmap, a tree keeps the height of the previous point.
                        tempVect.Y = heightMapInfo.GetHeight(posOnLandscape(tempVect));
                    }
                    drawPart(tree1, tempVect, 3.14f);
                }
            }
        }
    }
}
