/*
 * Runs level four of the jousting game and also supplies the content reader that turns the terrain
 * model's attached height data into a HeightMapInfo. loadContent must run before Update or
 * DrawLevel, because it loads the models and heightMapInfo that both use. Update is a state
 * machine driven by `sector` and the knight's forward Z. Passing fixed Z thresholds arms the next
 * enemy waves, changes which tree groups are collision-tested, and ends in a boss fight. After
 * each enemy group updates, its Y is snapped onto the terrain. DrawLevel reads the same `sector`
 * value to pick which tree groups to render.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JoustingGame
{
    public class Level4 : LevelTemplate
    {
        /// <summary>
        /// The moon is redrawn every frame under the camera; the single trees model is drawn once
        /// per active group position.
        /// </summary>
        Model moon, trees;
        /// <summary>
        /// Anchor of each tree group, which is also its first trunk; checkTreeCollision derives
        /// three more trunks from it.
        /// </summary>
        Vector3[] treeGroupPosses = new Vector3[11];
        /// <summary>
        /// Squared lateral hit radius: 60 allows about 7.75 units either side of a trunk's X.
        /// </summary>
        float treeColRadSqrd = 60f;
        BonusTargets bonusTargets;
        GhostRiders ghostRiders;
        Swordsmen swordsmen1;
        Bowmen bowmen1, bowmen2;
        Boss4 boss;
        /// <summary>
        /// Only constructs the parts; none of them has content until loadContent runs.
        /// </summary>
        public Level4(Game game) : base(game)
        {
            myKnight = new Knight(game);
            bonusTargets = new BonusTargets(game, 4);
            ghostRiders = new GhostRiders(game);
            swordsmen1 = new Swordsmen(game);
            bowmen1 = new Bowmen(game);
            bowmen2 = new Bowmen(game);
            boss = new Boss4(game);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads the knight, the enemies, the scenery and the terrain, then sets lighting and draw
        /// distance. It returns true whenever it finishes and throws if the terrain lacks height
        /// data.
        /// </summary>
        public bool loadContent(ref modelKit m)
        {
            // The kit is kept because Update plays its hit sound whenever anything strikes the
            // knight.
            models = m;
            sharedLoad();
            myKnight.LoadContent(ref m);
            bonusTargets.load();
            ghostRiders.load(ref m);
            swordsmen1.load(ref m);
            bowmen1.load(ref m);
            bowmen2.load(ref m);
            boss.load();
            skyDome = Game.Content.Load<Model>("terrain\\nightDome");
            moon = Game.Content.Load<Model>("terrain\\moon");
            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\treeGroup1");
            trees = Game.Content.Load<Model>("Models\\Scenery\\treeGroup2");
            terrainModel = Game.Content.Load<Model>("terrain/Level4");

            // Look up our custom HeightMapInfo object.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;

            // Loading stops here because Update and drawWaymarkers call heightMapInfo without
            // checking for null.
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                                 "object attached. Are you sure you are using " +
                                 "the TerrainProcessor?";

                throw new InvalidOperationException(message);
            }
            // Group indices are shared by checkTreeCollision and the sector lists in DrawLevel. The
            // Y values are fixed here and not read from the heightmap.
            treeGroupPosses[0] = new Vector3(78, -352, 1427);
            treeGroupPosses[1] = new Vector3(-96, -242, 2130);
            treeGroupPosses[2] = new Vector3(146, -390, 4072);
            treeGroupPosses[3] = new Vector3(-120, -448, 4048);
            treeGroupPosses[4] = new Vector3(-9, -362, 3000);
            treeGroupPosses[5] = new Vector3(-16, -361, 4457);
            treeGroupPosses[6] = new Vector3(117, -289, 4953);
            treeGroupPosses[7] = new Vector3(-3, -267, 5173);
            treeGroupPosses[8] = new Vector3(-98, -328, 6036);
            treeGroupPosses[9] = new Vector3(140, -308, 6215);
            treeGroupPosses[10] = new Vector3(0, -300, 6548);
            hudColour = Color.White;
            // Lighting is applied last because it walks the meshes of models that must already be
            // loaded.
            lightSharedModels();
            lightModels();
            // Each drawable part gets the level's far-plane distance, so they all clip at the same
            // depth.
            myKnight.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;
            ghostRiders.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            bowmen2.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;
            return true;
        }
        /// <summary>
        /// Restores a fresh run. Enemy waves are not reset here; the next Update in sector 0
        /// re-arms the bowmen and swordsmen, and the ghost riders are armed at the sector 1 to 2
        /// change.
        /// </summary>
        public override void reset()
        {
            score = 0;
            health = 100;
            boss.reset();
            sector = 0;
            state = 0;
            knightPos = new Vector3(0f, 0f, 30f);
            myKnight.reset();
            // Clears the first five bonus-target flags.
            for (int i = 0; i < 5; i++) bonusTargets.bested[i] = false;
            bossHealth = 100;
        }
        /// <summary>
        /// Each mesh effect is cast to BasicEffect by the foreach, so a mesh using any other effect
        /// type throws InvalidCastException.
        /// </summary>
        void lightModels()
        {
            foreach (ModelMesh modelmesh in moon.Meshes)
            {
                foreach (BasicEffect effect in modelmesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Set up the moons backlight.
                    effect.EmissiveColor = new Vector3(0.4f, 0.4f, 0.5f);
                    effect.AmbientLightColor = new Vector3(0.2f, 0.2f, 0.69f);
                }
            }
            foreach (ModelMesh modelmesh in trees.Meshes)
            {
                foreach (BasicEffect effect in modelmesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }
        }

        /// <summary>
        /// The sector blocks are separate ifs, not else-ifs. A block that advances `sector`
        /// therefore lets the next block run in the same frame. For example, sector 0 arms waves
        /// and sector 1's logic runs at once, and a large forward jump can cross several sectors in
        /// one call.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            sharedUpdate(gameTime);
            // Bonus targets run in every sector and change health and score through the refs.
            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection,ref health, ref score);
            // Only reached on the first Update after reset, since nothing sets sector back to 0
            // here.
            if (sector == 0) {
                bowmen1.set(4, 1);
                bowmen2.set(4, 2);
                swordsmen1.set(4, 1);
                sector++;
            }
            if (sector == 1)
            {
                swordsmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                // Each enemy group raises playHit after striking the knight. Clearing it here
                // makes the sound and knight reaction happen once per strike.
                if (swordsmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    swordsmen1.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    // Runs after the group's own Update, so the terrain height plus 5.5 overrides
                    // whatever Y that update produced.
                    swordsmen1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(swordsmen1.pos[i])) + 5.5f;
                }

                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }
                bowmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen2.playHit = false;
                    myKnight.hit();
                }
                // Group 0's trunks lie between Z 1427 and 1568. Group 1 is drawn in this sector,
                // but it is only tested from sector 2.
                checkTreeCollision(0);
                // Z thresholds move play forward: 1860, 3080, 4872, 5350, then 6915 into the boss
                // fight.
                if (knightPos.Z > 1860f)
                {
                    swordsmen1.set(4, 2);
                    ghostRiders.set(4, 1);
                    sector++;
                }
            }
            if (sector == 2) {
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

                ghostRiders.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (ghostRiders.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    ghostRiders.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    // Ghost riders sit 6.5 above the terrain, one unit higher than swordsmen.
                    ghostRiders.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(ghostRiders.pos[i])) + 6.5f;
                }
                checkTreeCollision(1);
                checkTreeCollision(4);
                if (knightPos.Z > 3080f) {
                    bowmen1.set(4, 3);
                    bowmen2.set(4, 4);
                    swordsmen1.set(4, 3);
                    sector++;
                }
            }
            if (sector == 3)
            {
                // Group 4's last two trunks, at 3081 and 3141, lie past the sector's start.
                checkTreeCollision(4);
                // Groups 3, 2 and 5 start at Z 4048, 4072 and 4457, so their tests begin just
                // before the first trunk.
                if (knightPos.Z > 4040f) {
                    checkTreeCollision(2);
                    checkTreeCollision(3);
                    checkTreeCollision(5);
                }
                bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen1.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen1.playHit = false;
                    myKnight.hit();
                }
                bowmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen2.playHit = false;
                    myKnight.hit();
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
                if (knightPos.Z > 4872f)
                {
                    ghostRiders.set(4, 2);
                    sector++;
                }
            }
            if (sector == 4) {
                checkTreeCollision(6);
                checkTreeCollision(7);
                ghostRiders.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (ghostRiders.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    ghostRiders.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    ghostRiders.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(ghostRiders.pos[i])) + 6.5f;
                }
                // Sector 5 reuses every ground group plus the ghost riders, each with a new wave
                // number.
                if (knightPos.Z > 5350f) {
                    ghostRiders.set(4, 3);
                    swordsmen1.set(4, 4);
                    bowmen1.set(4, 5);
                    bowmen2.set(4, 6);
                    sector++;
                }
            }
            if (sector == 5) {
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
                bowmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (bowmen2.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    bowmen2.playHit = false;
                    myKnight.hit();
                }
                ghostRiders.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (ghostRiders.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    ghostRiders.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    ghostRiders.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(ghostRiders.pos[i])) + 6.5f;
                }
                checkTreeCollision(8);
                checkTreeCollision(9);
                checkTreeCollision(10);
                // Group 10's last trunk is at 6689, so no tree testing remains once the boss
                // sectors begin.
                if (knightPos.Z > 6915) {
                    sector++;
                }
            }
            if (sector == 6)
            {
                // The boss is held 100 units ahead of the knight and dropped to terrain height.
                // Unlike the checks in sector 7, this lookup is not guarded by IsOnHeightmap.
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);
                boss.activeBossPos.Z = knightPos.Z + 100;
                boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));
                // Boss state 2 ends the opening stage; the level's state moves to 2 and the fight
                // proper begins in sector 7.
                if (boss.state == 2) {
                    state = 2;
                    sector++;
                }
            }
            if (sector == 7)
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
                // Positions off the heightmap keep their previous Y rather than being looked up.
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.wizzardBasePos))) {
                    boss.wizzardBasePos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.wizzardBasePos));
                }
                for (int i = 0; i < 5; i++)
                {
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.spikePoses[i])))
                    {
                        boss.spikePoses[i].Y = heightMapInfo.GetHeight(posOnLandscape(boss.spikePoses[i]));
                    }
                }
                // On boss states 3, 5 and 7, a ghost-rider wave is spawned at the boss's Z.
                // Incrementing boss.state ensures each spawn happens only once.
                if ((boss.state == 3) || (boss.state == 5) || (boss.state == 7))
                {
                    ghostRiders.set(14, (int)boss.activeBossPos.Z);
                    boss.state++;
                }
                // Boss state 9 sets level state 3. The increment to 10 keeps this from repeating.
                if (boss.state == 9)
                {
                    state = 3;
                    boss.state++;
                }
                // Boss state 11 sets level state 4 on every frame, since nothing increments it.
                if (boss.state == 11) {
                    state = 4;
                }
                ghostRiders.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                if (ghostRiders.playHit)
                {
                    models.hit.Play(0.8f, 0.5f, 0f);
                    ghostRiders.playHit = false;
                    myKnight.hit();
                }
                for (int i = 0; i < 5; i++)
                {
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(ghostRiders.pos[i])))
                    {
                        ghostRiders.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(ghostRiders.pos[i])) + 6.5f;
                    }
                }
            }
            // Shifts the knight and every boss-fight position back by the same 3840 units, so
            // their spacing is unchanged. Example: knight Z 13501 becomes 9661, and the boss,
            // still 100 ahead, moves from 13601 to 9761. Any Z above 13500 has passed every sector
            // threshold in this call, so this only occurs in sector 6 or later.
            if (knightPos.Z > 13500)
            {
                knightPos.Z -= 3840;
                boss.activeBossPos.Z -= 3840;
                boss.wizzardPos.Z -= 3840;
                boss.wizzardBasePos.Z -= 3840;
                for (int i = 0; i < 5; i++)
                {
                    ghostRiders.pos[i].Z -= 3840;
                    boss.spikePoses[i].Z -= 3840;
                }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Tests the knight against the four trunks of one group. Each trunk that is hit costs 10
        /// health, plays the hit sound and triggers the knight's hit reaction.
        /// </summary>
        void checkTreeCollision(int groupNumber)
        {
            Vector3 treeTrunkPos = new Vector3();
            treeTrunkPos.X = treeGroupPosses[groupNumber].X;
            treeTrunkPos.Z = treeGroupPosses[groupNumber].Z;
            // A trunk only counts while the knight's Z is within 0.5 of it, so a hit registers
            // only on frames that land inside that 1-unit slab.
            if (knightPos.Z > treeTrunkPos.Z - 0.5f && knightPos.Z < treeTrunkPos.Z + 0.5f)
            {
                // Only the X distance is compared, and Y is ignored. Example: a trunk at X 78 with
                // the knight at X 72 gives 36, which is under 60, so it hits.
                if (Math.Pow(knightPos.X - treeTrunkPos.X, 2) < treeColRadSqrd)
                {
                    models.hit.Play();
                    health -= 10;
                    myKnight.hit();
                }
            }
            // Trunk offsets from the anchor are (0,0), (+43,+66), (−37,+81) and (+24,+141). For
            // group 0 that gives trunks at (78,1427), (121,1493), (41,1508) and (102,1568).
            treeTrunkPos.X += 43f;
            treeTrunkPos.Z += 66f;
            if (knightPos.Z > treeTrunkPos.Z - 0.5f && knightPos.Z < treeTrunkPos.Z + 0.5f)
            {
                if (Math.Pow(knightPos.X - treeTrunkPos.X, 2) < treeColRadSqrd)
                {
                   models.hit.Play();
                    health -= 10;
                    myKnight.hit();
                }
            }
            treeTrunkPos.X -= 80f;
            treeTrunkPos.Z += 15f;
            if (knightPos.Z > treeTrunkPos.Z - 0.5f && knightPos.Z < treeTrunkPos.Z + 0.5f)
            {
                if (Math.Pow(knightPos.X - treeTrunkPos.X, 2) < treeColRadSqrd)
                {
                    models.hit.Play();
                    health -= 10;
                     myKnight.hit();
                }
            }
            treeTrunkPos.X += 61f;
            treeTrunkPos.Z += 60f;
            if (knightPos.Z > treeTrunkPos.Z - 0.5f && knightPos.Z < treeTrunkPos.Z + 0.5f)
            {
                if (Math.Pow(knightPos.X - treeTrunkPos.X, 2) < treeColRadSqrd)
                {
                    models.hit.Play();
                    health -= 10;
                     myKnight.hit();
                }
            }
        }

        /// <summary>
        /// Draws the moon, the enemies, the trees for the current sector, the shared scene, the
        /// boss while in sectors 6 and 7, the ghost riders, the lance and the HUD.
        /// </summary>
        public void DrawLevel()
        {
            // The moon takes the camera's X and Z at a fixed height, so the knight never gets
            // nearer to it.
            Vector3 moonPos = new Vector3();
            moonPos.X = cameraPos.X;
            moonPos.Y = -310f;
            moonPos.Z = cameraPos.Z;
            drawPart(moon, moonPos, 3.14f);
            bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);
            swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
            bowmen2.draw(cameraPos, cameraLookAt, aspectRatio);
            // Each sector's list includes the groups just ahead, so trees appear before the knight
            // reaches them. Sector 0 draws none, and it only lasts until the next Update.
            if (sector == 1) {
                drawPart(trees, treeGroupPosses[0], 0f);
                drawPart(trees, treeGroupPosses[1], 0f);
            }
            if (sector == 2 )
            {
                drawPart(trees, treeGroupPosses[1], 0f);
                drawPart(trees, treeGroupPosses[4], 0f);
                drawPart(trees, treeGroupPosses[2], 0f);
                drawPart(trees, treeGroupPosses[3], 0f);
            }
            if (sector == 3)
            {
                drawPart(trees, treeGroupPosses[4], 0f);
                drawPart(trees, treeGroupPosses[2], 0f);
                drawPart(trees, treeGroupPosses[3], 0f);
                drawPart(trees, treeGroupPosses[5], 0f);
                drawPart(trees, treeGroupPosses[6], 0f);
                drawPart(trees, treeGroupPosses[7], 0f);

            }
            if (sector == 4)
            {
                drawPart(trees, treeGroupPosses[6], 0f);
                drawPart(trees, treeGroupPosses[7], 0f);
                drawPart(trees, treeGroupPosses[8], 0f);
                drawPart(trees, treeGroupPosses[9], 0f);
                drawPart(trees, treeGroupPosses[10], 0f);
            }
            if (sector == 5)
            {
                drawPart(trees, treeGroupPosses[8], 0f);
                drawPart(trees, treeGroupPosses[9], 0f);
                drawPart(trees, treeGroupPosses[10], 0f);
            }
            sharedDraw();
            if (sector > 5)
            {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
            }
            ghostRiders.draw(cameraPos, cameraLookAt, aspectRatio);
            // The lance is hidden once the level state reaches 98 or more.
            if(state<98)drawLance();
            drawHud();
        }
        /// <summary>
        /// Draws five rows of marker pairs just outside the track's X limits. The rows are aligned
        /// to multiples of terrainScale×7 in world Z, so they stay still on the ground as the
        /// knight advances.
        /// </summary>
        protected override void drawWaymarkers()
        {
            // terrainScale is cast to int before multiplying. Example: with terrainScale 30, the
            // period is 210, so knight Z 1000 gives offset 160 and rows begin at 840, 1050, 1260
            // and so on.
            int offset = (int)knightPos.Z % ((int)terrainScale * 7);
            for (int i = 0; i < 5; i++)
            {

                Vector3 waypointPos = new Vector3(-maxKnightX - 10, 0, knightPos.Z - offset + i * terrainScale * 7);
                for (int j = 0; j < 3; j++)
                {
                    waypointPos.X = -maxKnightX - 10;
                    // Off the heightmap, the marker keeps the Y from the previous marker (0 for
                    // the first), instead of being snapped.
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(waypointPos)))
                    {
                        waypointPos.Y = heightMapInfo.GetHeight(posOnLandscape(waypointPos));
                    }
                    drawPart(wayMarker, waypointPos, 3.1415927f);
                    waypointPos.X = maxKnightX + 10;
                    // Z is not restored, so each right marker and the following left marker move
                    // forward by terrainScale×7/3 plus j. The three pairs in a row are therefore
                    // staggered rather than mirrored.
                    waypointPos.Z += j + terrainScale * 7 / 3;
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape(waypointPos)))
                    {
                        waypointPos.Y = heightMapInfo.GetHeight(posOnLandscape(waypointPos)); 
                    }
                    drawPart(wayMarker, waypointPos, 0f);
                }
            }
            
        }
    }
    /// <summary>
    /// The content pipeline uses this to rebuild the HeightMapInfo stored in the terrain model's
    /// Tag.
    /// </summary>
    public class HeightMapInfoReader : ContentTypeReader<HeightMapInfo>
    {
        protected override HeightMapInfo Read(ContentReader input,
                                              HeightMapInfo existingInstance)
        {
            // Fields must be read in the order they were written: scale, width, height, then the
            // heights.
            float terrainScale = input.ReadSingle();

            int width = input.ReadInt32();
            int height = input.ReadInt32();

            float[,] heightData = new float[width, height];

            // Heights are read column by column, with y varying fastest. A different write order
            // would scramble the terrain.
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    heightData[x, y] = input.ReadSingle();

            // existingInstance is ignored; a new HeightMapInfo is always returned.
            return new HeightMapInfo(heightData, terrainScale);
        }
    }
}
