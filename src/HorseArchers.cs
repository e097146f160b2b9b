/*
 * Runs one squad of five mounted archers that rides alongside the knight, zigzags sideways, shoots
 * arrows at him and can be knocked out by his projectile. set places the squad for a level and
 * group and switches it on, and load has to run first to take the shared models and start the
 * looping animations. Each frame Update moves the squad, fires and advances arrows, and settles
 * hits against health and score, while draw renders riders, horses and arrows. Per-archer state
 * lives in parallel arrays of length five indexed by archer, and on gates both Update and draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// THIS IS FOR THE BOWMEN
    /// </summary>
    public class HorseArchers : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// One player drives all five riders and the other all five horses, so every rider shares
        /// one pose and every horse another.
        /// </summary>
        private AnimationPlayer animationPlayer;
        private AnimationPlayer animationPlayerHorse;


        /// <summary>
        /// Starting values come from set, but once the squad is active Update rewrites every Z from
        /// the knight's Z and every X except pos[0].X from pos[0].X.
        /// </summary>
        public Vector3 [] pos = new Vector3[5];
        /// <summary>
        /// True while archer i's arrow is in flight; only in-flight arrows are moved, drawn and
        /// tested against the knight.
        /// </summary>
        public bool [] launched = new bool[5];
        /// <summary>
        /// True once the knight's projectile has hit that archer; a bested archer stops shooting
        /// and its rider is no longer drawn.
        /// </summary>
        public bool[] bested = new bool[5];

        /// <summary>
        /// Updates left before the zigzag turns; set picks the first leg length, and later legs use
        /// 150.
        /// </summary>
        int moveCounter;
        /// <summary>
        /// Sideways step added to pos[0].X each Update; at every turn its sign flips and its size
        /// shrinks by a quarter.
        /// </summary>
        float moveDir;
        /// <summary>
        /// Per-archer shot timer; a shot fires on the Update where it equals exactly 0.
        /// </summary>
        int[] launchCounter = new int[5];
        int launchDuration = 120;
        /// <summary>
        /// With arrowDirection, the arrow's position and its velocity per Update, which has length
        /// 5 and points to where the knight was at launch.
        /// </summary>
        public Vector3[] arrowPos = new Vector3[5];
        public Vector3[] arrowDirection = new Vector3[5];
        /// <summary>
        /// Z gap kept ahead of the knight; set starts it at 400 and each active Update shrinks it
        /// by 0.3, which decides when shooting starts, when the squad retreats and when it shuts
        /// down.
        /// </summary>
        float range;
        /// <summary>
        /// Set true when an arrow strikes the knight; Update never clears it, so whoever reads it
        /// has to reset it.
        /// </summary>
        public bool playHit = false;
        /// <summary>
        /// Far clip distance for draw; it is assigned from outside and must exceed the near
        /// distance of 1 used there.
        /// </summary>
        public float farPlaneDist;
        /// <summary>
        /// The squad stays frozen until the knight's Z passes this value.
        /// </summary>
        float activateZ;
        /// <summary>
        /// Guards the five-point squad bonus so it is paid once per call to set.
        /// </summary>
        bool isSquad;
        /// <summary>
        /// Master switch: set turns it on, and Update turns it off once range drops below 0.
        /// </summary>
        public bool on = false;
        int level;
        int group;
        System.Random random;
        modelKit models;
             
        public HorseArchers(Microsoft.Xna.Framework.Game game) : base(game)
        {
            
        }

        public override void Initialize()
        {
            
            base.Initialize();
        }

        /// <summary>
        /// Each listed level and group pair anchors archer 0 and staggers the others 15 apart in X;
        /// levels 2 and 3 also step each archer 10 further in Z, while level 5 keeps them in one Z
        /// row. Any pair not listed leaves pos, activateZ, moveCounter, moveDir and isSquad as they
        /// were, yet the reset loop below still runs and on becomes true.
        /// </summary>
        public void set(int l, int g)
        {
            level = l;
            group = g;
            
            if (level == 2)
            {
                //initial positions
                if (group == 1)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 3000;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;

                    //group activates path
                    activateZ = 2500;
                    // First zigzag leg: with the counter at 250 and a step of 2, archer 0 moves 2
                    // in X on each of 251 Updates (502 units) before turning.
                    moveCounter = 250;
                    moveDir= 2;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 7300;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;

                    //group activates path
                    activateZ = 6900;
                    moveCounter = 250;
                    moveDir = 2;
                    isSquad = true;
                }
            }
            
            if (level == 3)
            {
                //initial positions
                if (group == 1)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 1900;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;

                    activateZ = 1550;
                    moveCounter = 250;
                    moveDir = 2;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 2300;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;

                    activateZ = 2000;
                    moveCounter = 350;
                    // In every group here, a squad starting at X 500 zigzags toward -X first and
                    // one starting at -500 toward +X.
                    moveDir = -2;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 4620;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;


                    activateZ = 4320;
                    moveCounter = 350;
                    moveDir = -2;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 6217;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;


                    activateZ = 5917;
                    moveCounter = 250;
                    moveDir = 2;
                    isSquad = true;
                }
                if (group == 5)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 7607;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 20;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 30;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 40;


                    activateZ = 7207;
                    moveCounter = 350;
                    moveDir = -2;
                    isSquad = true;
                }

            }

            if (level == 5)
            {
                //initial positions
                if (group == 1)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 2450;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    // Level 5 squads line up side by side in one Z row instead of the diagonal
                    // echelon used above.
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 2100;
                    moveCounter = 350;
                    moveDir = -2;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 5200;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 5550;
                    moveCounter = 240;
                    moveDir = -2;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 10400;

                    pos[1].X = pos[0].X + 15;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 30;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 45;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 60;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 10050;
                    moveCounter = 240;
                    moveDir = -2;
                    isSquad = true;
                }
            }
            // Rearms every archer: none bested, no arrow in flight, and each shot timer at
            // launchDuration, so the first increment in Update rolls a fresh random delay.
            for (int i = 0; i < 5; i++)
            {
                bested[i] = false;
                launched[i] = false;
                launchCounter[i] = launchDuration;
                range = 400;
            }
                    
            // The squad switches on even when the pair matched none of the cases above.
            on = true;
            
        }

        /// <summary>
        /// should be in initialize
        /// </summary>
        public bool load(ref modelKit m)
        {
            // Update and draw take the bowman, horse and arrow models and the sound effects from
            // this kit, so load must run before the squad is updated or drawn while on.
            models = m;
            random = new System.Random();
            
            // Look up our animations
            SkinningData skinningData = models.bowmen.Tag as SkinningData;
            // Both models need skinning data attached to them; without it the squad cannot
            // animate, so loading throws instead of returning false.
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Both players loop the clip named "Default Take", and Update advances them with
            // looping turned on.
            AnimationClip clip = skinningData.AnimationClips["Default Take"];
            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clip);

            SkinningData horseskinningData = models.horse.Tag as SkinningData;
            if (horseskinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            AnimationClip horseclip = horseskinningData.AnimationClips["Default Take"];
            animationPlayerHorse = new AnimationPlayer(horseskinningData);
            animationPlayerHorse.StartClip(horseclip);

            //arrow effects

            foreach (ModelMesh mesh in models.arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The arrow model uses BasicEffect; white emissive and ambient colour make the
                    // arrows render at full brightness.
                    effect.EnableDefaultLighting();
                    effect.EmissiveColor = Vector3.One;
                    effect.AmbientLightColor = Vector3.One;
                }

            }

            // Returns true whenever it returns, because every failure throws.
            return true;
        }

        /// <summary>
        /// Changes health and score in place. The hit test expects projectilePos to be the
        /// projectile after this frame's move and projectileDirection its step per frame, so its
        /// previous position is projectilePos minus projectileDirection. Nothing happens until on
        /// is true and the knight is past activateZ; base.Update runs either way.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score)
        {
            if (on)
            {
                if (knightPos.Z > activateZ)
                {
                    //animation
                    // Update our animation playback.
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    // Both clips advance by real elapsed time, while the movement and timers below
                    // step a fixed amount per call.
                    animationPlayerHorse.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    //move
                    for (int i = 0; i < 5; i++)
                    {
                        // The squad rides along with the knight at a gap of range, which closes by
                        // 0.3 per Update: starting from 400, shooting begins below 350 after about
                        // 167 Updates, the retreat below 75 after about 1084, and shutdown below 0
                        // after about 1334.
                        pos[i].Z = knightPos.Z + range;
                    }
                    range -= 0.3f;
                    // The spacing here is 20 per archer, replacing the 15 set used, so only
                    // pos[0].X is steered directly.
                    pos[1].X = pos[0].X + 20;
                    pos[2].X = pos[0].X + 40;
                    pos[3].X = pos[0].X + 60;
                    pos[4].X = pos[0].X + 80;


                    //back up if far away or all dead
                    if (range < 75 || (bested[0] && bested[1] && bested[2] && bested[3] && bested[4]))
                    {
                        // In retreat archer 0 slides toward X -500 at 2 per Update, with the
                        // others following at their offsets, and stops there.
                        if (pos[0].X > -500) pos[0].X -= 2;
                        // This branch is the only way the squad shuts down, since range falls
                        // below 75 before it can fall below 0.
                        if (range < 0) on = false;
                    }
                    //otherwise zigzag
                    else
                    {
                        moveCounter -= 1;
                        pos[0].X += moveDir;
                        if (moveCounter < 0)
                        {

                            // Each turn reverses and shrinks the step, 2 then -1.5 then 1.125, and
                            // later legs last 151 Updates, so the second sweep covers 226.5 units
                            // and each after it is smaller.
                            moveDir = -moveDir * 0.75f;
                            moveCounter = 150;
                        }

                    }

                    for (int i = 0; i < 5; i++)
                    {

                        if (!bested[i])
                        {
                            //start shooting if knight is close enough
                            if (range < 350)
                            {
                                // The counter climbs past launchDuration (120), is reset to -k
                                // with k from 0 to 59, counts back up and fires on reaching 0, so
                                // shots come every 121 + k Updates. Since set leaves the counter
                                // at 120, the first roll comes on the first active Update, and k =
                                // 0 fires on that same Update.
                                launchCounter[i]++;
                                if (launchCounter[i] > launchDuration) launchCounter[i] = -random.Next(60);

                                if (launchCounter[i] == 0)
                                {
                                    launched[i] = true;
                                    arrowPos[i] = pos[i];
                                    // The arrow aims at the knight's position at launch and then
                                    // flies straight without homing.
                                    arrowDirection[i] = knightPos - pos[i];
                                    arrowDirection[i].Normalize();
                                    // Normalising and then scaling makes every arrow travel 5
                                    // units per Update whatever the distance.
                                    arrowDirection[i] *= 5;
                                    models.arrowLaunch.Play();
                                }
                            }
                        }

                        if (pos[i].Z < knightPos.Z) launched[i] = false;
                        // This moves every launched arrow, so arrows from bested archers keep
                        // flying.
                        if (launched[i])
                        {
                            arrowPos[i] += arrowDirection[i];
                        }
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        //if the projectile hits an archer then that archer is bested
                        if (!bested[i])
                        {
                            // Swept test: it hits when the archer's Z lies between the
                            // projectile's previous Z and its current Z, which assumes the
                            // projectile moves toward +Z.
                            if (pos[i].Z < projectilePos.Z && pos[i].Z > projectilePos.Z - projectileDirection.Z)
                            {
                                // t is how far back along this step the projectile crossed the
                                // archer's Z; for example projectile Z 1010, step Z 20 and archer
                                // Z 1000 give t = 0.5, so X and Y are taken halfway back along the
                                // step.
                                float t = (projectilePos.Z - pos[i].Z) / projectileDirection.Z;
                                Vector3 p = new Vector3();
                                p.X = projectilePos.X - t * projectileDirection.X;
                                p.Y = projectilePos.Y - t * projectileDirection.Y;
                                p.Z = pos[i].Z;
                                // Squared XY distance; a value below 100 means the crossing point
                                // lies within 10 units of the archer.
                                float d = (float)(Math.Pow(p.X - pos[i].X, 2) + Math.Pow(p.Y - pos[i].Y, 2));
                                if (d < 100)
                                {
                                    // Each archer scores once, because bested[i] skips it in later
                                    // tests.
                                    score++;
                                    bested[i] = true;
                                    models.baddieHit.Play();
                                }

                            }
                        }
                    }

                    //check if knight is hit
                    for (int i = 0; i < 5; i++)
                    {
                        if (launched[i])
                        {
                            // The same swept test, mirrored for arrows: the knight's Z must lie
                            // between the arrow's current and previous Z, so only arrows moving
                            // toward -Z can hit.
                            if (knightPos.Z > arrowPos[i].Z && knightPos.Z < arrowPos[i].Z - arrowDirection[i].Z)
                            {
                                float t = (arrowPos[i].Z - knightPos.Z) / arrowDirection[i].Z;
                                Vector3 p = new Vector3();
                                p.X = arrowPos[i].X - t * arrowDirection[i].X;
                                // The arrow's Y is taken 5.5 lower before comparing, and the hit
                                // radius is 12 units (144 squared).
                                p.Y = arrowPos[i].Y - 5.5f - t * arrowDirection[i].Y;
                                p.Z = knightPos.Z;
                                float d = (float)(Math.Pow(p.X - knightPos.X, 2) + Math.Pow(p.Y - knightPos.Y, 2));
                                if (d < 144)
                                {
                                    health--;
                                    playHit = true;

                                }

                            }
                        }
                    }


                    //check for squad kill
                    if (isSquad)
                    {
                        // The bonus needs all five bested; clearing isSquad then pays the 5 points
                        // and plays the sound once per set.
                        if (bested[4] && bested[3] && bested[2] && bested[1] && bested[0])
                        {
                            score += 5;
                            models.squadKill.Play();
                            isSquad = false;
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Riders and horses are placed by folding their transform into the View matrix and leave
        /// effect.World untouched, while arrows are placed through World.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio) 
        {
            if (on)
            {
                
                // Compute camera matrices.
                Matrix[] bones = animationPlayer.GetSkinTransforms();
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                    aspectRatio, 1f, farPlaneDist);
                Matrix[] bonesHorse = animationPlayerHorse.GetSkinTransforms();
                //render baddies
                for (int i = 0; i < 5; i++)
                {
                    if (!bested[i])
                    {
                        // The rider is turned a quarter turn about X and then moved to pos[i]
                        // before the camera view is applied.
                        Matrix view = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateTranslation(pos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        foreach (ModelMesh mesh in models.bowmen.Meshes)
                        {
                            foreach (SkinnedEffect effect in mesh.Effects)
                            {
                                // Pass bone transforms and camera matrices to the current effect.
                                effect.SetBoneTransforms(bones);
                                effect.View = view;
                                effect.Projection = projection;
                            }

                            mesh.Draw();
                        }
                    }

                    // Every archer's horse is drawn, bested or not, 4 units lower and 8 further in
                    // Z than its rider.
                    Matrix viewHorse = Matrix.CreateTranslation(new Vector3(0, -4, 8)) * Matrix.CreateTranslation(pos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    //draw horse too
                    foreach (ModelMesh mesh in models.horse.Meshes)
                    {
                        foreach (SkinnedEffect effect in mesh.Effects)
                        {
                            // Pass bone transforms and camera matrices to the current effect.
                            effect.SetBoneTransforms(bonesHorse);
                            effect.View = viewHorse;
                            effect.Projection = projection;
                        }

                        mesh.Draw();
                    }
                    

                }
                // First calculate the bone transforms of the model. This will
                // recursively walk the bone tree, and compute an accumulated
                // transform for each bone. If we had multiple models rendering
                // at different times, we would have to bracket each DrawModel
                // call with its own CopyAbsoluteBoneTransformsTo and
                // Draw. Otherwise, the second model would overwrite the
                // results of the first model. Because we only have one model,
                // we can cheat and draw with a single call.
                Matrix[] transforms = new Matrix[models.arrow.Bones.Count];
                models.arrow.CopyAbsoluteBoneTransformsTo(transforms);
                for (int i = 0; i < 5; i++)
                {
                    if (launched[i])
                    {
                        foreach (ModelMesh mesh in models.arrow.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                // The arrow takes the model's bone transform, half scale, and is
                                // then moved to arrowPos; it is not turned to face its direction
                                // of travel.
                                effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(arrowPos[i]);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, // Need this every time
                                   Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                            }
                            mesh.Draw();
                        }
                    }
                }
                
            } //end if on
        }
    }
}
