/*
 * Runs the fifth level: it builds the knight, the enemy groups, the bonus targets, the boss and
 * the scenery, then drives them from a sector script keyed on how far the knight has ridden along
 * Z. loadContent must run before Update or DrawLevel, because it sets models, the terrain
 * heightMapInfo and the building models they read. Each frame Update uses sector to pick which
 * groups to update, ground on the terrain and check for hits, and it arms the next groups through
 * set when a Z threshold is crossed. Sectors 7 and 8 run the boss fight, where boss.state drives
 * the level state and the archer waves, and a wrap step pulls positions back by 3840 on Z.
 * DrawLevel reads sector and state to choose what to draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace JoustingGame
{
    /// <summary>
    /// Fields used here but not declared here, such as score, health, sector, state, knightPos,
    /// models and heightMapInfo, are declared in LevelTemplate.
    /// </summary>
    public class Level5 : LevelTemplate
    {

        /// <summary>
        /// The per-member loops below index pos[0] to pos[4], so each group must hold at least five
        /// members; swordsmen2 and hawkArchers2 are armed only in later sectors.
        /// </summary>
        Swordsmen swordsmen1;
        Swordsmen swordsmen2;
        Bowmen bowmen1;
        HorseArchers horseArchers1;
        DeathRollers deathRollers1;
        HawkArchers hawkArchers1;
        HawkArchers hawkArchers2;
        BonusTargets bonusTargets;
        Boss5 boss;
        /// <summary>
        /// These scenery models are set in loadContent and drawn only while sector is 4 or 5.
        /// </summary>
        Model cottage;
        Model mediumHouse;
        Model largeHouse;
        Model church;
        Model treeHouse;

        /// <summary>
        /// The constructor only creates objects; no content is loaded until loadContent runs.
        /// </summary>
        public Level5(Game game)
            : base(game)
        {
            myKnight = new Knight(game);
            swordsmen1 = new Swordsmen(game);
            swordsmen2 = new Swordsmen(game);
            bowmen1 = new Bowmen(game);
            horseArchers1 = new HorseArchers(game);
            deathRollers1 = new DeathRollers(game);
            hawkArchers1 = new HawkArchers(game);
            hawkArchers2 = new HawkArchers(game);
            bonusTargets = new BonusTargets(game, 5);
            boss = new Boss5(game);
            
        }

        /// <summary>
        /// Adds nothing beyond the base initialisation.
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
        }
        /// <summary>
        /// Holds six building positions filled in loadContent and read by DrawLevel in the same
        /// index order; their Z values, 9055 to 9567, fall in the sector 5 stretch where Update
        /// checks collisions, such as the tree house at X -45, Z 9187 against the band X -53 to -36
        /// at Z 9189.
        /// </summary>
        Vector3[] buildingPosses = new Vector3[6];

        /// <summary>
        /// Loads the shared assets first, then every actor, then the scenery and terrain, and ends
        /// by copying farPlaneDist into each actor. It returns true whenever it finishes, and it
        /// throws InvalidOperationException instead if the terrain has no height data.
        /// </summary>
        public Boolean loadContent(ref modelKit m)
        {
            models = m;
            sharedLoad();
            myKnight.LoadContent(ref m);
            swordsmen1.load(ref m);
            swordsmen2.load(ref m);
            bowmen1.load(ref m);
            horseArchers1.load(ref m);
            deathRollers1.load(ref m);
            hawkArchers1.load(ref m);
            hawkArchers2.load(ref m);
            bonusTargets.load();
            boss.load();
            cottage = Game.Content.Load<Model>("Models\\Scenery\\greyStoneSmallCottage");
            church = Game.Content.Load<Model>("Models\\Scenery\\greyStoneSmallChurch");
            largeHouse = Game.Content.Load<Model>("Models\\Scenery\\greyStoneLargeHouse");
            mediumHouse = Game.Content.Load<Model>("Models\\Scenery\\greyStoneMediumHouse1");
            treeHouse = Game.Content.Load<Model>("Models\\Scenery\\birdHouseTree");
            skyDome = Game.Content.Load<Model>("terrain\\duskDome");
            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\obvibexWayMarker");
            terrainModel = Game.Content.Load<Model>("terrain/Level5");
            // The as cast yields null rather than throwing when Tag holds some other type; the
            // check below turns that into an exception, because every ground-height lookup in
            // Update and drawWaymarkers goes through heightMapInfo.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;

            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +

                                 "object attached. Are you sure you are using " +

                                 "the TerrainProcessor?";

                throw new InvalidOperationException(message);
            }
            // The index order must match DrawLevel, which pairs each slot with its model and its Y
            // rotation.
            buildingPosses[0] = new Vector3(110, -559, 9055); //cottage
            buildingPosses[1] = new Vector3(-95, -529, 9290); //cottage
            buildingPosses[2] = new Vector3(22, -555, 9567); //medHouse
            buildingPosses[3] = new Vector3(-70, -550, 9450); //cottage
            buildingPosses[4] = new Vector3(163, -562, 9350); //church
            buildingPosses[5] = new Vector3(-45, -567, 9187); //tree house
            
            lightSharedModels();

            // Setting the far plane distance
            myKnight.farPlaneDist = farPlaneDist;
            swordsmen1.farPlaneDist = farPlaneDist;
            swordsmen2.farPlaneDist = farPlaneDist;
            bowmen1.farPlaneDist = farPlaneDist;
            horseArchers1.farPlaneDist = farPlaneDist;
            deathRollers1.farPlaneDist = farPlaneDist;
            hawkArchers1.farPlaneDist = farPlaneDist;
            hawkArchers2.farPlaneDist = farPlaneDist;
            bonusTargets.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;
            return true;
        }

        /// <summary>
        /// Enables default lighting on the tree house only, so it needs loadContent to have run
        /// first; the BasicEffect cast in the inner loop throws InvalidCastException if a mesh uses
        /// another effect type.
        /// </summary>
        public void lightModels()
        {
            foreach (ModelMesh mesh in treeHouse.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }

            }
        }

        /// <summary>
        /// Restores score, health and bossHealth to their starting values and sets sector and state
        /// to 0, so the next Update re-runs the sector 0 arming; the regular enemy groups are not
        /// reset here but are re-armed through set as each sector is entered again.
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
            // Clears all five bonus target flags so each target can be scored again.
            for (int i = 0; i < 5; i++)
            {
                bonusTargets.bested[i] = false;
            }
            bossHealth = 100;
        }

        /// <summary>
        /// Calls sharedUpdate, then the bonus targets, then the sector script, and finally
        /// base.Update. The sector blocks are separate ifs rather than else-ifs, so a block that
        /// raises sector lets the next block run in the same frame; sector 0 arms two groups, moves
        /// to 1, and those groups are updated at once.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            sharedUpdate(gameTime);

            // Bonus targets update every frame in every sector, changing health and score directly
            // through the ref arguments.
            bonusTargets.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);

           
                if (sector == 0)
                {
                    // Each entry into a sector re-arms groups through set; hawkArchers1 receives
                    // the second argument values 1, 2, 3, 5, and 1 again during the boss fight.
                    hawkArchers1.set(5, 1);
                    swordsmen1.set(5, 1);
                    sector++;
                }
                if (sector == 1)
                {
                    // Every group follows the same steps: Update with health and score by ref,
                    // then consume playHit by playing the hit sound, clearing the flag and playing
                    // the knight's hit reaction, so each hit is reported once.
                    hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers1.playHit = false;
                        myKnight.hit();
                    }
                    // Y is overwritten after the group's own Update, so its X and Z movement is
                    // kept while it stays on the ground: hawk and horse archers sit 10 above the
                    // terrain height, swordsmen 5.5 and death roller balls 13.5.
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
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
                    // Knight Z thresholds of 2130, 4140, 4800, 8070, 9620 and 12150 move the
                    // script from sector 1 up to 7.
                    if (knightPos.Z > 2130)
                    {
                        hawkArchers1.set(5, 2);
                        horseArchers1.set(5, 1);
                        swordsmen1.set(5, 2);
                        deathRollers1.set(5, 1);
                        bowmen1.set(5, 1);
                        sector++;
                    }
                }
                // Sector 2 is the busiest stretch, with five groups updated each frame.
                if (sector == 2)
                {

                    hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers1.playHit = false;
                        myKnight.hit();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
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
                        horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                    }
                    deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    // Only two balls, ballPos[0] and ballPos[1], are grounded. Play() without
                    // arguments uses full volume, pitch 0 and pan 0, while the other groups use
                    // Play(0.8f, 0.5f, 0): volume 0.8, raised pitch, centre pan.
                    deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                    deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;
                    if (deathRollers1.playHit)
                    {
                        models.hit.Play();
                        deathRollers1.playHit = false;
                        myKnight.hit();
                    }
                    bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (bowmen1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        bowmen1.playHit = false;
                        myKnight.hit();
                    }
                    // Only the death rollers are re-armed here; bowmen1 carries into sector 3
                    // without a new set call.
                    if (knightPos.Z > 4140)
                    {
                        deathRollers1.set(5, 1);
                        sector++;
                    }
                }
                if (sector == 3)
                {
                    deathRollers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    deathRollers1.ballPos[0].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[0])) + 13.5f;
                    deathRollers1.ballPos[1].Y = heightMapInfo.GetHeight(posOnLandscape(deathRollers1.ballPos[1])) + 13.5f;
                    if (deathRollers1.playHit)
                    {
                        models.hit.Play();
                        deathRollers1.playHit = false;
                        myKnight.hit();
                    }
                    bowmen1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (bowmen1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        bowmen1.playHit = false;
                        myKnight.hit();
                    }
                    if (knightPos.Z > 4800)
                    {
                        // hawkArchers2 is first armed here, and its second argument of 4 differs
                        // from the 3 given to hawkArchers1.
                        hawkArchers1.set(5, 3);
                        hawkArchers2.set(5, 4);
                        horseArchers1.set(5, 2);
                        sector++;
                    }
                }
                if (sector == 4)
                {

                    hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers1.playHit = false;
                        myKnight.hit();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
                    }
                    hawkArchers2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers2.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers2.playHit = false;
                        myKnight.hit();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers2.pos[i])) + 10;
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
                        horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                    }
                    // swordsmen2 is first armed here, alongside swordsmen1, for the building
                    // stretch in sector 5.
                    if (knightPos.Z > 8070)
                    {
                        bowmen1.set(5, 2);
                        swordsmen1.set(5, 3);
                        swordsmen2.set(5, 4);
                        sector++;
                    }
                }
                if (sector == 5)
                {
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
                    swordsmen2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (swordsmen2.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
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
                        models.hit.Play(0.8f, 0.5f, 0);
                        bowmen1.playHit = false;
                        myKnight.hit();
                    }
                    // Each building check is a one-unit Z window paired with an X band, and it
                    // costs 10 health on every frame the knight's position falls inside both; a
                    // knight at X 120, Z 8995 is inside 8994.5 to 8995.5 and 106 to 152, so health
                    // drops by 10.
                    if (knightPos.Z > 8994.5f && knightPos.Z < 8995.5f)
                    { 
                        if (knightPos.X < 152 && knightPos.X > 106)
                        { 
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9261.5f && knightPos.Z < 9262.5f)
                    {
                        if (knightPos.X < 144 && knightPos.X > 90)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9303.5f && knightPos.Z < 9304.5f)
                    {
                        if (knightPos.X < 167 && knightPos.X > 136)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9291.5f && knightPos.Z < 9292.5f)
                    {
                        if (knightPos.X < -90 && knightPos.X > -137)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9449.5f && knightPos.Z < 9450.5f)
                    {
                        if (knightPos.X < -4 && knightPos.X > -74)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9567.5f && knightPos.Z < 9568.5f)
                    {
                        if (knightPos.X < 106 && knightPos.X > 18)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    if (knightPos.Z > 9188.5f && knightPos.Z < 9189.5f)
                    {
                        if (knightPos.X < -36 && knightPos.X > -53)
                        {
                            models.hit.Play();
                            health -= 10;
                            myKnight.hit();
                        }
                    }
                    // Z 9620 lies beyond the last building check at 9568, so the collision tests
                    // and the building drawing both stop once sector 6 begins.
                    if (knightPos.Z > 9620)
                    {
                        hawkArchers1.set(5, 5);
                        hawkArchers2.set(5, 6);
                        horseArchers1.set(5, 3);
                        sector++;
                    }

                }
                if (sector == 6)
                {
                    hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers1.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers1.playHit = false;
                        myKnight.hit();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
                    }
                    hawkArchers2.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                    if (hawkArchers2.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        hawkArchers2.playHit = false;
                        myKnight.hit();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        hawkArchers2.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers2.pos[i])) + 10;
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
                        horseArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(horseArchers1.pos[i])) + 10;
                    }
                    // Moving hawkArchers1 to Z 6000 puts them far behind a knight already past
                    // 12150 before the boss sectors start.
                    if (knightPos.Z > 12150)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            hawkArchers1.pos[i].Z = 6000;
                        }
                        sector++;
                    }
                }
                if (sector == 7)
                {

                    // In sector 7 the boss updates with bossHealth by ref. Its active position is
                    // kept 90 ahead of the knight on Z and set to the bare terrain height with no
                    // offset, and the chariot's Y is grounded the same way.
                    boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);

                    boss.activeBossPos.Z = knightPos.Z + 90;
                    boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));

                    boss.chariotPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.chariotPos));
                    // Level state 2 hides every regular group except hawkArchers1 in DrawLevel,
                    // whose other groups draw only while state is below 2.
                    if (boss.state == 2)
                    {
                        state = 2;
                        sector++;
                    }
                }
                if (sector == 8)
                {

                    boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);

                    if (boss.playHit)
                    {
                        models.hit.Play(0.8f, 0.5f, 0);
                        boss.playHit = false;
                        myKnight.hit();
                    }

                    boss.activeBossPos.Z = knightPos.Z + 90;
                    boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));

                    boss.chariotPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.chariotPos));

                    // Boss states 3 and 6 each start a hawk archer wave: the group is re-armed,
                    // moved to X -500, and boss.state advances to 4 or 7 in the same frame, so the
                    // following checks see the new state at once.
                    if (boss.state == 3 || boss.state == 6)
                    {
                        hawkArchers1.set(5, 1);
                        for (int i = 0; i < 5; i++)
                        {
                            hawkArchers1.pos[i].X = -500;
                        }
                        boss.state++;
                    }
                    // The wave ends when the group is off or all five members are bested;
                    // boss.state then moves from 4 to 5 and the archers are parked at Z 10000.
                    if (boss.state == 4)
                    {
                        if (!hawkArchers1.on || (hawkArchers1.bested[0] && hawkArchers1.bested[1] && hawkArchers1.bested[2] && hawkArchers1.bested[3] && hawkArchers1.bested[4]))
                        {
                            boss.state++;
                            for (int i = 0; i < 5; i++)
                            {
                                hawkArchers1.pos[i].Z = 10000;
                            }
                        }
                    }
                    // Hawk archers update and are grounded only during the wave states and the
                    // states that follow them, and only while the group is on.
                    if (boss.state == 4 || boss.state == 5 || boss.state == 7 || boss.state == 8)
                    {
                        if (hawkArchers1.on)
                        {
                            hawkArchers1.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score);
                            if (hawkArchers1.playHit)
                            {
                                models.hit.Play(0.8f, 0.5f, 0);
                                hawkArchers1.playHit = false;
                                myKnight.hit();
                            }
                            for (int i = 0; i < 5; i++)
                            {
                                hawkArchers1.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(hawkArchers1.pos[i])) + 10;
                            }
                        }
                    }
                    // Mirrors the state 4 check for the second wave, moving boss.state from 7 to
                    // 8.
                    if (boss.state == 7)
                    {
                        if (!hawkArchers1.on || (hawkArchers1.bested[0] && hawkArchers1.bested[1] && hawkArchers1.bested[2] && hawkArchers1.bested[3] && hawkArchers1.bested[4]))
                        {
                            boss.state++;
                            for (int i = 0; i < 5; i++)
                            {
                                hawkArchers1.pos[i].Z = 10000;
                            }
                        }
                    }
                    // When bossHealth falls below 1, level state becomes 3, but the boss keeps
                    // updating in this sector.
                    if (bossHealth < 1)
                    {
                        state = 3;
                    }
                }

                
           
            // This check runs every frame in every sector, so boss state 10 sets level state 4
            // regardless of sector.
            if(boss.state == 10)state = 4;

            // Once the knight passes Z 13500, the knight, every boss position and any active horse
            // or hawk archers all move back 3840, so their spacing is kept; a knight at 13501
            // lands at 9661. Swordsmen, bowmen and death rollers are not shifted.
            if (knightPos.Z > 13500)
            {
                knightPos.Z -= 3840; boss.activeBossPos.Z -= 3840; boss.chariotPos.Z -= 3840;
                boss.numberTwoPos.Z -= 3840; boss.actualPos.Z -= 3840;
                for (int i = 0; i < 5; i++)
                {
                    if (horseArchers1.on)
                        horseArchers1.pos[i].Z -= 3840;
                    if (hawkArchers1.on)
                        hawkArchers1.pos[i].Z -= 3840;
                }

            }

            // base.Update runs after the level script, so it sees this frame's positions and any
            // state changes.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the shared scene first and the HUD last, so the HUD sits over the world.
        /// hawkArchers1 is drawn in every state because it is reused in the boss fight, while the
        /// boss appears only once sector passes 5.
        /// </summary>
        public void DrawLevel()
        {
            sharedDraw();

            if (sector == 5 || sector == 4)
            {
                // The rotations around Y are a quarter turn each way for the first two cottages, a
                // half turn for the medium house and the third cottage, and none for the church
                // and the tree house.
                drawHouse(cottage, buildingPosses[0], -MathHelper.PiOver2);
                drawHouse(cottage, buildingPosses[1], MathHelper.PiOver2);
                drawHouse(mediumHouse, buildingPosses[2], MathHelper.Pi);
                drawHouse(cottage, buildingPosses[3], MathHelper.Pi);
                drawHouse(church, buildingPosses[4], 0);
                drawHouse(treeHouse, buildingPosses[5], 0);
            }

            hawkArchers1.draw(cameraPos, cameraLookAt, aspectRatio);
            
            if (state < 2)
            {
                hawkArchers2.draw(cameraPos, cameraLookAt, aspectRatio);
                horseArchers1.draw(cameraPos, cameraLookAt, aspectRatio);
                swordsmen1.draw(cameraPos, cameraLookAt, aspectRatio);
                swordsmen2.draw(cameraPos, cameraLookAt, aspectRatio);
                bowmen1.draw(cameraPos, cameraLookAt, aspectRatio);
                deathRollers1.draw(cameraPos, cameraLookAt, aspectRatio);
                bonusTargets.draw(cameraPos, cameraLookAt, aspectRatio);
            }
            if (sector > 5)
            {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
            }
            if (state < 98)
                drawLance();

            drawHud();
        }

        /// <summary>
        /// Places seven pairs of markers at X plus and minus (maxKnightX + 10), spaced
        /// (int)terrainScale * 5 apart and snapped to multiples of that spacing behind the knight.
        /// For a spacing of 150 and a knight at Z 1000, zOffset is 100 and the markers run from 900
        /// to 1800. The spacing must be nonzero, or the integer modulo throws
        /// DivideByZeroException.
        /// </summary>
        protected override void drawWaymarkers()
        {
            // The cast binds to knightPos.Z before the modulo, so the knight's Z is truncated to
            // an integer first.
            int zOffset = (int)knightPos.Z % ((int)terrainScale * 5);
            for (int i = 0; i < 7; i++)
            {
                Vector3 modelPos = new Vector3(maxKnightX + 10, 0, knightPos.Z - zOffset + i * terrainScale * 5);
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(modelPos)))
                {
                    modelPos.Y = heightMapInfo.GetHeight(posOnLandscape(modelPos));
                }
                drawPart(wayMarker, modelPos, 0);

                // modelPos is reused, so if the left point is off the heightmap it keeps the Y
                // found for the right marker, or 0 if neither point was on the map.
                modelPos.X = -maxKnightX - 10;
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(modelPos)))
                {
                    modelPos.Y = heightMapInfo.GetHeight(posOnLandscape(modelPos));
                }
                drawPart(wayMarker, modelPos, 0);
            }

        }

        /// <summary>
        /// Builds each mesh's world matrix as bone transform, then a quarter turn about X, then
        /// modelBearing about Y, then translation to modelPos; in XNA the leftmost factor applies
        /// first, so reordering them would move or tip the building. View and projection use a 45
        /// degree field of view, near plane 1 and the level's farPlaneDist, and the BasicEffect
        /// cast throws if a mesh uses another effect.
        /// </summary>
        public void drawHouse(Model model, Vector3 modelPos, float modelBearing )
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                
                foreach (BasicEffect effect in mesh.Effects)
                {
                
                    effect.World = transforms[mesh.ParentBone.Index]* Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(modelBearing) * Matrix.CreateTranslation(modelPos);
                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),aspectRatio, 1.0f, farPlaneDist);

                }
                mesh.Draw();
            }

         }
        }
    }
