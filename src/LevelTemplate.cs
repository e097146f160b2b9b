/*
 * Runs the shared per-frame logic and drawing for a jousting level: a level built on LevelTemplate
 * loads its own sky dome, terrain, way marker, height map, sound kit and knight, then calls
 * sharedLoad and lightSharedModels before the first frame. Each frame sharedUpdate reads the
 * gamepad, smooths the stick input through ring buffers, and from it moves the knight, aims the
 * lance, flies the lance projectile, places the camera and advances the end-of-level counters. The
 * draw methods then read the positions that sharedUpdate left in the public fields: sharedDraw
 * draws the world, drawLance draws the crosshairs and lance, and drawHud draws the overlay, so
 * update must run before draw in each frame. Positions in world space are mapped into height-map
 * space by posOnLandscape for every ground-height query.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion



namespace JoustingGame
{
    public class LevelTemplate : GameComponent
    {
        /// <summary>
        /// The SpriteBatch is built from game.GraphicsDevice here, so the game's graphics device
        /// must already exist when a level is constructed.
        /// </summary>
        public LevelTemplate(Game game)
            : base(game)
        {
            hudSpriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        // These should be set in they derived level and through out the shared methods
        public Knight myKnight;

        /// <summary>
        /// Sky dome spin in radians; sharedUpdate adds 0.001 per frame and wraps it back below 2π.
        /// </summary>
        protected float skyDomeRot = 0;

        /// <summary>
        /// With terrainLength, sets the Z shift that posOnLandscape applies; (256 - 2) * (60 / 2) =
        /// 7620 units.
        /// </summary>
        protected float terrainScale = 60;
        protected int terrainLength = 256;
        /// <summary>
        /// Kept squared, 12 * 12 = 144.
        /// </summary>
        protected float shieldDiameterSqrd = 12 * 12; // the knights shield in game

        protected Model crosshair;
        protected Model lanceBody;
        protected Model lanceProjectile;
        protected Model lanceExtender1;
        protected Model lanceTrail;
        protected Model wayMarker;
        protected Model skyDome;
        protected Model terrainModel;
        /// <summary>
        /// Supplies the shoot and trot sound effects that sharedUpdate plays.
        /// </summary>
        public modelKit models;
        protected HeightMapInfo heightMapInfo;
        protected SpriteBatch hudSpriteBatch;
        protected SpriteFont hudFont;
        public int score = 0;
        /// <summary>
        /// Set to health + score on every frame while state is 4 and the state-4 counter is below
        /// 300.
        /// </summary>
        public int finalScore;
        public int health = 100;
        protected int bossHealth = 100;
        protected int sector = 0;

        /*   
        * game status -
        *   0 - startup sequence
        *   1 - pre-match
        *   2 - primary level action
        *   3 - deceleration to stop
        *   4 - count score and health
        * 
        */
        public int state = 0;
        /// <summary>
        /// Frames spent in state 4, held at 300 by sharedUpdate; drawHud uses it to show the score
        /// lines in stages.
        /// </summary>
        protected int state4Counter = 0;
        /// <summary>
        /// Forward distance along Z that the knight covers each frame; the idle projectile also
        /// travels at twice this speed.
        /// </summary>
        protected float runSpeed = 1f;
        public Vector3 lanceOrigin;
        public Vector3 lanceTipPos;
        public Vector3 projectilePos;
        public Vector3 projectileDirection;
        public Vector3 cameraPos;
        public Vector3 cameraLookAt;
        public Vector3 crosshair1;
        public Vector3 crosshair2;
        public Vector3 handPos;
        /// <summary>
        /// The knight moves along +Z at runSpeed; X is steered and clamped to ±maxKnightX, Y is
        /// taken from the height map.
        /// </summary>
        public Vector3 knightPos = new Vector3(0, 0, 60);
        public float aspectRatio;
        protected Effect levelStandardEffect;
        /// <summary>
        /// Far clipping distance used by every projection matrix in this class.
        /// </summary>
        protected float farPlaneDist = 1800;
        /// <summary>
        /// Sideways limit for the knight; way markers stand 10 units beyond it on each side.
        /// </summary>
        protected float maxKnightX = 250;
        public float knightBearing = 0;
        protected float lanceLength = 11;
        /// <summary>
        /// Length of one shot in frames; the counter below counts up to it and is reset when it is
        /// reached.
        /// </summary>
        protected int projectileMaxDuration = 15;
        protected int projectileDurationCounter = 0;
        /// <summary>
        /// Set each frame from the trigger or A button; with shotReleased it lets a new shot start
        /// only when no shot is in flight.
        /// </summary>
        protected bool shootPressed = false;
        protected bool shotReleased = false;
        protected Random random = new Random();
        public bool invertY = true;
        /// <summary>
        /// Only mode 1 is positioned by sharedUpdate; any other value leaves cameraPos and
        /// cameraLookAt unchanged.
        /// </summary>
        protected int cameraMode = 1;
        protected bool camModeLock = false;
        protected bool xPressed = false;
        protected bool xPressedLock = false;
        protected Color hudColour = Color.Black;




        /// <summary>
        /// Gamepad state read once at the start of sharedUpdate and used for the whole frame.
        /// </summary>
        private GamePadState gp1state;
        public PlayerIndex activeController;

        // Settings
        public int controlStyle = 1;
        // 1 - left stick moves front of lance, tip out of screen
        // 2 - right stick moves front of lance, tip out of screen
        // 3 - left stick moves front of lance, slings tip of lance to stop in front
        // 4 - right stick moves front of lance, slings tip of lance to stop in front

        private static int framesToTrackX = 30;
        /// <summary>
        /// Sizes of the ring buffers: X history holds 30 frames and Y history 40, so vertical aim
        /// is smoothed over a longer window than steering.
        /// </summary>
        private static int framesToTrackY = 40;
        private float[] stickTrackerLeftX = new float[framesToTrackX];
        private float[] stickTrackerLeftY = new float[framesToTrackY];
        private float[] stickTrackerRightX = new float[framesToTrackX];
        private float[] stickTrackerRightY = new float[framesToTrackY];
        /// <summary>
        /// Write positions in the ring buffers; after each frame's write and increment they point
        /// at the oldest sample, which the next frame overwrites.
        /// </summary>
        private int stickTrackerIteratorX = 0;
        private int stickTrackerIteratorY = 0;
        /// <summary>
        /// Averages over the buffers, rebuilt every frame; the left X average steers the knight,
        /// and in styles other than 2 the right averages aim the lance as angles in radians.
        /// </summary>
        private float avgStickLeftX;
        private float avgStickLeftY;
        private float avgStickRightX;
        private float avgStickRightY;

        /// <summary>
        /// Used only by control style 2, where it scales how fast the stick turns the lance.
        /// </summary>
        public float sensitivity = 5f;

        // angle of lance reltive to Knight for Control Style 2
        // keep track where the lance is in comparison to the knight for Control Style 2
        protected float lanceYaw = 0;
        /// <summary>
        /// Style 2 accumulates these each frame and clamps them to ±maxYaw and ±maxPitch (0.8 rad,
        /// about 46 degrees).
        /// </summary>
        protected float lancePitch = 0;
        protected float maxYaw = 0.8f;
        protected float maxPitch = 0.8f;

        /// <summary>
        /// Frames until the next trot sound; starting at 0 makes the first one play on the first
        /// update.
        /// </summary>
        protected int playTrotCounter = 0;

        // for Lead Camera Mode
        public float cameraBearing = 0;
        public float cameraPitch = 0;

        // States for level controls
        protected bool pauseOverRide = false;
        protected bool pauseOverRideLock = false;
        /// <summary>
        /// Cleared at the start of every sharedUpdate.
        /// </summary>
        protected bool freeze = false;
        private Texture2D levelComplete;
        /// <summary>
        /// Reused each frame by drawHud, which writes red and green from the health values.
        /// </summary>
        private Color barColor = new Color(0f, 0f, 0);
        private Color bossBarColor = new Color(0f, 0f, 0);

        protected Model testMarker;
        protected Vector3 testVector;
        /// <summary>
        /// Stretched into rectangles for the HUD bar frames and fills.
        /// </summary>
        protected Texture2D blankTexture;

        /// <summary>
        /// Called from sharedUpdate once a dead knight's lag.Z passes 120; the base version does
        /// nothing, so a level has to override it to restart.
        /// </summary>
        public virtual void reset()
        {
        }

        /// <summary>
        /// Maps a world position into height-map space by shifting X by +15 and Z back by 7620; for
        /// example the knight's start (0, 0, 60) becomes (15, 0, -7560). The +15 matches the shift
        /// drawLandscape gives the terrain.
        /// </summary>
        protected Vector3 posOnLandscape(Vector3 realPos)
        {
            return new Vector3(realPos.X + 15, realPos.Y, realPos.Z - (terrainLength - 2) * (terrainScale / 2));
        }

        /// <summary>
        /// Loads the crosshair, lance pieces, HUD font, blank texture and level-complete image that
        /// every level shares; skyDome, terrainModel, wayMarker, heightMapInfo, models and myKnight
        /// are not loaded here and must be set by the level itself.
        /// </summary>
        protected bool sharedLoad()
        {
            crosshair = Game.Content.Load<Model>(@"Models\crosshair3");
            lanceProjectile = Game.Content.Load<Model>(@"Models\characters\lanceProjectile2");
            lanceBody = Game.Content.Load<Model>(@"Models\characters\lanceBody");
            lanceExtender1 = Game.Content.Load<Model>(@"Models\characters\lanceExtender1");
            lanceTrail = Game.Content.Load<Model>(@"Models\characters\lanceTrail2");
            hudFont = Game.Content.Load<SpriteFont>(@"menufont");
            blankTexture = Game.Content.Load<Texture2D>(@"blank");
            levelComplete = Game.Content.Load<Texture2D>(@"textures\levelComplete");

            return true;
        }

        /// <summary>
        /// Dereferences skyDome, terrainModel and wayMarker as well as the lance models, so it must
        /// run after sharedLoad and after the level has loaded its own models.
        /// </summary>
        protected void lightSharedModels()
        {
            // -- SkyDome
            foreach (BasicEffect effect in skyDome.Meshes[0].Effects)
            {
                effect.EnableDefaultLighting();
                effect.EmissiveColor = new Vector3(.2f, .2f, .2f);
            }
            foreach (BasicEffect effect in terrainModel.Meshes[0].Effects)
            {
                effect.EnableDefaultLighting();
                effect.Alpha = 1f;
            }

            foreach (ModelMesh mesh in wayMarker.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }

            foreach (ModelMesh mesh in lanceBody.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }

            // The projectile and trail effects get no default lighting; drawLance sets their alpha
            // and colours each time they are drawn.
            foreach (ModelMesh mesh in lanceProjectile.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                }
            }

            foreach (ModelMesh mesh in lanceExtender1.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }

            foreach (ModelMesh mesh in lanceTrail.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                }
            }
        }

        /// <summary>
        /// Must run once per frame before any of the draw methods, since they all read the
        /// positions, averages and counters written here.
        /// </summary>
        protected void sharedUpdate(GameTime gameTime)
        {
            gp1state = GamePad.GetState(activeController);


            // ------- controls -------
            freeze = false;

            // The knight updates first, before this frame's input moves knightPos.
            myKnight.Update(gameTime);

            // Styles 3 and 4 feed a single stick into both the left and right buffers (style 4 the
            // right stick, style 3 the left one); other styles record each stick in its own
            // buffer.
            if (controlStyle == 4)
            {
                stickTrackerLeftX[stickTrackerIteratorX] = gp1state.ThumbSticks.Right.X;
                stickTrackerLeftY[stickTrackerIteratorY] = gp1state.ThumbSticks.Right.Y;
                stickTrackerRightX[stickTrackerIteratorX] = gp1state.ThumbSticks.Right.X;
                stickTrackerRightY[stickTrackerIteratorY] = gp1state.ThumbSticks.Right.Y;
                stickTrackerIteratorX++;
                stickTrackerIteratorY++;
                if (stickTrackerIteratorX >= framesToTrackX) stickTrackerIteratorX = 0;
                if (stickTrackerIteratorY >= framesToTrackY) stickTrackerIteratorY = 0;
            }
            else if (controlStyle == 3)
            {
                stickTrackerLeftX[stickTrackerIteratorX] = gp1state.ThumbSticks.Left.X;
                stickTrackerLeftY[stickTrackerIteratorY] = gp1state.ThumbSticks.Left.Y;
                stickTrackerRightX[stickTrackerIteratorX] = gp1state.ThumbSticks.Left.X;
                stickTrackerRightY[stickTrackerIteratorY] = gp1state.ThumbSticks.Left.Y;
                stickTrackerIteratorX++;
                stickTrackerIteratorY++;
                if (stickTrackerIteratorX >= framesToTrackX) stickTrackerIteratorX = 0;
                if (stickTrackerIteratorY >= framesToTrackY) stickTrackerIteratorY = 0;
            }
            else
            {
                stickTrackerLeftX[stickTrackerIteratorX] = gp1state.ThumbSticks.Left.X;
                stickTrackerLeftY[stickTrackerIteratorY] = gp1state.ThumbSticks.Left.Y;
                stickTrackerRightX[stickTrackerIteratorX] = gp1state.ThumbSticks.Right.X;
                stickTrackerRightY[stickTrackerIteratorY] = gp1state.ThumbSticks.Right.Y;
                stickTrackerIteratorX++;
                stickTrackerIteratorY++;
                if (stickTrackerIteratorX >= framesToTrackX) stickTrackerIteratorX = 0;
                if (stickTrackerIteratorY >= framesToTrackY) stickTrackerIteratorY = 0;
            }

            // Averages are rebuilt from zero every frame, so they always show the current buffer
            // contents.
            avgStickLeftX = 0;
            avgStickLeftY = 0;
            avgStickRightX = 0;
            avgStickRightY = 0;
            int trackerIndex = stickTrackerIteratorX;
            float attenuation = 1f;

            // Starting at the oldest sample with factor 1, the walk steps backward through the
            // left X buffer from the newest sample, scaling it by 0.995, the next older one by
            // 0.99, and so on down to 0.86 after 29 steps; the second-oldest slot is not visited.
            // The scaled values are written back, so a sample is shrunk again on every frame it
            // stays in the buffer.
            for (int i = 1; i < framesToTrackX; i++)
            {
                // this attenuates the effect of the controller reaturning to zero so bearing is not corrected straight away (would make vison more difficult)
                stickTrackerLeftX[trackerIndex] = stickTrackerLeftX[trackerIndex] * attenuation;
                trackerIndex--;
                if (trackerIndex < 0) trackerIndex = framesToTrackX - 1;
                attenuation -= 0.005f;
            }

            for (int i = 0; i < framesToTrackX; i++)
            {
                avgStickLeftX += stickTrackerLeftX[i];
                avgStickRightX += stickTrackerRightX[i];
            }

            for (int i = 0; i < framesToTrackY; i++)
            {
                avgStickLeftY += stickTrackerLeftY[i];
                avgStickRightY += stickTrackerRightY[i];
            }

            // X sums divide by 30 and Y sums by 40; with the stick held fully over for a full
            // window, the average comes out close to 1.
            avgStickLeftX = avgStickLeftX / framesToTrackX;
            avgStickLeftY = avgStickLeftY / framesToTrackY;
            avgStickRightX = avgStickRightX / framesToTrackX;
            avgStickRightY = avgStickRightY / framesToTrackY;

            // ------- Bearing - Horizontal and Vertical (Left stick) -------
            knightBearing = -avgStickLeftX * .6f;

            knightPos.Z += runSpeed;
            knightPos.X += -avgStickLeftX * 5;
            if (knightPos.X > maxKnightX) knightPos.X = maxKnightX;
            if (knightPos.X < -maxKnightX) knightPos.X = -maxKnightX;
            // The height sample is taken 2 units ahead of the knight, and 12 is added to its
            // height; when the point is off the height map, Y is set to a fixed 100.
            Vector3 KnightPosScaled = posOnLandscape(knightPos);
            KnightPosScaled.Z += 2;
            if (heightMapInfo.IsOnHeightmap(KnightPosScaled))
            {
                knightPos.Y = heightMapInfo.GetHeight(KnightPosScaled) + 12;
            }
            else
            {
                knightPos.Y = (100);
            }

            // ------- Lance Control (RELATIVE TO KNIGHT) -------
            // the position of the middle of the hand holding the lance
            handPos.X = knightPos.X - 4 - 4 * (float)Math.Sin(knightBearing);
            handPos.Z = knightPos.Z - 5;
            handPos.Y = knightPos.Y + 4 * (float)Math.Sin(knightBearing);


            // check to see if lance angle should be fixed to screen center or fixed rel to knight
            if (controlStyle == 2)
            {
                // control style 2 - lance follows what the player directs it to
                lanceYaw += sensitivity * gp1state.ThumbSticks.Right.X * 0.004f;
                lancePitch += sensitivity * gp1state.ThumbSticks.Right.Y * 0.005f;

                if (lancePitch > maxPitch) lancePitch = maxPitch;
                if (lanceYaw > maxYaw) lanceYaw = maxYaw;
                if (lancePitch < -maxPitch) lancePitch = -maxPitch;
                if (lanceYaw < -maxYaw) lanceYaw = -maxYaw;

                // Spherical placement of the tip 11 units from the hand: cos(pitch) shortens the
                // horizontal reach, and bearing minus yaw sets its heading in the X-Z plane.
                lanceTipPos.X = handPos.X + lanceLength * (float)Math.Cos(lancePitch) * (float)Math.Sin(knightBearing - lanceYaw);
                lanceTipPos.Z = handPos.Z + lanceLength * (float)Math.Cos(lancePitch) * (float)Math.Cos(knightBearing - lanceYaw);

                if (invertY)
                    lanceTipPos.Y = handPos.Y + lanceLength * (float)Math.Sin(-lancePitch);
                else
                    lanceTipPos.Y = handPos.Y + lanceLength * (float)Math.Sin(lancePitch);
            }
            else
            {
                // In these styles the smoothed right stick values are used directly as angles in
                // radians, so the lance returns to centre when the stick is released. X and Z use
                // cos(Y), which is the same for ±Y, so flipping Y for invertY only after them
                // changes height alone.
                lanceTipPos.X = handPos.X + lanceLength * (float)Math.Cos(avgStickRightY) * (float)Math.Sin(knightBearing - avgStickRightX);
                lanceTipPos.Z = handPos.Z + lanceLength * (float)Math.Cos(avgStickRightY) * (float)Math.Cos(knightBearing - avgStickRightX);

                if (invertY) avgStickRightY = -avgStickRightY;
                lanceTipPos.Y = handPos.Y + lanceLength * (float)Math.Sin(avgStickRightY);
            }

            // Both crosshairs lie on the hand-to-tip line pushed out to 8 and 16 lance lengths,
            // which is 88 and 176 units from the hand.
            float crosshair1Distance = 8;
            float crosshair2Distance = 16;
            crosshair1.X = handPos.X - (handPos.X - lanceTipPos.X) * crosshair1Distance;
            crosshair1.Y = handPos.Y - (handPos.Y - lanceTipPos.Y) * crosshair1Distance;
            crosshair1.Z = handPos.Z - (handPos.Z - lanceTipPos.Z) * crosshair1Distance;
            crosshair2.X = handPos.X - (handPos.X - lanceTipPos.X) * crosshair2Distance;
            crosshair2.Y = handPos.Y - (handPos.Y - lanceTipPos.Y) * crosshair2Distance;
            crosshair2.Z = handPos.Z - (handPos.Z - lanceTipPos.Z) * crosshair2Distance;


            // Once the knight is unhorsed this whole block is skipped, so the projectile stops
            // updating and keeps its last position.
            if (!myKnight.unHorsed)
            {
                // shoot the projectile
                if (gp1state.Triggers.Right > 0.2 || gp1state.Buttons.A == ButtonState.Pressed)
                {
                    shootPressed = true;
                }
                else shootPressed = false;

                // A shot starts only when none is in flight; with the button held, the next one
                // starts on the frame after the previous shot ends.
                if (shootPressed && !shotReleased)
                {
                    // Launch velocity is twice the hand-to-tip vector, 22 units per frame along
                    // the lance.
                    projectileDirection = (lanceTipPos - handPos) * 2;
                    projectilePos = new Vector3(lanceTipPos.X, lanceTipPos.Y, lanceTipPos.Z);
                    shotReleased = true;
                    models.shoot.Play(.3f, -1f, 0f);
                }

                if (shotReleased)
                {
                    if (projectileDurationCounter < projectileMaxDuration)
                    {
                        // slow down the projectile over time
                        // stop it in a specific pos if the button is held
                        if (projectileDurationCounter > projectileMaxDuration / 1.5)
                        {
                            projectileDirection = (lanceTipPos - projectilePos) / 5;
                        }

                        projectileDurationCounter++;
                        projectilePos += projectileDirection;

                        // no going into the ground
                        if (heightMapInfo.IsOnHeightmap(posOnLandscape(projectilePos)))
                        {
                            float minY = heightMapInfo.GetHeight(posOnLandscape(projectilePos));
                            if (projectilePos.Y < minY) projectilePos.Y = minY;
                        }

                    }
                    else
                    {
                        projectileDurationCounter = 0;
                        shotReleased = false;
                    }
                }
                else
                {
                    // While no shot is in flight the projectile rides on the lance tip, with a
                    // direction that matches twice the run speed.
                    projectilePos = lanceTipPos;
                    projectileDirection = new Vector3(0, 0, runSpeed * 2);
                }
            }

            // ------- camera position ------- ( fixed position to lead the knight from the air)
            if (cameraMode == 1)
            {
                // The camera sits 10 units left, 5 up and 40 behind the knight.
                float distanceBehind = 40;
                cameraPos.X = knightPos.X - 10;
                cameraPos.Y = knightPos.Y + 5;
                cameraPos.Z = knightPos.Z - distanceBehind;
                // fixed component so camera doesn't lead too far in front of knight
                cameraLookAt.X = cameraPos.X + (float)(1000 * (Math.Sin(knightBearing / 2))) - (knightPos.X - lanceTipPos.X) * 20;
                cameraLookAt.Y = lanceTipPos.Y + 10;
                cameraLookAt.Z = (cameraPos.Z + (float)(1000 * (Math.Cos(knightBearing)))) * 1;
            }

            skyDomeRot += .001f;
            if (skyDomeRot > 2 * MathHelper.Pi) skyDomeRot -= 2 * MathHelper.Pi;

            // play trot, first play immediately - like a heartbeat effect
            playTrotCounter--;
            // The counter resets to 39 after each play, so the trot plays every 40 frames.
            if (playTrotCounter < 0)
            {
                models.trot.Play(.2f, .2f, 0f);
                playTrotCounter = 39;
            }

            // update the current game state
            // negative means play death sequence
            if (health < 1)
            {
                myKnight.unHorsed = true;
                if (myKnight.lag.Z > 45)
                {
                    state = 99; // go directly to loser death-screen
                }
                else
                    state = 98; // enter loser state
                if (myKnight.lag.Z > 120)
                {
                    reset();
                }
            }
            // Leaving state 2 for state 4 starts the counter from 0; it then stops at 300 frames.
            if (state == 2) state4Counter = 0;
            if (state == 4 && (state4Counter < 300))
            {
                finalScore = (health) + score;
                state4Counter++;
            }
        }

        /// <summary>
        /// aspectRatio is refreshed here before the draws use it, and the landscape is drawn
        /// first.
        /// </summary>
        protected void sharedDraw()
        {
            // Float division, so 1280 × 720 gives 1.777… rather than the integer 1.
            aspectRatio = (float)(Game.GraphicsDevice.Viewport.Width) / Game.GraphicsDevice.Viewport.Height;

            drawLandscape();

            // The sky dome is centred on the camera, so it stays around the viewer as the knight
            // advances.
            drawPart(skyDome, cameraPos, skyDomeRot);

            drawWaymarkers();

            myKnight.DrawKnight(knightPos, cameraPos, cameraLookAt, aspectRatio, knightBearing);
        }


        /// <summary>
        /// Markers are placed every 7 terrain cells (420 units). The offset snaps the first pair to
        /// the last multiple of 420 at or behind the knight; at knightPos.Z 1000 the offset is 160
        /// and the pairs stand at Z 840, 1260, 1680, 2100 and 2520, at X ±260.
        /// </summary>
        protected virtual void drawWaymarkers()
        {
            int waymarkerOffset = (int)knightPos.Z % ((int)terrainScale * 7);

            for (int i = 0; i < 5; i++)
            {
                Vector3 waymarkerPos = new Vector3(maxKnightX + 10, 0, knightPos.Z - waymarkerOffset + (i * terrainScale * 7));
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(waymarkerPos)))
                {
                    waymarkerPos.Y = heightMapInfo.GetHeight(posOnLandscape(waymarkerPos));
                }
                drawPart(wayMarker, waymarkerPos, 0);

                waymarkerPos.X = -maxKnightX - 10;
                if (heightMapInfo.IsOnHeightmap(posOnLandscape(waymarkerPos)))
                {
                    waymarkerPos.Y = heightMapInfo.GetHeight(posOnLandscape(waymarkerPos));
                }
                drawPart(wayMarker, waymarkerPos, 0);
            }

        }

        /// <summary>
        /// Needs sharedUpdate to have set handPos, lanceTipPos, projectilePos and the camera for
        /// this frame, and aspectRatio from sharedDraw.
        /// </summary>
        public void drawLance()
        {
            // draw the stuff near the player without the camera lag (not correct for te widescreen camera position but this is minor)
            drawCrosshairs();

            // The lance orientation is found by aligning the -Z axis with the tip-to-hand
            // direction: acos of their dot product gives the angle, and their cross product gives
            // the axis.
            Vector3 worldAxis = new Vector3(0, 0, -1);
            Vector3 lanceVector = new Vector3(handPos.X - lanceTipPos.X, handPos.Y - lanceTipPos.Y, handPos.Z - lanceTipPos.Z);
            lanceVector.Normalize();
            float lanceAngle = (float)Math.Acos(lanceVector.X * worldAxis.X + lanceVector.Y * worldAxis.Y + lanceVector.Z * worldAxis.Z);
            Vector3 lanceRotationAxis;
            // A zero angle gives a zero cross product, which cannot be normalised, so any axis is
            // used, since turning by zero does nothing.
            if (lanceAngle == 0)
                lanceRotationAxis = new Vector3(1, 0, 0);
            else
            {
                lanceRotationAxis = new Vector3(
                        lanceVector.Y * worldAxis.Z - worldAxis.Y * lanceVector.Z,
                        lanceVector.Z * worldAxis.X - worldAxis.Z * lanceVector.X,
                        lanceVector.X * worldAxis.Y - worldAxis.X * lanceVector.Y);
                lanceRotationAxis.Normalize();
            }


            // -- draw the lance body
            Matrix[] lanceTransforms = new Matrix[lanceBody.Bones.Count];
            lanceBody.CopyAbsoluteBoneTransformsTo(lanceTransforms);

            foreach (ModelMesh mesh in lanceBody.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The negative angle turns the -Z axis onto the tip-to-hand direction, and the
                    // translation anchors the lance at its tip.
                    effect.World = lanceTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(.5f) *
                        Matrix.CreateFromAxisAngle(lanceRotationAxis, -lanceAngle) *
                        Matrix.CreateTranslation(lanceTipPos);

                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                mesh.Draw();
            }


            // draw the connecting parts between lance body and the projectile
            int numOfParts = 2;

            // the scaling of the parts gets smaller as you get closer to lance body
            float partScale = 2;


            Vector3 trailColor = new Vector3(1, 0, 0);



            Vector3 interPos = lanceTipPos + ((lanceTipPos - handPos) / (lanceTipPos.Z - handPos.Z)) * ((projectilePos.Z - lanceTipPos.Z) / 5);

            // Alpha blending is turned on only for the half-transparent projectile and the trail
            // pieces, and turned off again after each.
            Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            // draw the projectile
            Matrix[] projectileTransforms = new Matrix[lanceProjectile.Bones.Count];
            lanceProjectile.CopyAbsoluteBoneTransformsTo(projectileTransforms);

            foreach (ModelMesh mesh in lanceProjectile.Meshes)
            {
                foreach (BasicEffect basicEffect in mesh.Effects)
                {
                    basicEffect.Alpha = .5f;

                    // A fresh random roll of 0 to 3.13 rad each frame makes the projectile appear
                    // to spin.
                    basicEffect.World = projectileTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationZ((float)random.Next(314) / 100) *
                        Matrix.CreateFromAxisAngle(lanceRotationAxis, -lanceAngle) *
                        Matrix.CreateTranslation(projectilePos);

                    basicEffect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                mesh.Draw();
            }

            Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            // Two extender and trail pieces are drawn for each frame of flight, so none are drawn
            // when no shot is in flight; fraction runs from 0 up to just under 1.
            for (int i = 0; i < projectileDurationCounter * numOfParts; i++)
            {
                float fraction = (float)i / (projectileDurationCounter * numOfParts);
                Vector3 tempPoint = lanceTipPos + (-lanceTipPos + interPos) * fraction;

                // draw the connecting parts between lance body and the projectile
                lanceExtender1.CopyAbsoluteBoneTransformsTo(lanceTransforms);

                foreach (ModelMesh mesh in lanceExtender1.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = lanceTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(.5f) *
                        Matrix.CreateFromAxisAngle(lanceRotationAxis, -lanceAngle) *
                        Matrix.CreateTranslation(tempPoint);

                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }

                // Trail pieces step back from the projectile along its current velocity, up to 95%
                // of counter × velocity at the last piece.
                Vector3 trailPos = projectilePos - (projectileDirection * (projectileDurationCounter * fraction*.95f));

                // draw a second one with varying spin speed
                lanceTrail.CopyAbsoluteBoneTransformsTo(lanceTransforms);

                Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                foreach (ModelMesh mesh in lanceTrail.Meshes)
                {
                    foreach (BasicEffect basicEffect in mesh.Effects)
                    {
                        // blend the trails together so it doesn't look weird

                        basicEffect.Alpha = .8f;
                        basicEffect.EmissiveColor = trailColor;
                        basicEffect.DiffuseColor = trailColor;

                        // 314 / Next(1, 314) gives a random turn of about 1 to 314 rad, so each
                        // piece spins by a different amount every frame.
                        basicEffect.World = lanceTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(partScale) *
                        Matrix.CreateRotationY((314 / (float)random.Next(1, 314))) *
                        Matrix.CreateTranslation(trailPos);

                        basicEffect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
                Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;


                // Each piece is 5% smaller than the one before, starting from scale 2.
                partScale *= .95f;

                // make the colour go towards white at the tail
                trailColor.Y += .05f;
                trailColor.Z += .005f;
                if (trailColor.Y > 1) trailColor.Y = 1f;
                if (trailColor.Z > 1) trailColor.Z = 1f;



            }
        }

        /// <summary>
        /// With depth testing off, both crosshairs draw over terrain and models; the depth buffer
        /// is switched back on at the end.
        /// </summary>
        public void drawCrosshairs()
        {
            Game.GraphicsDevice.RenderState.DepthBufferEnable = false;

            Matrix[] crosshairTransforms = new Matrix[crosshair.Bones.Count];
            crosshair.CopyAbsoluteBoneTransformsTo(crosshairTransforms);

            // The crosshair yaw uses whichever value turns the lance: the smoothed right X average
            // in most styles, the accumulated lanceYaw in style 2.
            if (controlStyle != 2)
            {
                foreach (ModelMesh mesh in crosshair.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = crosshairTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(.5f) *
                            Matrix.CreateRotationY(-avgStickRightX) *
                            Matrix.CreateTranslation(crosshair1);

                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in crosshair.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = crosshairTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(.5f) *
                            Matrix.CreateRotationY(-avgStickRightX) *
                            Matrix.CreateTranslation(crosshair2);

                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }
            else
            {
                foreach (ModelMesh mesh in crosshair.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = crosshairTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(.5f) *
                            Matrix.CreateRotationY(-lanceYaw) *
                            Matrix.CreateTranslation(crosshair1);

                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in crosshair.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = crosshairTransforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(.5f) *
                            Matrix.CreateRotationY(-lanceYaw) *
                            Matrix.CreateTranslation(crosshair2);

                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }

            }

            Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Draws any model at half scale, turned by modelBearing about Y and moved to modelPos,
        /// using the shared camera with a 45° field of view and near and far planes of 1 and
        /// farPlaneDist.
        /// </summary>
        public void drawPart(Model model, Vector3 modelPos, float modelBearing)
        {
            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in model.Meshes)
            {
                // This is where the mesh orientation is set, as well 
                // as our camera and projection.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World =
                        transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(.5f) *
                        Matrix.CreateRotationY(modelBearing) *
                        Matrix.CreateTranslation(modelPos);
                    effect.View = Matrix.CreateLookAt(
                        cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f), aspectRatio,
                        1.0f, farPlaneDist);
                }
                // Draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        /// <summary>
        /// The terrain keeps its own bone transforms and scale; only the 15-unit X shift is added.
        /// </summary>
        public void drawLandscape()
        {
            Matrix[] terrainTransforms = new Matrix[terrainModel.Bones.Count];
            terrainModel.CopyAbsoluteBoneTransformsTo(terrainTransforms);

            foreach (ModelMesh mesh in terrainModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {

                    // put the terrain exactly where the heightmap is set up to place it
                    effect.World = terrainTransforms[mesh.ParentBone.Index]* 
                    Matrix.CreateTranslation(new Vector3(15, 0, 0));

                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                mesh.Draw();
            }
        }


        /// <summary>
        /// The title-safe area is inset by 10% on each side; on a 1280 × 720 viewport it is (128,
        /// 72, 1024, 576), so its right edge is at 1152 and the score is drawn at X 922.
        /// </summary>
        public void drawHud()
        {
            int viewportWidth = Game.GraphicsDevice.Viewport.Width;
            int viewportHeight = Game.GraphicsDevice.Viewport.Height;

            Rectangle titleSafeArea = new Rectangle(viewportWidth / 10, viewportHeight / 10, viewportWidth * 8 / 10, viewportHeight * 8 / 10);

            hudSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            hudSpriteBatch.DrawString(hudFont, score.ToString(), new Vector2(titleSafeArea.Right - 230, 10), hudColour);

            // A 204 × 44 frame with 2-pixel edges; a health bar of health × 2 pixels fills its
            // 200-pixel inside exactly at health 100.
            hudSpriteBatch.Draw(blankTexture, new Rectangle(titleSafeArea.Right - 232, 58, 204, 2), hudColour);
            hudSpriteBatch.Draw(blankTexture, new Rectangle(titleSafeArea.Right - 232, 100, 204, 2), hudColour);
            hudSpriteBatch.Draw(blankTexture, new Rectangle(titleSafeArea.Right - 232, 58, 2, 44), hudColour);
            hudSpriteBatch.Draw(blankTexture, new Rectangle(titleSafeArea.Right - 30, 58, 2, 44), hudColour);
            // Red falls and green rises by 2.5 per health point: 100 gives (0, 250, 0), 50 gives
            // (125, 125, 0), and 0 gives (250, 0, 0).
            barColor.R = (byte)(250 - health * 2.5);
            barColor.G = (byte)(health * 2.5);
            barColor.B = 0;
            Rectangle healthBarRec = new Rectangle(titleSafeArea.Right - 230, 60, health * 2, 40);
            hudSpriteBatch.Draw(blankTexture, healthBarRec, barColor);

            if (state == 2)
            {
                bossBarColor.R = (byte)(250 - bossHealth * 2.5);
                bossBarColor.G = (byte)(bossHealth * 2.5);
                bossBarColor.B = 0;
                // A vertical boss bar, 45 pixels wide and half the safe-area height tall, starting
                // a quarter of the way down.
                Rectangle bossBarRec = new Rectangle(titleSafeArea.Right - 70, titleSafeArea.Top + (titleSafeArea.Height / 4), 45, titleSafeArea.Height / 2);

                // hud outline
                hudSpriteBatch.Draw(blankTexture, new Rectangle(bossBarRec.X - 2, bossBarRec.Y - 2, 2, bossBarRec.Height + 4), hudColour);
                hudSpriteBatch.Draw(blankTexture, new Rectangle(bossBarRec.Right, bossBarRec.Y - 2, 2, bossBarRec.Height + 4), hudColour);
                hudSpriteBatch.Draw(blankTexture, new Rectangle(bossBarRec.X - 2, bossBarRec.Y - 2, bossBarRec.Width + 4, 2), hudColour);
                hudSpriteBatch.Draw(blankTexture, new Rectangle(bossBarRec.Left - 2, bossBarRec.Bottom, bossBarRec.Width + 4, 2), hudColour);

                // bar itself
                hudSpriteBatch.Draw(blankTexture, new Rectangle(bossBarRec.X, bossBarRec.Bottom - (bossHealth * bossBarRec.Height / 100), bossBarRec.Width, bossHealth * bossBarRec.Height / 100), bossBarColor);

            }

            if (state == 4)
            {
                String textLeft = "";
                String textRight = "";
                // The lines appear in stages as the state-4 counter grows: hits after 90 frames,
                // health after 190, the total after 250, and the prompt after 299, which
                // sharedUpdate reaches as it stops counting at 300.
                if (state4Counter > 250)
                {
                    textLeft = "Hits\nHealth\nTotal Score";
                    textRight = ":   " + score + "\n:   " + health + "\n:   " + finalScore;
                    if (state4Counter > 299) textLeft = "Hits\nHealth\nTotal Score\n\nPress START to continue...";
                }
                else if (state4Counter > 190)
                {
                    textLeft = "Hits\nHealth";
                    textRight = ":   " + score + "\n:   " + health;
                }
                else if (state4Counter > 90)
                {
                    textLeft = "Hits";
                    textRight = ":   " + score;
                }

                // The level-complete banner spans the safe area less 20 pixels, with height one
                // fifth of its width; the text starts 10 pixels below it.
                hudSpriteBatch.Draw(levelComplete, new Rectangle(titleSafeArea.X + 10, titleSafeArea.Y + 30, titleSafeArea.Width - 20, (titleSafeArea.Width - 20) / 5), Color.White);
                hudSpriteBatch.DrawString(hudFont, textLeft, new Vector2(titleSafeArea.Center.X -20, titleSafeArea.Y + 40 + ((titleSafeArea.Width - 20) / 5)), hudColour);
                hudSpriteBatch.DrawString(hudFont, textRight, new Vector2(titleSafeArea.Center.X + 170, titleSafeArea.Y + 40 + ((titleSafeArea.Width - 20) / 5)), hudColour);
                
            }

            hudSpriteBatch.End();
        }

        /// <summary>
        /// Returns a rectangle covering the given fraction of the viewport, centred in it; for 1280
        /// × 720 and 0.9 the border is 0.05 and the result is (64, 36, 1152, 648). X and Y are
        /// computed from the size alone, so the viewport's own X and Y are overwritten.
        /// </summary>
        protected Rectangle GetTitleSafeArea(float percent)
        {
            Rectangle retval = new Rectangle(
                                            Game.GraphicsDevice.Viewport.X,
                                            Game.GraphicsDevice.Viewport.Y,
                                            Game.GraphicsDevice.Viewport.Width,
                                            Game.GraphicsDevice.Viewport.Height);
            // Calculate the buffer around the title safe area.
            float border = (1f - percent) / 2f;
            // Inset by that percentage for the final rectangle.
            retval.X = (int)(border * retval.Width);
            retval.Y = (int)(border * retval.Height);
            retval.Width = (int)(percent * retval.Width);
            retval.Height = (int)(percent * retval.Height);
            return retval;

        }

        
    }
}
