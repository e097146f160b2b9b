/*
 * Runs the last level as a state machine: each call to Update advances the integer sector, and
 * DrawLevel reads the same sector to choose what to render. The knight first rides a narrowing
 * approach and tunnel. Next, Boss7a and GhostRiders take over while this class feeds them
 * positions and keeps them on the terrain. Then comes a wizard fight in which hitting rows of
 * target stones plays ascending notes until the shield drops, so that lance hits can wear down
 * bossHealth. A fireworks cutscene ends it. loadContent must run before Update or DrawLevel, and
 * reset restores the starting sector and values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Level7 : LevelTemplate
    {

        //models

        Model castle1;
        Model tunnel1;
        Model stone;
        Model targetStone;
        Model shield;

        /// <summary>
        /// Fixed world point for the wizard on the castle in sectors 0 to 2, and for the fireworks
        /// model and blast in sector 17, where the camera is aimed at it.
        /// </summary>
        Vector3 balconyPos = new Vector3(0, -378, 3085);
        /// <summary>
        /// Skinned wizard model; posed by animationPlayer and drawn at balconyPos early on and at
        /// actualBossPos from sector 8 to 17.
        /// </summary>
        Model finalWizzard;
        Model earthSpike;
        Model projectileW;
        /// <summary>
        /// Added to every spike position when spikes are drawn; its Y starts at -180 so the spikes
        /// sit below ground, then rises during a summon attack.
        /// </summary>
        Vector3 spikeOffset;

        /// <summary>
        /// Drives finalWizzard's skin; clips are switched by sector changes and attack cycles, and
        /// frames only advance in sectors that call its Update.
        /// </summary>
        AnimationPlayer animationPlayer;
        AnimationClip clipFireball;
        AnimationClip clipSummon;
        AnimationClip clipWave;
        AnimationClip clipDrained;

        SoundEffect shieldHit;
        SoundEffect victory;
        SoundEffect bling;
        /// <summary>
        /// Fifteen note sounds played in order by noteIndex as target stones are hit.
        /// </summary>
        SoundEffect[] ding = new SoundEffect[15];

        /// <summary>
        /// Opacity of the gateway drawn in sector 6, raised 0.005 per frame and capped at 1, so it
        /// is fully opaque after 200 frames.
        /// </summary>
        float gatewayAlpha = 0;
        /// <summary>
        /// Distance ahead of the knight at which the gateway is drawn; it falls by 1 per frame from
        /// 240, and sector 6 ends when it equals -15, after 255 frames.
        /// </summary>
        float gatewayOffset = 240;
        /// <summary>
        /// Frame counter that refills bossHealth by one point every third frame during sector 6.
        /// </summary>
        int healthAdder = 0;

        bool incrementNote;
        /// <summary>
        /// Index into ding of the next note; it resets to 0 when a stone is missed or when a run of
        /// notes completes.
        /// </summary>
        int noteIndex;

        /// <summary>
        /// First boss phase, updated in sectors 3 and 4; it receives the health, score and
        /// bossHealth by reference and changes them directly.
        /// </summary>
        Boss7a boss;
        GhostRiders ghostRiders;

        /// <summary>
        /// Three target stones kept 60 apart in Z on the stone grid; each one is moved 180 ahead
        /// once the knight passes it.
        /// </summary>
        Vector3[] targetStonePos = new Vector3[3];
        /// <summary>
        /// Controls whether the target stones are drawn.
        /// </summary>
        bool targetStonesActive = false;

        /// <summary>
        /// Anchor 150 ahead of the knight in Z and 12 below the balcony's height; it is recomputed
        /// every frame from sector 8 on.
        /// </summary>
        Vector3 activeBossPos;
        /// <summary>
        /// Where the wizard and shield are drawn and what lance hits are tested against; it equals
        /// activeBossPos except during the glide in of sector 8.
        /// </summary>
        Vector3 actualBossPos;

        /// <summary>
        /// Per-step offset for the sector 8 glide: actualBossPos = activeBossPos + (400 - counter)
        /// * bossOffset. At counter 0 that is (0, 40, -600), putting the wizard 450 behind the
        /// knight and 40 higher, and it shrinks to zero as the counter reaches 400.
        /// </summary>
        Vector3 bossOffset;
        int bossOffsetCounter;

        /// <summary>
        /// Shield tumble angles in radians, advanced each frame in sectors 9, 11 and 13 and wrapped
        /// back below 2π.
        /// </summary>
        float shieldRollZ = 0;
        float shieldRollY = 0;
        /// <summary>
        /// Controls drawing of the shield; it is cleared when a run of notes completes and set
        /// again after a lance hit in sector 10 or 12.
        /// </summary>
        bool shieldUp;

        /// <summary>
        /// 0 is the fireball attack and 1 is the spike summon; it toggles each time attackCounter
        /// passes 250.
        /// </summary>
        public int attackMode;
        /// <summary>
        /// Frames into the current attack cycle; it resets to 0 on the frame it reaches 251.
        /// </summary>
        public int attackCounter;

        public Vector3 wizzardPos;
        public Vector3 wizzardBasePos;

        /// <summary>
        /// Five spike positions at X -200, -100, 0, 100 and 200; all share one Z, which the spike
        /// hit test reads from the first entry.
        /// </summary>
        public Vector3[] spikePoses;

        /// <summary>
        /// Fireball position, the step it moves each frame once launched, and its draw scale.
        /// </summary>
        Vector3 ballPos;
        Vector3 ballDirection;
        float ballScale;

        /// <summary>
        /// Set by a lance hit in sector 10 or 12; while set, the fireball logic is skipped and the
        /// wizard's animation is frozen, until the next summon cycle clears it.
        /// </summary>
        bool hitW;

        int frameCounter = 0;

        /// <summary>
        /// Opacity of the terrain overlay drawn in sectors 15 and 16; it is zeroed when the wizard
        /// arrives and when sector 14 ends.
        /// </summary>
        float terrainAlpha;

        /// <summary>
        /// Alpha of the white full-screen overlay drawn in sectors 16 and 17.
        /// </summary>
        float fadeOutAlpha;

        /// <summary>
        /// Camera step per frame during the cutscene; it is swapped for a pull-back step when the
        /// blast has faded.
        /// </summary>
        Vector3 fireworksCameraDrift;
        int fireworksCameraTimer;

        /// <summary>
        /// Skinned model played by finalAnimationPlayer while fireworksState is 1 or 2.
        /// </summary>
        Model wizzardDeath;

        Model blast;

        AnimationPlayer finalAnimationPlayer;
        AnimationClip finalClip;

        /// <summary>
        /// Cutscene phase: 0 not started, 1 animation and camera drift, 2 blast growing, 3 blast
        /// shrinking and fading, 4 camera pull-back and sky rotation.
        /// </summary>
        int fireworksState;
        /// <summary>
        /// Scale and alpha of the blast model; the draw code applies blastAlpha to its effects each
        /// frame.
        /// </summary>
        float blastScale;
        float blastAlpha;
        SoundEffect blastSound;



        public Level7( Game game )
            :base(game )
        {
            // The level's actors are only constructed here; their content is loaded in
            // loadContent.
            myKnight = new Knight( game );

            boss = new Boss7a( game );
            ghostRiders = new GhostRiders(game);

        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Loads every model and sound and prepares the animation players and lighting. It throws
        /// InvalidOperationException if the terrain has no HeightMapInfo tag or either skinned
        /// model has no SkinningData tag, and it returns true whenever it completes.
        /// </summary>
        public bool loadContent( ref modelKit m )
        {

            // Kept so that Update can play the shared hit sound through models.hit.
            models = m;

            sharedLoad();

            myKnight.LoadContent( ref m );

            boss.load();
            ghostRiders.load( ref m );

            //models
            castle1 = Game.Content.Load<Model>("Models\\Scenery\\FinalLevelCastle3");
            tunnel1 = Game.Content.Load<Model>("Models\\Scenery\\FinalLevelTunnel2");

            stone = Game.Content.Load<Model>("Models\\Scenery\\stone2");
            targetStone = Game.Content.Load<Model>("Models\\Scenery\\stone2b2");

            shield = Game.Content.Load<Model>("Models\\Bosses\\boss7Shield");

            skyDome = Game.Content.Load<Model>("terrain\\stormDome");

            wayMarker = Game.Content.Load<Model>("Models\\Scenery\\WayMarker");

            //load terrain
            terrainModel = Game.Content.Load<Model>("terrain/Level7");
            // The as cast yields null if the tag is missing or of another type, which the check
            // below turns into an exception.
            heightMapInfo = terrainModel.Tag as HeightMapInfo;

            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                    "object attached. Are you sure you are using the " +
                    "TerrainProcessor?";
                throw new InvalidOperationException(message);
            }

            projectileW = Game.Content.Load<Model>("Models\\Bosses\\boss4Ball");
            earthSpike = Game.Content.Load<Model>("Models\\Scenery\\earthSpike");

            //sounds
            shieldHit = Game.Content.Load<SoundEffect>("sounds\\swordHit");
            victory = Game.Content.Load<SoundEffect>("sounds\\redGoal");
            bling = Game.Content.Load<SoundEffect>("sounds\\squadKill");


            // ding is filled in rising order, so notes play upward as noteIndex climbs.
            ding[0] = Game.Content.Load<SoundEffect>("sounds\\notes\\12");
            ding[1] = Game.Content.Load<SoundEffect>("sounds\\notes\\13");
            ding[2] = Game.Content.Load<SoundEffect>("sounds\\notes\\14");
            ding[3] = Game.Content.Load<SoundEffect>("sounds\\notes\\15");
            ding[4] = Game.Content.Load<SoundEffect>("sounds\\notes\\16");
            ding[5] = Game.Content.Load<SoundEffect>("sounds\\notes\\17");
            ding[6] = Game.Content.Load<SoundEffect>("sounds\\notes\\18");
            ding[7] = Game.Content.Load<SoundEffect>("sounds\\notes\\19");
            ding[8] = Game.Content.Load<SoundEffect>("sounds\\notes\\20");
            ding[9] = Game.Content.Load<SoundEffect>("sounds\\notes\\21");
            ding[10] = Game.Content.Load<SoundEffect>("sounds\\notes\\22");
            ding[11] = Game.Content.Load<SoundEffect>("sounds\\notes\\23");
            ding[12] = Game.Content.Load<SoundEffect>("sounds\\notes\\24");
            ding[13] = Game.Content.Load<SoundEffect>("sounds\\notes\\25");
            ding[14] = Game.Content.Load<SoundEffect>("sounds\\notes\\26");

            blastSound = Game.Content.Load<SoundEffect>("sounds\\Explo1");

            //load & prep animation
            finalWizzard = Game.Content.Load<Model>("Models\\Bosses\\Boss7FinalWizzard");
            SkinningData skinningData = finalWizzard.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            // The clip names here must match the take names stored in the model's SkinningData.
            clipFireball = skinningData.AnimationClips["fireball"];
            clipSummon = skinningData.AnimationClips["summon"];
            clipWave = skinningData.AnimationClips["wave"];
            clipDrained = skinningData.AnimationClips["drained"];

            animationPlayer = new AnimationPlayer(skinningData);
            // Sector 0 applies one frame of this clip, and nothing else updates this player before
            // sector 7, so the wizard on the castle holds that pose through sectors 1 and 2.
            animationPlayer.StartClip(clipFireball);

            blast = Game.Content.Load<Model>("Models\\Bosses\\blast");
            wizzardDeath = Game.Content.Load<Model>("Models\\Bosses\\fireworks");
            SkinningData finalSkinningData = wizzardDeath.Tag as SkinningData;
            if (finalSkinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            finalAnimationPlayer = new AnimationPlayer(finalSkinningData);
            // The cutscene clip is only started when sector 17 begins.
            finalClip = finalSkinningData.AnimationClips["Default Take"];


            //fix lighting
            lightSharedModels();
            lightModels();

            
            // Copies the level's far plane distance to the knight, boss and ghost riders so their
            // projections match the level's.
            myKnight.farPlaneDist = farPlaneDist;
            boss.farPlaneDist = farPlaneDist;
            ghostRiders.farPlaneDist = farPlaneDist;

            return true;
        }

        /// <summary>
        /// Sets BasicEffect lighting once per load. The foreach casts each effect to BasicEffect,
        /// so a mesh with another effect type would throw InvalidCastException. The castle and
        /// tunnel get default lighting with a dim 0.1 specular, the path stones are translucent
        /// (alpha 0.3) with a blue emissive tint, and the target stones, shield and blast share an
        /// orange tint at alpha 0.4. These alphas only show where DrawLevel enables alpha blending.
        /// </summary>
        public void lightModels()
        {
            foreach (ModelMesh mesh in castle1.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.SpecularColor = new Vector3(.1f, .1f, .1f);
                }
            }
            foreach (ModelMesh mesh in tunnel1.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.SpecularColor = new Vector3(.1f, .1f, .1f);
                }
            }
            foreach (ModelMesh mesh in stone.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Alpha = .3f;
                    effect.EnableDefaultLighting();
                    
                    effect.EmissiveColor = new Vector3(.3f, .5f, .7f);
                }
            }
            foreach (ModelMesh mesh in targetStone.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Alpha = .4f;
                    effect.EnableDefaultLighting();
                    effect.DiffuseColor = new Vector3(1, .55f, 0);
                    effect.EmissiveColor = new Vector3(1, .55f, 0);
                    effect.AmbientLightColor = new Vector3(1, .55f, 0);
                    effect.SpecularPower = 1f;
                }
            }
            foreach (ModelMesh mesh in shield.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Alpha = .4f;
                    effect.EnableDefaultLighting();
                    effect.DiffuseColor = new Vector3(1, .55f, 0);
                    effect.EmissiveColor = new Vector3(1, .55f, 0);
                    effect.AmbientLightColor = new Vector3(1, .55f, 0);
                    effect.SpecularPower = 1f;
                }
            }
            foreach (ModelMesh mesh in blast.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The blast's alpha is overwritten with blastAlpha each time it is drawn in
                    // sector 17.
                    effect.Alpha = .4f;
                    effect.EnableDefaultLighting();
                    effect.DiffuseColor = new Vector3(1, .55f, 0);
                    effect.EmissiveColor = new Vector3(1, .55f, 0);
                    effect.AmbientLightColor = new Vector3(1, .55f, 0);
                    effect.SpecularPower = 1f;
                }
            }
        }

        /// <summary>
        /// Returns the level to its starting values before a run: sector 0, full health and boss
        /// health, the knight at Z 2000 with a wide X limit, the gateway and stone state cleared,
        /// and the cutscene phase back to 0.
        /// </summary>
        public override void reset()
        {

            hudColour = Color.White;

            score = 0;
            health = 100;

            boss.reset();

          

            sector = 0;
            state = 0;

            // Starts the knight before the castle at Z 3085; the tunnel is only drawn beyond Z
            // 3170.
            knightPos = new Vector3(0.0f, 0.0f, 2000);
            maxKnightX = 250;

            gatewayAlpha = 0;
            gatewayOffset = 240;
            healthAdder = 0;

            myKnight.reset();
            bossHealth = 100;

            bossOffsetCounter = 0;
            // Defines the sector 8 glide; see the bossOffset field.
            bossOffset = new Vector3(0, .1f, -1.5f);

            targetStonesActive = false;
            // The shield starts raised, so the first stone run must complete before the wizard can
            // be hit.
            shieldUp = true;

            incrementNote = false;
            noteIndex = 0;

            // Relights the shared models, as loadContent does.
            lightSharedModels();

            fireworksState = 0;

        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {

            // frameCounter wraps back to 0 once it passes 300, so it always stays in the range
            // 0..300.
            frameCounter++;

            // The wrap keeps the counter bounded.
            if( frameCounter > 300 )
            {
                frameCounter=0;
            }

            // Skipped in sector 17, where this method sets cameraPos and cameraLookAt itself.
            if( sector < 17 )
                sharedUpdate( gameTime );


            // Sectors are tested in sequence with plain ifs, so a block that increments sector
            // lets the next block run in the same frame; here sector 0 also runs sector 1's check.
            if (sector == 0 )
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                sector++;
            }

            if (sector == 1)
            {
                // Past Z 2700, the X limit narrows by 1 per frame: from 250 it drops below 20
                // after 231 frames (250 - 231 = 19), ending sector 1.
                if (knightPos.Z > 2700)
                {
                    maxKnightX--;
                    if (maxKnightX < 20)
                    {
                        sector++;
                    }
                }
            }

            if (sector == 2)
            {
                // Reaching Z 3500 widens the lane to 125 and starts the first boss phase.
                if (knightPos.Z > 3500)
                {
                    maxKnightX = 125;
                    sector++;
                }
            }

            if (sector == 3)
            {
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);

                // The boss is pinned 100 ahead of the knight and set on the terrain height at that
                // point.
                boss.activeBossPos.Z = knightPos.Z + 100;
                boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));

                // Boss state 2 marks the end of the opening; the level state stays 2 until sector
                // 17 reads it as the signal to set up the cutscene.
                if (boss.state == 2)
                {
                    state = 2;
                    sector++;
                }

            }

            if (sector == 4)
            {
                boss.Update(gameTime, knightPos, projectilePos, projectileDirection, ref health, ref score, ref bossHealth);
                // playHit is cleared after the sound plays, so each hit the boss reports is voiced
                // once.
                if (boss.playHit) { models.hit.Play( 0.8f, 0.5f, 0 ); boss.playHit = false; myKnight.hit(); }

                boss.activeBossPos.Z = knightPos.Z + 100;
                boss.activeBossPos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.activeBossPos));

                // Only positions that lie on the heightmap are snapped to the ground; others keep
                // their previous Y.
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(boss.wizzardBasePos)))
                {
                    boss.wizzardBasePos.Y = heightMapInfo.GetHeight(posOnLandscape(boss.wizzardBasePos));
                }

                for (int i = 0; i < 5; i++)
                {
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape( boss.spikePoses[i])))
                    {
                        boss.spikePoses[i].Y = heightMapInfo.GetHeight(posOnLandscape(boss.spikePoses[i]));
                    }
                }

                // Boss states 3, 5 and 7 each launch a wave of ghost riders from the boss's Z, and
                // the increment to the next state makes each wave start once.
                if (boss.state == 3 || boss.state == 5 || boss.state == 7)
                {    
                    ghostRiders.set( 14, (int)boss.activeBossPos.Z );
                    boss.state++;
                }

                // State 9 is moved on without a wave.
                if (boss.state == 9)
                {
                    boss.state++;
                }

                // Boss state 11 ends the first phase.
                if (boss.state == 11)
                {
                    sector++;
                }

                ghostRiders.Update(gameTime, knightPos, projectilePos, projectileDirection, 
                    ref health, ref score);
                if (ghostRiders.playHit) { models.hit.Play( 0.8f, 0.5f, 0 ); 
                    ghostRiders.playHit = false; myKnight.hit(); }

                for (int i = 0; i < 5; i++)
                {
                    if (heightMapInfo.IsOnHeightmap(posOnLandscape( ghostRiders.pos[i])))
                    {
                        // Riders ride 6.5 units above the ground.
                        ghostRiders.pos[i].Y = heightMapInfo.GetHeight(posOnLandscape(ghostRiders.pos[i])) + 6.5f;
                    }
                }

                // Past Z 8000, the knight and every tracked object are moved back by 3840
                // together, so their relative positions do not change and Z stays bounded.
                if (knightPos.Z > 8000)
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


            }

            // Narrows the lane by 1 per frame until it drops below 10; from 125 that takes 116
            // frames.
            if (sector == 5)
            {
                maxKnightX--;
                if (maxKnightX < 10)
                    sector++;
            }

            if (sector == 6)
            {
                // bossHealth gains 1 point every third frame, capped at 100, and sector 7 sets it
                // to 100 anyway.
                healthAdder++;

                if (healthAdder > 2)
                {
                    healthAdder = 0;
                    bossHealth++;
                    if (bossHealth > 100 )
                        bossHealth = 100;
                }

                gatewayAlpha += .005f;
                if (gatewayAlpha > 1)
                    gatewayAlpha = 1;

                // Counts down by whole steps from 240, so the equality test against -15 is met
                // after 255 frames.
                gatewayOffset--;
                if (gatewayOffset == -15)
                {
                    sector++;
                    
                }
            }

            // One-frame setup for the wizard fight: it moves the knight to Z 9800, fills the boss
            // bar and places the first stones and spikes.
            if (sector == 7)
            {

                bossHealth = 100;
                knightPos.Z = 9800;
                maxKnightX = 70;

                // The Z term snaps to the stone grid. At Z 9800, (9800 + 120) % 60 is 20, so the
                // stones land at 9940, 10000 and 10060, which are three of the rows DrawLevel
                // places at 9820 + 60k. The X is a random multiple of 32, matching the grid's
                // column spacing.
                targetStonePos[0] = new Vector3(random.Next(-2, 2) * 32, 0, knightPos.Z - ((int)knightPos.Z + 120) % 60 + 20 + 140);
                targetStonePos[1] = new Vector3(random.Next(-2, 2) * 32, 0, knightPos.Z - ((int)knightPos.Z + 120) % 60 + 20 + 200);
                targetStonePos[2] = new Vector3(random.Next(-2, 2) * 32, 0, knightPos.Z - ((int)knightPos.Z + 120) % 60 + 20 + 260);

                targetStonePos[0].Y = heightMapInfo.GetHeight(posOnLandscape(targetStonePos[0]));
                targetStonePos[1].Y = heightMapInfo.GetHeight(posOnLandscape(targetStonePos[1]));
                targetStonePos[2].Y = heightMapInfo.GetHeight(posOnLandscape(targetStonePos[2]));

                activeBossPos = new Vector3();
                // Spikes start 180 below their positions, out of sight until a summon raises them.
                spikeOffset = new Vector3(0, -180, 0);
                spikePoses = new Vector3[5];
                wizzardPos = new Vector3();
                wizzardBasePos = new Vector3();

                spikePoses[0].Z = 100;
                spikePoses[1].Z = 100;
                spikePoses[2].Z = 100;
                spikePoses[3].Z = 100;
                spikePoses[4].Z = 100;

                spikePoses[0].X = -200;
                spikePoses[1].X = -100;
                spikePoses[2].X = 0;
                spikePoses[3].X = 100;
                spikePoses[4].X = 200;

                sector++;

                // Starts the wave clip and applies one frame so the wizard is posed when drawing
                // begins in sector 8.
                animationPlayer.StartClip(clipWave);
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            }

            if (sector == 8)
            {
                // Any stone the knight has passed jumps 180 ahead, three rows of 60, which keeps
                // the three stones evenly spaced.
                for (int i = 0; i < 3; i++)
                {
                    if (targetStonePos[i].Z < knightPos.Z)
                    {
                        targetStonePos[i].Z += 180;
                        targetStonePos[i].X = random.Next(-2, 2) * 32;
                        targetStonePos[i].Y = heightMapInfo.GetHeight(posOnLandscape(targetStonePos[i]));
                    }
                }

                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                bossOffsetCounter++;
                // After 400 frames the glide ends: the fireball clip starts, the target stones
                // appear and the terrain overlay is zeroed before sector 9.
                if (bossOffsetCounter > 400)
                {
                    animationPlayer.StartClip(clipFireball);
                    targetStonesActive = true;
                    terrainAlpha = 0;
                    sector++;
                }

                activeBossPos.X = 0;
                activeBossPos.Z = knightPos.Z + 150;
                // -378 - 12 places the wizard 12 below the balcony's height.
                activeBossPos.Y = -378 - 12;

                actualBossPos = activeBossPos +
                    (400 - (float)bossOffsetCounter) * bossOffset;
            }
            else if (sector == 9 || sector == 11 || sector == 13)
            {
                activeBossPos.X = 0;
                activeBossPos.Z = knightPos.Z + 150;
                activeBossPos.Y = -378 - 12;

                // In the attack sectors the wizard sits exactly at the anchor, with no glide
                // offset.
                actualBossPos = activeBossPos;

                attackCounter++;

                // The animation only advances for the first 143 frames of each cycle, so the clip
                // then holds its pose; it is frozen entirely while hitW is set.
                if (attackCounter < 144 && !hitW)
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                // A cycle lasts 251 frames. On wrap, attackMode toggles: mode 1 starts the summon
                // clip and clears hitW, and mode 0 starts the fireball clip with a fresh zero
                // scale.
                if (attackCounter > 250)
                {
                    attackCounter = 0;
                    attackMode++;
                    if (attackMode > 1)
                        attackMode = 0;

                    if (attackMode == 1)
                    {
                        animationPlayer.StartClip(clipSummon);
                        hitW = false;
                    }

                    if( attackMode == 0 )
                    {
                        animationPlayer.StartClip(clipFireball);

                        ballScale = 0;

                    }
                }

                if (attackMode == 1)
                {
                    // On frame 75 the five spikes are placed 50 ahead of the boss on the ground
                    // and sunk to -180. From then through frame 110 they rise 5 per frame, 36
                    // steps in all, so the offset ends at exactly 0 with the spikes fully out.
                    if (attackCounter == 75)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            spikePoses[i].Z = activeBossPos.Z + 50;
                            spikePoses[i].Y = heightMapInfo.GetHeight(posOnLandscape(spikePoses[i]));
                            spikeOffset.Y = -180;
                        }
                    }

                    if (attackCounter < 111)
                        spikeOffset.Y += 5;
                }

                // Spike hit test: it runs in both attack modes and fires on a frame when the
                // knight's Z is 6.5 to 7.5 behind the spike row. The X bands sit around the five
                // spike positions at ±200, ±100 and 0, each about 60 wide, and a hit costs 10
                // health.
                if( knightPos.Z < (spikePoses[0].Z - 6.5f) && knightPos.Z > (spikePoses[0].Z - 7.5f))
                {
                    if (knightPos.X < 228 && knightPos.X > 170 ||
                        knightPos.X < 129 && knightPos.X > 68 ||
                        knightPos.X < 29 && knightPos.X > -29 ||
                        knightPos.X < -69 && knightPos.X > -130 ||
                        knightPos.X < -171 && knightPos.X > -229)
                    {
                        health -= 10;
                        myKnight.hit();
                        models.hit.Play();
                    }
                }

                if (attackMode == 0)
                {
                    if (!hitW)
                    {
                        // For the first 99 frames the ball sits on the boss and grows. Its scale
                        // follows s = 1.1s + 0.002 from 0, which equals 0.02(1.1^n - 1), so it
                        // reaches the cap of 10 after about 66 frames.
                        if (attackCounter < 100)
                        {
                            ballPos = activeBossPos;

                            ballScale *= 1.1f;
                            ballScale += .002f;
                            if (ballScale > 10)
                                ballScale = 10;
                            // On frame 99 it aims at the knight's current position, moving 5 units
                            // per frame from then on.
                            if (attackCounter == 99)
                            {
                                ballDirection = knightPos - activeBossPos;
                                ballDirection.Normalize();
                                ballDirection *= 5;
                            }
                        }
                        else
                        {
                            ballPos += ballDirection;
                            // The test passes when the knight's Z lies between the ball's new Z
                            // and its Z one step earlier, meaning the ball crossed the knight's
                            // plane during this frame.
                            if (knightPos.Z > ballPos.Z && knightPos.Z < ballPos.Z - ballDirection.Z)
                            {
                                float dist;
                                Vector3 intersect;
                                float hitDetect;

                                // dist is the fraction of this frame's step, counted back from
                                // ballPos, at which the ball crosses the knight's Z plane. For
                                // example, a ballPos.Z of 98, a knight Z of 100 and a
                                // ballDirection.Z of -5 give dist = -2 / -5 = 0.4.
                                dist = (ballPos.Z - knightPos.Z) / ballDirection.Z;

                                intersect = new Vector3();
                                intersect.X = ballPos.X - (dist * ballDirection.X);
                                // The extra 5.5 lowers the ball's crossing point before it is
                                // compared with the knight's position.
                                intersect.Y = ballPos.Y - 5.5f - (dist * ballDirection.Y);
                                intersect.Z = knightPos.Z;

                                // Squared XY distance at the crossing; under 250, a radius of
                                // about 15.8, costs 5 health.
                                hitDetect = (float)(Math.Pow(intersect.X - knightPos.X, 2.0)
                                    + Math.Pow(intersect.Y - knightPos.Y, 2.0))
                                    ;

                                if (hitDetect < 250)
                                {
                                    health -= 5;
                                    myKnight.hit();
                                    models.hit.Play();

                                }
                            }
                        }
                    }

                }

                // Each stone is judged once, when the knight passes it: within 10 units in X
                // counts as a hit and plays the next note, anything else restarts the run from
                // note 0. Either way the stone is moved 180 ahead.
                for (int i = 0; i < 3; i++)
                {
                    if (targetStonePos[i].Z < knightPos.Z)
                    {
                        if (knightPos.X > targetStonePos[i].X - 10 && knightPos.X < targetStonePos[i].X + 10)
                        {
                            ding[noteIndex].Play();
                            noteIndex++;

                            // Sector 9 steps by two, playing notes 0, 2, ... 14, eight hits in
                            // all. Sector 11 skips even indexes after the first, playing 0, 1, 3,
                            // ... 13, also eight hits. Sector 13 plays all 15 notes.
                            if (sector == 9)
                                noteIndex++;

                            if( sector == 11 )
                            {
                                if (noteIndex % 2 == 0)
                                    noteIndex++;
                            }


                            // A full run lowers the shield, hides the stones, starts the drained
                            // clip and moves to the next sector. The spikes are parked at Z 1000,
                            // far behind the knight, so the spike test cannot fire.
                            if (noteIndex > 14)
                            {
                                shieldUp = false;
                                targetStonesActive = false;
                                animationPlayer.StartClip(clipDrained);
                                bling.Play();
                                sector++;

                                for (int j = 0; j < 5; j++)
                                    spikePoses[j].Z = 1000;

                                noteIndex = 0;

                            }
                        }
                        else
                        {
                            noteIndex = 0;
                            incrementNote = false;
                        }

                        targetStonePos[i].Z += 180;
                        targetStonePos[i].X = random.Next(-2, 2) * 32;
                        targetStonePos[i].Y = heightMapInfo.GetHeight(posOnLandscape(targetStonePos[i]));


                    }
                }

                // The two rates differ, so the shield's three rotations drift out of step and it
                // tumbles instead of spinning evenly.
                shieldRollY += .016f;
                shieldRollZ += .01255f;

                if (shieldRollY > MathHelper.TwoPi)
                    shieldRollY -= MathHelper.TwoPi;

                if (shieldRollZ > MathHelper.TwoPi)
                    shieldRollZ -= MathHelper.TwoPi;

                // Past Z 13500, everything is moved back 3840. Since 3840 is 64 rows of 60, the
                // stone grid and the target stones keep their alignment with the knight.
                if (knightPos.Z > 13500)
                {
                    knightPos.Z -= 3840;
                    targetStonePos[0].Z -= 3840;
                    targetStonePos[1].Z -= 3840;
                    targetStonePos[2].Z -= 3840;

                    ballPos.Z -= 3840;
                    for (int i = 0; i < 5; i++)
                    {
                        spikePoses[i].Z -= 3840;
                    }
                }
            }


            // Shield-down sectors: the wizard keeps pace 150 ahead and can be struck by the lance.
            if (sector == 10 || sector == 12 || sector == 14)
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                activeBossPos.X = 0;
                activeBossPos.Z = knightPos.Z + 150;
                activeBossPos.Y = -378 - 12;

                actualBossPos = activeBossPos;

                //check collision with shield

                if (actualBossPos.Z < projectilePos.Z 
                    && actualBossPos.Z > projectilePos.Z - projectileDirection.Z)
                {
                    float dist;
                    Vector3 intersect;
                    float hitDetect;
                    
                
                    // Fraction of the step, counted back from projectilePos, at which the lance
                    // crosses the boss plane; it is used to interpolate the crossing point in X
                    // and Y.
                    dist = (projectilePos.Z - actualBossPos.Z) / projectileDirection.Z;

                    intersect = new Vector3();
                    intersect.X = projectilePos.X - (dist * projectileDirection.X);
                    intersect.Y = projectilePos.Y - (dist * projectileDirection.Y);
                    intersect.Z = actualBossPos.Z;

                    hitDetect = (float)(Math.Pow(intersect.X - actualBossPos.X, 2.0)
                        + Math.Pow(intersect.Y - actualBossPos.Y, 2.0))
                        ;

                    // A squared XY distance under 100 means a hit within 10 units of the boss
                    // centre.
                    if(hitDetect < 100)
                    {

                        score++;
                        // The hit that ends sector 14 zeroes both fades, ready for sectors 15 and
                        // 16. Hits in 10 and 12 restore the shield and stones and restart the
                        // attack cycle at fireball mode with hitW set, so no ball is thrown until
                        // the next summon cycle clears it.
                        if (sector == 14)
                        {
                            fadeOutAlpha = 0;
                            terrainAlpha = 0;
                        }
                        else
                        {
                            animationPlayer.StartClip(clipSummon);
                            animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                            hitW = true;
                            ballPos = Vector3.Zero;

                            shieldUp = true;
                            targetStonesActive = true;
                            animationPlayer.StartClip(clipFireball);
                            attackMode = 0;
                            attackCounter = 0;
                        }

                        // Three shield hits take 100 down to 10, so a single 10-point hit in
                        // sector 16 finishes the wizard.
                        bossHealth -= 30;
                        
                        sector++;

                        shieldHit.Play();
                    }

                }

                if (knightPos.Z > 13500)
                {
                    knightPos.Z -= 3840;
                    targetStonePos[0].Z -= 3840;
                    targetStonePos[1].Z -= 3840;
                    targetStonePos[2].Z -= 3840;

                    for (int i = 0; i < 5; i++)
                    {
                        ballPos.Z -= 3840;
                        spikePoses[i].Z -= 3840;
                    }
                }
            }

            if (sector == 15)
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                activeBossPos.X = 0;
                activeBossPos.Z = knightPos.Z + 150;
                activeBossPos.Y = -378 - 12;

                actualBossPos = activeBossPos;

                // The terrain fades in by 0.002 per frame and passes 0.5 after 251 frames, moving
                // to sector 16.
                terrainAlpha += .002f;

                if (terrainAlpha > .5f)
                {
                    sector++;
                }

                if (knightPos.Z > 13500)
                {
                    knightPos.Z -= 3840;
                    targetStonePos[0].Z -= 3840;
                    targetStonePos[1].Z -= 3840;
                    targetStonePos[2].Z -= 3840;

                    for (int i = 0; i < 5; i++)
                    {
                        ballPos.Z -= 3840;
                        spikePoses[i].Z -= 3840;
                    }
                }

            }


            if (sector == 16)
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                activeBossPos.X = 0;
                activeBossPos.Z = knightPos.Z + 150;
                activeBossPos.Y = -378 - 12;

                actualBossPos = activeBossPos;


                // Uses the same crossing test as the shield-down sectors; here, hits only count
                // while bossHealth is positive.
                if (actualBossPos.Z < projectilePos.Z
    && actualBossPos.Z > projectilePos.Z - projectileDirection.Z)
                {
                    float dist;
                    Vector3 intersect;
                    float hitDetect;

                    dist = (projectilePos.Z - actualBossPos.Z) / projectileDirection.Z;

                    intersect = new Vector3();
                    intersect.X = projectilePos.X - (dist * projectileDirection.X);
                    intersect.Y = projectilePos.Y - (dist * projectileDirection.Y);
                    intersect.Z = actualBossPos.Z;


                    hitDetect = (float)(Math.Pow(intersect.X - actualBossPos.X, 2.0)
                        + Math.Pow(intersect.Y - actualBossPos.Y, 2.0))
                        ;

                    if (bossHealth > 0)
                    {
                        if (hitDetect < 100)
                        {
                            score++;
                            bossHealth -= 10;

                            

                            shieldHit.Play();
                        }
                    }
                }


                // Once the wizard is out of health, the white overlay rises by 0.5 per frame
                // through 0.5, 1.0 and 1.5. On that third frame it is set to 1.2 and the cutscene
                // begins.
                if (bossHealth < 1)
                {
                    fadeOutAlpha += .5f;
                    if (fadeOutAlpha > 1)
                    {
                        fadeOutAlpha = 1.2f;
                        sector++;
                    }
                }
                if (knightPos.Z > 13500)
                {
                    knightPos.Z -= 3840;
                    targetStonePos[0].Z -= 3840;
                    targetStonePos[1].Z -= 3840;
                    targetStonePos[2].Z -= 3840;

                    for (int i = 0; i < 5; i++)
                    {
                        ballPos.Z -= 3840;
                        spikePoses[i].Z -= 3840;
                    }
                }


            }

            if (sector == 17)
            {
                // First cutscene frame: the camera is put at balconyPos minus (20, -10, 100),
                // which is (-20, -368, 2985), aimed at the balcony. The state increment keeps this
                // setup from repeating.
                if (state == 2)
                {
                    cameraLookAt = balconyPos;
                    cameraPos = balconyPos-new Vector3( 20, -10, 100);

                    fireworksCameraDrift = new Vector3( .1f, .01f, .05f);
                    fireworksCameraTimer = 0;

                    blastScale = 0;
                    blastAlpha = 1;

                    finalAnimationPlayer.StartClip(finalClip);
                    fireworksState = 1;

                    state++;
                }

                // Phase 1 plays the fireworks clip, lowers the overlay by 0.01 per frame (about
                // 120 frames from 1.2) and drifts the camera. On the 351st frame it plays the
                // blast sound and moves to phase 2.
                if (fireworksState == 1)
                {
                    finalAnimationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    if (fadeOutAlpha > 0)
                    {
                        fadeOutAlpha -= .01f;
                    }

                    fireworksCameraTimer++;
                    cameraPos += fireworksCameraDrift;

                    if (fireworksCameraTimer > 350)
                    {
                        fireworksState++;
                        

                        blastSound.Play();
                    }



                }
                else if (fireworksState == 2)
                {
                    // The blast grows 2 per frame and passes 12 on its seventh frame, where it is
                    // clamped at 12 and phase 3 begins.
                    blastScale += 2;
                    if (blastScale > 12)
                    {
                        blastScale = 12;
                        fireworksState++;
                       
                    }
                }
                else if (fireworksState == 3)
                {
                    // The blast shrinks slowly and its alpha falls by 0.004 per frame, going below
                    // 0 after 251 frames. That sets state 4 and gives the camera a backward drift.
                    blastScale -= .005f;
                    blastAlpha -= .004f;
                    if (blastAlpha < 0)
                    {
                        blastAlpha = 0;
                        fireworksCameraDrift = new Vector3(.002f, -.01f, -.02f);
                        fireworksState++;
                        state++;
                    }
                }

                if (fireworksState == 4)
                {
                    // The camera backs away at twice the drift until it is 400 behind the balcony
                    // in Z. It starts about 82 behind after phase 1's drift, so this takes roughly
                    // 7,900 frames at 0.04 per frame.
                    if (balconyPos.Z - cameraPos.Z < 400)
                    {
                        cameraPos += fireworksCameraDrift*2;
                    }

                    skyDomeRot += .001f;
                    if (skyDomeRot > MathHelper.TwoPi)
                    skyDomeRot -= MathHelper.TwoPi;

                    
                }


                // In state 4, finalScore is recomputed as health plus score on each frame while
                // state4Counter is below 300.
                if (state == 4 && state4Counter < 300)
                {
                    finalScore = health + score;
                    state4Counter++;
                }

            }

            // The base component update runs last, after the sector logic.
            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the frame in a fixed order: sky and knight first, then the opaque scenery and
        /// actors for the current sector, then the alpha-blended passes, the lance and HUD, and the
        /// white fade last so that it covers everything.
        /// </summary>
        public void DrawLevel()
        {
            aspectRatio = (float)Game.GraphicsDevice.Viewport.Width /
                Game.GraphicsDevice.Viewport.Height;


            // The sky dome is drawn before any other geometry.
            drawPart(skyDome, cameraPos, skyDomeRot);


            myKnight.DrawKnight(knightPos, cameraPos, cameraLookAt, aspectRatio,
                knightBearing);

            // Before the boss phase, the terrain, castle and the frozen wizard on the balcony are
            // drawn.
            if (sector < 3)
            {
                drawLandscape();
                drawPart(castle1, new Vector3(0, -420 - 155, 3050), 0);

                Microsoft.Xna.Framework.Matrix[] bones = animationPlayer.GetSkinTransforms();
                // The wizard's world transform (scale 4, then turned -90° about X and 180° about
                // Y, then moved to balconyPos) is folded into the View matrix together with the
                // camera; World is not set here.
                Matrix localView = Matrix.CreateScale(4) *
                   Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) *
                   Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) *
                    Matrix.CreateTranslation(balconyPos) *
                    Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                Matrix localProjection =
                    Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45.0f), aspectRatio, 1.0f,
                    farPlaneDist);

                foreach (ModelMesh mesh in finalWizzard.Meshes)
                {
                    //This is where the mesh orientation is set, as well 
                    //as our camera and projection.
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bones);
                        effect.View = localView;
                        effect.Projection = localProjection; 
                    }

                    //Draw the mesh, using the effects set above.
                    mesh.Draw();
                }
            }

            if (sector < 7)
            {
                // Tunnel segments sit at world Z values of 100 mod 300. For example, at knight Z
                // 3500 the counter is 3400 % 300 = 100, so the ten segments start at 3400 and run
                // every 300 up to 6100. Only segments past Z 3170 are drawn.
                int tunnelCounter = ((int)knightPos.Z - 100) % 300;
                float tunnelAlt = -420 - 174;

                for (int k = 0; k < 10; k++)
                {
                    Vector3 pos = new Vector3(0, tunnelAlt, knightPos.Z - tunnelCounter + k * 300);
                    if (pos.Z > 3170)
                        drawPart(tunnel1, pos, 0);
                }
            }



            // Boss7a and the ghost riders are only drawn during the first boss phase.
            if (sector > 2 && sector < 5)
            {
                boss.draw(cameraPos, cameraLookAt, aspectRatio);
                ghostRiders.draw(cameraPos, cameraLookAt, aspectRatio);
            }

            // From the wizard's arrival on, it is drawn at actualBossPos with the same folded
            // world-and-view matrix as the balcony pose.
            if (sector > 7 && sector < 18)
            {
                Microsoft.Xna.Framework.Matrix[] bones = animationPlayer.GetSkinTransforms();
                Matrix localView = Matrix.CreateScale(4) *
                   Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) *
                    Matrix.CreateTranslation(actualBossPos) *
                    Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                Matrix localProjection =
                    Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45.0f), aspectRatio, 1.0f,
                    farPlaneDist);

                foreach (ModelMesh mesh in finalWizzard.Meshes)
                {
                    //This is where the mesh orientation is set, as well 
                    //as our camera and projection.
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bones);
                        effect.View = localView;
                        effect.Projection = localProjection;
                    }

                    //Draw the mesh, using the effects set above.
                    mesh.Draw();
                }


                
            }

            if (sector == 9 || sector == 11 || sector == 13)
            {
                // The spike's bone transforms are copied once, then reused for all five spikes.
                Matrix[] spikeTransforms = new Matrix[earthSpike.Bones.Count];
                earthSpike.CopyAbsoluteBoneTransformsTo(spikeTransforms);

                for (int i = 0; i < 5; i++)
                {

                    foreach (ModelMesh mesh in earthSpike.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            // Each spike is scaled to a quarter and placed at its position plus
                            // the shared spikeOffset, so all five rise together.
                            effect.World =
                                spikeTransforms[mesh.ParentBone.Index] *
                                Matrix.CreateScale(.25f) *
                                Matrix.CreateTranslation(spikePoses[i] + spikeOffset);
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                farPlaneDist);
                        }
                        mesh.Draw();
                    }
                }

                // The fireball is drawn only in fireball mode, at its current scale.
                if( attackMode == 0 )
                {
                    Matrix[] transformsW = new Matrix[projectileW.Bones.Count];
                    projectileW.CopyAbsoluteBoneTransformsTo(transformsW);

                    foreach (ModelMesh mesh in projectileW.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.World =
                                transformsW[mesh.ParentBone.Index] *
                                Matrix.CreateScale(ballScale) *
                                Matrix.CreateTranslation(ballPos);
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                farPlaneDist);
                        }
                        mesh.Draw();
                    }
  
                }
                
            }

            // The cutscene redraws the landscape and castle, then the fireworks model during
            // phases 1 and 2.
            if (sector == 17)
            {
                drawLandscape();
                drawPart(castle1, new Vector3(0, -420 - 155, 3050), 0);

                if(fireworksState == 1 || fireworksState == 2 )
                {

                    Microsoft.Xna.Framework.Matrix[] bones = finalAnimationPlayer.GetSkinTransforms();
                    Matrix localView = Matrix.CreateScale(4) *
                       Matrix.CreateRotationX(MathHelper.ToRadians(-90.0f)) *
                       Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) *
                        Matrix.CreateTranslation(balconyPos) *
                        Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    Matrix localProjection =
                        Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f), aspectRatio, 1.0f,
                        farPlaneDist);

                    foreach (ModelMesh mesh in wizzardDeath.Meshes)
                    {
                        //This is where the mesh orientation is set, as well 
                        //as our camera and projection.
                        foreach (SkinnedEffect effect in mesh.Effects)
                        {
                            effect.SetBoneTransforms(bones);
                            effect.View = localView;
                            effect.Projection = localProjection;
                        }

                        //Draw the mesh, using the effects set above.
                        mesh.Draw();
                    }                   
                }

                // Blending is enabled only around the blast so that blastAlpha can fade it; the
                // blast appears during phases 2 and 3.
                Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                if(fireworksState == 2 || fireworksState == 3 )
                {
                    Matrix[] transformsBlast = new Matrix[blast.Bones.Count];
                    blast.CopyAbsoluteBoneTransformsTo(transformsBlast);

                    foreach (ModelMesh mesh in blast.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.World =
                                transformsBlast[mesh.ParentBone.Index] *
                                Matrix.CreateScale(blastScale) *
                                Matrix.CreateTranslation(balconyPos);
                            effect.Alpha = blastAlpha;
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                farPlaneDist);
                        }
                        mesh.Draw();
                    }
                }
                Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            }

            // Blending stays on for the translucent gateway, terrain overlay, stones and shield
            // below, and is turned off before the lance and HUD.
            Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // The gateway is the sky dome model again, shrunk to 0.011, spun at four times the
            // sky's rotation, flipped 180° about X and placed gatewayOffset ahead of the knight at
            // the tunnel's height.
            if (sector == 6)
            {
                Matrix[] skyDomeTransforms = new Matrix[skyDome.Bones.Count];
                skyDome.CopyAbsoluteBoneTransformsTo(skyDomeTransforms);

                foreach (ModelMesh mesh in skyDome.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.Alpha = gatewayAlpha;
                        effect.World =
                            skyDomeTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(.011f) *
                            Matrix.CreateRotationY(skyDomeRot * 4) *
                            Matrix.CreateRotationX(MathHelper.ToRadians(180.0f)) *
                            Matrix.CreateTranslation(new Vector3(0, -420 - 155, knightPos.Z + gatewayOffset));
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                            MathHelper.ToRadians(45.0f), aspectRatio, 1,
                            farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            // The terrain is redrawn as a translucent layer, shifted 15 in X, while terrainAlpha
            // rises.
            if (sector == 15 || sector == 16)
            {
                //Draw background
                Matrix[] terrainTransforms = new Matrix[terrainModel.Bones.Count];
                terrainModel.CopyAbsoluteBoneTransformsTo(terrainTransforms);

                foreach (ModelMesh mesh in terrainModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.Alpha = terrainAlpha;
                        effect.World =
                            terrainTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(new Vector3(15, 0, 0));
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                            MathHelper.ToRadians(45.0f), aspectRatio, 1,
                            farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            if (sector > 7 && sector < 16)
            {

                // The stone model's bone transforms are also used to place the target stones.
                Matrix[] stoneTransforms = new Matrix[stone.Bones.Count];
                stone.CopyAbsoluteBoneTransformsTo(stoneTransforms);

                if (targetStonesActive)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        foreach (ModelMesh mesh in targetStone.Meshes)
                        {
                            //This is where the mesh orientation is set, as well 
                            //as our camera and projection.

                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.World =
                                    stoneTransforms[mesh.ParentBone.Index] *
                                    Matrix.CreateTranslation(
                                    targetStonePos[i]);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                    farPlaneDist);
                            }

                            //Draw the mesh, using the effects set above.
                            mesh.Draw();
                        }
                    }
                }

                // First stone grid: five rows 60 apart and five columns at X -64 to 64. Because (Z
                // + 120) % 60 only jumps every 60 units, the rows keep fixed world positions as
                // the knight moves. They are drawn from the farthest row to the nearest, which
                // keeps the translucent rows blending back to front.
                int counter = ((int)knightPos.Z + 120) % 60 + 20;

                for (int i = 5; i > 0; i--)
                {
                    for (int j = -2; j < 3; j++)
                    {
                        Vector3 stonePos = new Vector3(j * 32, 0,
                            knightPos.Z - counter + (i) * 60);
                        stonePos.Y = heightMapInfo.GetHeight(posOnLandscape(stonePos));

                        foreach (ModelMesh mesh in stone.Meshes)
                        {
                            //This is where the mesh orientation is set, as well 
                            //as our camera and projection.

                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.World =
                                    stoneTransforms[mesh.ParentBone.Index] *
                                    Matrix.CreateTranslation(
                                    stonePos);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                    farPlaneDist);
                            }

                            //Draw the mesh, using the effects set above.
                            mesh.Draw();
                        }
                    }
                }

                // Second grid: rows shifted 30 in Z from the first, with four columns at X -50,
                // -18, 14 and 46, interleaving with the first grid.
                counter = ((int)knightPos.Z + 90) % 60 + 20;

                for (int i = 5; i > 0; i--)
                {
                    for (int j = -2; j < 2; j++)
                    {
                        Vector3 stonePos = new Vector3(j * 32 + 14, 0,
                            knightPos.Z - counter + (i) * 60);
                        stonePos.Y = heightMapInfo.GetHeight(posOnLandscape(stonePos));

                        foreach (ModelMesh mesh in stone.Meshes)
                        {
                            //This is where the mesh orientation is set, as well 
                            //as our camera and projection.

                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.World =
                                    stoneTransforms[mesh.ParentBone.Index] *
                                    Matrix.CreateTranslation(
                                    stonePos);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                    farPlaneDist);
                            }

                            //Draw the mesh, using the effects set above.
                            mesh.Draw();
                        }
                    }
                }

                // The stone transform array is refilled with the shield's bone transforms before
                // the shield is drawn.
                shield.CopyAbsoluteBoneTransformsTo(stoneTransforms);
                if (shieldUp)
                {
                    foreach (ModelMesh mesh in shield.Meshes)
                    {
                        //This is where the mesh orientation is set, as well 
                        //as our camera and projection.

                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            // The shield turns about Y and Z by the two roll angles, and about X
                            // by rollY - 5 × rollZ, centred on the wizard.
                            effect.World =
                                stoneTransforms[mesh.ParentBone.Index] *
                                Matrix.CreateRotationY(shieldRollY) *
                                Matrix.CreateRotationZ(shieldRollZ) *
                                Matrix.CreateRotationX(shieldRollY - shieldRollZ * 5) *
                                Matrix.CreateTranslation(
                                actualBossPos);
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45.0f), aspectRatio, 1,
                                farPlaneDist);
                        }

                        //Draw the mesh, using the effects set above.
                        mesh.Draw();
                    }
                }
            }

            Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            // The lance is drawn while state is below 98, then the HUD on top.
            if (state < 98)
                drawLance();

            drawHud();

            // The white overlay covers the whole viewport with fadeOutAlpha as its alpha, drawn
            // after the HUD so it hides it as well.
            if (sector == 16 || sector == 17)
            {
                Color fadeOutColor = new Color(255, 255, 255, fadeOutAlpha);

                hudSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                hudSpriteBatch.Draw(blankTexture,
                    new Rectangle(0, 
                        0,
                        Game.GraphicsDevice.Viewport.Width,
                        Game.GraphicsDevice.Viewport.Height),
                    fadeOutColor);
                hudSpriteBatch.End();
            }

        }
    }
}
