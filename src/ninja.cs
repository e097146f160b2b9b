/*
 * Runs two kinds of enemy squad, five members each, that meet the knight along the track, hurt it,
 * and can be knocked out by the player's projectile. HawkArchers lines its archers up ahead of the
 * knight once the knight passes a trigger Z. It keeps them a shrinking distance ahead, sweeps and
 * bobs them, and fires arrows at the knight. GhostRiders stagger their riders in Z; each fades in,
 * closes on the knight and strikes once when it gets near. Each class's set chooses a layout and
 * switches it on, and load must supply the models and Random before Update or draw run while it is
 * on. Health and score come in by ref and change in place, and each squad adds a 5-point bonus
 * once, when all five members are bested.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// Draws one bowmen model and one hawk model at each of the five bobbed positions in actualPos,
    /// and runs the arrow and hit logic for those five slots.
    /// </summary>
    public class HawkArchers : Microsoft.Xna.Framework.GameComponent
    {

        /// <summary>
        /// One player is shared by all five bowmen, so they animate in lockstep from the same skin
        /// transforms.
        /// </summary>
        AnimationPlayer animationPlayer;
        AnimationPlayer animationPlayerHawk;
        /// <summary>
        /// Base positions. Once the squad is active, Z is rewritten every frame to sit ahead of the
        /// knight, and the X of slots 1 to 4 is derived from pos[0].X.
        /// </summary>
        public Vector3[] pos = new Vector3[5];
        /// <summary>
        /// pos plus the vertical bob offset. Drawing, arrow launch points and projectile hit tests
        /// all use this.
        /// </summary>
        public Vector3[] actualPos = new Vector3[5];
        /// <summary>
        /// maxHeight and heightCounter form a triangle-wave bob. The counter runs down from
        /// 2*maxHeight, and the offset climbs from 0 to maxHeight and back to 0. For example, with
        /// maxHeight 60, counters of 120, 90, 60, 30 and 0 give offsets of 0, 30, 60, 30 and 0.
        /// </summary>
        public int[] maxHeight = new int[5];
        public int[] heightCounter = new int[5];
        float heightSpeed;

        /// <summary>
        /// Whether slot u has an arrow in flight. It is cleared only once the archers have fallen
        /// behind the knight in Z.
        /// </summary>
        public bool[] launched = new bool[5];
        /// <summary>
        /// Counts up each frame while in range. Past launchDuration it resets to a random value
        /// from -59 to 0, and an arrow fires when it reaches exactly 0.
        /// </summary>
        int[] launchCounter = new int[5];
        int launchDuration = 120;
        /// <summary>
        /// The arrow moves by arrowDirection every frame, which is 5 units per frame toward where
        /// the knight was at launch.
        /// </summary>
        public Vector3[] arrowPos = new Vector3[5];
        public Vector3[] arrowDirection = new Vector3[5];
        /// <summary>
        /// Upper bound for a random bob half-period. A value of 120 gives maxHeight values from 40
        /// to 119.
        /// </summary>
        int maxHeightDuration;

        /// <summary>
        /// moveCounter and moveDir drive the sideways sweep of pos[0].X. Each time the counter
        /// drops below 0, the direction flips and shrinks by 0.75, so 2 becomes -1.5 and then
        /// 1.125.
        /// </summary>
        int moveCounter;
        float moveDir;

        /// <summary>
        /// The distance kept ahead of the knight in Z. It starts at 400 and drops by 0.2 per frame.
        /// Archers shoot below 350 (after 250 frames), retreat below 75 (after 1625 frames) and
        /// switch off below 0 (after 2000 frames).
        /// </summary>
        float range;
        /// <summary>
        /// The knight Z beyond which the squad animates, moves and fights.
        /// </summary>
        float activateZ;
        /// <summary>
        /// Ensures the all-bested squad bonus is paid at most once.
        /// </summary>
        bool isSquad;

        /// <summary>
        /// A bested archer stops shooting, is not drawn, and counts toward the squad bonus.
        /// </summary>
        public bool[] bested = new bool[5];

        int level, group;

        Random random;

        modelKit models;
        /// <summary>
        /// Far clipping distance for the projection matrices built in draw.
        /// </summary>
        public float farPlaneDist;

        /// <summary>
        /// This class only ever sets playHit to true.
        /// </summary>
        public bool playHit = false;

        /// <summary>
        /// Gates both Update and draw. set turns it on, and Update turns it off once range goes
        /// negative.
        /// </summary>
        public bool on = false;

        public HawkArchers(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Picks the starting layout for level l, group g. The shown combinations are level 1 group
        /// 1, level 5 groups 1 to 6, and level 6 group 1. Any other pair keeps whatever positions
        /// and tuning the fields already held. All pairs still reset the per-archer state and
        /// switch the squad on.
        /// </summary>
        public void set(int l, int g)
        {
            level = l; group = g;

            if (level == 1)
            {
                if (group == 1)
                {
                    // Five archers in a row, 25 units apart in X, all at the same Y and Z. Update
                    // respaces them 30 apart once active.
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 6450;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z ;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z ;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z ;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z ;

                    activateZ = 6100;
                    moveCounter = 270;
                    moveDir = 2;
                    heightSpeed = 0.5f;
                    maxHeightDuration = 120;
                    isSquad = true;
                }

            }

            // Level 5 places six squads along the track. Groups 3 to 5 start at X=500 and sweep
            // toward negative X first, with faster bobbing (heightSpeed up to 0.9) and shorter bob
            // periods.
            if (level == 5)
            {
                if (group == 1)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 750;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 400;
                    moveCounter = 270;
                    moveDir = 2;
                    heightSpeed = 0.5f;
                    maxHeightDuration = 120;
                    isSquad = true;
                }

                if (group == 2)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 2650;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 2300;
                    moveCounter = 270;
                    moveDir = 2;
                    heightSpeed = 0.5f;
                    maxHeightDuration = 120;
                    isSquad = true;
                }

                if (group == 3)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 5250;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z ;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z ;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z ;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z ;

                    activateZ = 4900;
                    moveCounter = 270;
                    moveDir = -2;
                    heightSpeed = 0.7f;
                    maxHeightDuration = 100;
                    isSquad = true;
                }

                if (group == 4)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 6500;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 6150;
                    moveCounter = 250;
                    moveDir = -2;
                    heightSpeed = 0.8f;
                    maxHeightDuration = 90;
                    isSquad = true;
                }

                if (group == 5)
                {
                    pos[0].X = 500;
                    pos[0].Y = -582;
                    pos[0].Z = 10000;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z ;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z ;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z ;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z ;

                    activateZ = 9650;
                    moveCounter = 270;
                    moveDir = -2;
                    heightSpeed = 0.9f;
                    maxHeightDuration = 90;
                    isSquad = true;
                }

                if (group == 6)
                {
                    pos[0].X = -500;
                    pos[0].Y = -582;
                    pos[0].Z = 10800;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z ;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z ;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z ;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z ;

                    activateZ = 10450;
                    moveCounter = 270;
                    moveDir = 2;
                    heightSpeed = 0.9f;
                    maxHeightDuration = 90;
                    isSquad = true;
                }

            }

            if (level == 6)
            {
                if (group == 1)
                {
                    // Starts further left than the other layouts, with a longer first sweep of 370
                    // frames.
                    pos[0].X = -800;
                    pos[0].Y = -582;
                    pos[0].Z = 2170;

                    pos[1].X = pos[0].X + 25;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z;

                    pos[2].X = pos[0].X + 50;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z;

                    pos[3].X = pos[0].X + 75;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z;

                    pos[4].X = pos[0].X + 100;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z;

                    activateZ = 1500;
                    moveCounter = 370;
                    moveDir = 2;
                    heightSpeed = 0.5f;
                    maxHeightDuration = 120;
                    isSquad = true;
                }

            }

            // Setting launchCounter to launchDuration means the first in-range increment exceeds
            // it, so each archer waits a random 0 to 59 frames before its first arrow.
            for (int u = 0; u < 5; u++)
            {
                bested[u] = false;
                launched[u] = false;
                launchCounter[u] = launchDuration;
                range = 400;
            }

            on = true;
        }

        /// <summary>
        /// Keeps the model kit, creates the Random used for firing delays and bobbing, and starts
        /// the "Default Take" clip on both the bowmen and hawk players. It throws
        /// InvalidOperationException if either model lacks a SkinningData tag, and otherwise
        /// returns true.
        /// </summary>
        public bool load(ref modelKit m)
        {
            models = m;

            

            random = new Random();


            // The skinning data is carried in the model's Tag, and without it no AnimationPlayer
            // can be built for the mesh.
            SkinningData skinningData = models.bowmen.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Look up our animation clip, and start it playing.
            AnimationClip clip = skinningData.AnimationClips["Default Take"];

            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clip);

            SkinningData skinningDataHawk = models.hawk.Tag as SkinningData;
            if (skinningDataHawk == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Look up our animation clip, and start it playing.
            AnimationClip clipHawk = skinningDataHawk.AnimationClips["Default Take"];

            animationPlayerHawk = new AnimationPlayer(skinningDataHawk);
            animationPlayerHawk.StartClip(clipHawk);

            // Full white emissive and ambient colours make the arrow look fully lit whatever the
            // scene lighting.
            foreach (ModelMesh mesh in models.arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.EmissiveColor = Vector3.One;
                    effect.AmbientLightColor = Vector3.One;
                }
            }


           

            return true;
        }

        /// <summary>
        /// One frame of squad logic. It moves and bobs the archers, launches and advances arrows,
        /// tests the player's projectile against each archer and each arrow against the knight, and
        /// then pays the squad bonus. It does nothing until set has turned the squad on and the
        /// knight has passed activateZ.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score)
        {

            if (on)
            {
                if (knightPos.Z > activateZ)
                {
                    // Passing true advances each clip by the elapsed time, with an identity root
                    // transform.
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    animationPlayerHawk.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    for (int u = 0; u < 5; u++)
                    {
                        // All five archers share one Z that tracks the knight, so the squad stays
                        // range units ahead however fast the knight moves.
                        pos[u].Z = knightPos.Z + range;
                    }

                    range -= 0.2f;

                    // Only pos[0].X is swept, and the other four are respaced from it every frame,
                    // 30 units apart.
                    pos[1].X = pos[0].X + 30;
                    pos[2].X = pos[0].X + 60;
                    pos[3].X = pos[0].X + 90;
                    pos[4].X = pos[0].X + 120;

                    // The && chain binds tighter than ||, so this is true when range is under 75
                    // or when all five are bested. The squad then drifts left toward X=-500 at 2
                    // per frame, and it only switches off once range goes negative.
                    if (range < 75 || bested[0] && bested[1] && bested[2] && bested[3] && bested[4])
                    {
                        if (pos[0].X > -500)
                            pos[0].X -= 2;

                        if (range < 0) on = false;
                    }

                    else
                    {
                        // Trace for the first sweep: with moveCounter 270 and moveDir 2, pos[0].X
                        // moves +2 per frame for 271 frames (542 units). Then moveDir becomes -1.5
                        // for 151 frames (226.5 units).
                        moveCounter--;

                        pos[0].X += moveDir;

                        if (moveCounter < 0)
                        {
                            moveDir = -moveDir * 0.75f;
                            moveCounter = 150;
                        }

                    }

                    for (int u = 0; u < 5; u++)
                    {
                        
                        if (!bested[u])
                        {

                            if (range < 350)
                            {
                                launchCounter[u]++;

                                // Trace: after a shot at 0, the counter climbs to 121 over 121
                                // frames, resets to -r, and reaches 0 again after r more frames.
                                // Shots are therefore 121 to 180 frames apart. When r is 0, the
                                // shot fires in the same frame as the reset.
                                if (launchCounter[u] > launchDuration) launchCounter[u] = -random.Next(60);

                                if (launchCounter[u] == 0)
                                {
                                    launched[u] = true;
                                    // The arrow starts at the archer's bobbed position and is
                                    // aimed at the knight's position at that moment. The direction
                                    // is normalised and scaled to 5 units per frame, and later
                                    // knight movement is not tracked.
                                    arrowPos[u] = actualPos[u];
                                    arrowDirection[u] = knightPos -  actualPos[u];
                                    arrowDirection[u].Normalize();
                                    arrowDirection[u] *= 5;

                                    models.arrowLaunch.Play();
                                }
                            }
                        }

                        // pos[u].Z equals knightPos.Z + range, so this becomes true only once
                        // range is negative. It stops every arrow when the squad falls behind.
                        if (pos[u].Z < knightPos.Z) launched[u] = false;

                        if (launched[u])
                        {
                            arrowPos[u] += arrowDirection[u];
                        }

                        heightCounter[u]--;

                        if (heightCounter[u] < 0)
                        {
                            // A fresh random half-period is picked when the previous full cycle
                            // ends. heightCounter starts at 0 from its array initialiser, so the
                            // first active frame also picks one.
                            maxHeight[u] = random.Next(maxHeightDuration / 3, maxHeightDuration);
                            heightCounter[u] = maxHeight[u] * 2;

                        }

                        float offsetHeight = 0;
                        if (heightCounter[u] < maxHeight[u]) 
                        {
                            offsetHeight = heightCounter[u];
                        }

                        else
                        {
                            // Rising half: the offset goes 0 → maxHeight as the counter falls from
                            // 2*maxHeight to maxHeight.
                            offsetHeight = maxHeight[u] * 2 - heightCounter[u];
                        }


                        actualPos[u].X = pos[u].X;
                        // The bob offset is scaled by heightSpeed. A maxHeight of 60 with
                        // heightSpeed 0.5 gives a peak rise of 30 units.
                        actualPos[u].Y = pos[u].Y + offsetHeight*heightSpeed;
                        actualPos[u].Z = pos[u].Z;

                    }

                    // collision with life rune.

                    for (int u = 0; u < 5; u++)
                    {

                        Vector3 lineOfSight;
                        float lineOfSightLength = 0;

                        if (!bested[u])
                        {

                            // Hit test only when the archer's Z lies between projectilePos.Z and
                            // one projectileDirection step back from it. This span is empty unless
                            // projectileDirection.Z is positive.
                            if ((actualPos[u].Z < projectilePos.Z) && (actualPos[u].Z > projectilePos.Z - projectileDirection.Z))
                            {

                                // lineOfSightLength is the fraction of a step back from
                                // projectilePos that lands on the archer's Z plane. For example,
                                // with a projectile Z of 1000, a direction Z of 20 and an archer Z
                                // of 990, it is 0.5, and the point used is projectilePos minus
                                // half of projectileDirection.
                                lineOfSightLength = (projectilePos.Z - actualPos[u].Z) / projectileDirection.Z;

                                lineOfSight.X = projectilePos.X - lineOfSightLength * projectileDirection.X;
                                lineOfSight.Y = projectilePos.Y - lineOfSightLength * projectileDirection.Y;
                                lineOfSight.Z = actualPos[u].Z;


                                // Squared distance in the X–Y plane. Under 100 means within 10
                                // units, which scores 1 point.
                                float dist = (float)(Math.Pow((lineOfSight.X - actualPos[u].X), 2) + Math.Pow((lineOfSight.Y - actualPos[u].Y), 2));

                                if (dist < 100)
                                {
                                    score++;
                                    bested[u] = true;

                                    models.baddieHit.Play();
                                }

                            }
                        }

                    }

                    // arrow hits knight:

                    for (int u = 0; u < 5; u++)
                    {

                        Vector3 lineOfSight;
                        float lineOfSightLength = 0;

                        if (launched[u])
                        {

                            // arrowPos has already been advanced this frame, so arrowPos minus
                            // arrowDirection is where it was before. This is true when the
                            // knight's Z lies between the arrow's old and new Z, that is, when the
                            // arrow crossed the knight's plane moving toward negative Z.
                            if ((knightPos.Z > arrowPos[u].Z) && (knightPos.Z < arrowPos[u].Z - arrowDirection[u].Z))
                            {

                                // The fraction of this frame's step to back up so the point sits
                                // at the knight's Z. The Y target is lowered by 5.5 before
                                // comparing with knightPos.
                                lineOfSightLength = (arrowPos[u].Z - knightPos.Z) / arrowDirection[u].Z;

                                lineOfSight.X = arrowPos[u].X - lineOfSightLength * arrowDirection[u].X;
                                lineOfSight.Y = arrowPos[u].Y - 5.5f - lineOfSightLength * arrowDirection[u].Y;
                                lineOfSight.Z = knightPos.Z;

                                

                                float dist = (float)(Math.Pow((lineOfSight.X - knightPos.X), 2) + Math.Pow((lineOfSight.Y - knightPos.Y), 2));

                                // A hit lands within 12 units in X–Y (squared distance 144) and
                                // costs 1 health.
                                if (dist < 12*12)
                                {
                                    health -= 1;

                                    playHit = true;
                                }

                            }
                        }

                    }

                

                        if (isSquad)
                        {
                            // Checked inside the activation branch, so the bonus can only be paid
                            // while the knight is past activateZ.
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
        /// Draws each unbested bowman and every slot's hawk at actualPos, then any arrows in
        /// flight. All of them use a 45-degree projection from 1 to farPlaneDist.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            if (on)
            {
                Matrix[] skins = animationPlayer.GetSkinTransforms();
                Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.PiOver4, aspectRatio, 1.0f, farPlaneDist);


                Matrix[] skinsHawk = animationPlayerHawk.GetSkinTransforms();
                for (int u = 0; u < 5; u++)
                {

                    if (!bested[u])
                    {
                        // The skinned effect is given no world matrix, so the per-archer world
                        // transform is folded into the matrix passed as View.
                        Matrix view = Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateTranslation(actualPos[u]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);

                        foreach (ModelMesh mesh in models.bowmen.Meshes)
                        {
                            foreach (SkinnedEffect effect in mesh.Effects)
                            {
                                effect.SetBoneTransforms(skins);
                                effect.View = view;
                                effect.Projection = projectionMatrix;
                            }
                            mesh.Draw();
                        }
                    }


                    // The offset is applied before the 180° Z rotation, so (0,-7,14) ends up as
                    // (0,7,14) relative to the archer. The hawk is drawn whether or not the archer
                    // in that slot is bested.
                    Matrix viewB = Matrix.CreateTranslation(new Vector3(0, -7, 14))*Matrix.CreateRotationZ(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(actualPos[u]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);

                    // Render the skinned mesh.
                    foreach (ModelMesh mesh in models.hawk.Meshes)
                    {
                        foreach (SkinnedEffect effect in mesh.Effects)
                        {
                            effect.SetBoneTransforms(skinsHawk);
                            effect.View = viewB;
                            effect.Projection = projectionMatrix;
                        }
                        mesh.Draw();
                    }
                }

                // Absolute bone transforms are computed once and reused for all five arrows.
                Matrix[] transforms = new Matrix[models.arrow.Bones.Count];
                models.arrow.CopyAbsoluteBoneTransformsTo(transforms);

                for (int u = 0; u < 5; u++)
                {
                    if (launched[u])
                    {

                        foreach (ModelMesh mesh in models.arrow.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                // Scaled to half size and placed at arrowPos with no rotation, so
                                // the arrow keeps its model orientation whatever its flight
                                // direction.
                                effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.0f / 2) * Matrix.CreateTranslation(arrowPos[u]);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1, farPlaneDist);
                            }
                            mesh.Draw();
                        }

                    }
                }

            }
        }
    }


    /// <summary>
    /// Five semi-transparent riders drawn with a static model. They approach the knight along Z,
    /// strike once when close, and can be knocked out by the projectile.
    /// </summary>
    public class GhostRiders : Microsoft.Xna.Framework.GameComponent
    {

        bool on = false;

        public Vector3[] pos = new Vector3[5];

        public float[] rot = new float[5];
        /// <summary>
        /// Per-rider opacity. It starts at 0 and rises by 0.002 per frame while approaching, capped
        /// at 0.7, which it reaches after 350 frames.
        /// </summary>
        public float[] alphas = new float[5];

        public bool[] bested = new bool[5];
        /// <summary>
        /// Each rider gets a single strike attempt, whether it hits or misses.
        /// </summary>
        public bool[] hasStruck = new bool[5];

        bool isSquad;

        int level, group;

        Random random;

        modelKit models;
        public float farPlaneDist;

        public bool playHit = false;
        /// <summary>
        /// The Z spacing unit between riders. Riders sit at 0, 1, 2, 2.5 and 3 increments behind
        /// pos[0].
        /// </summary>
        float increment = 100;

        public GhostRiders(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Lays out the five riders for level 4 groups 1 to 3 with X offsets of 0, -180, +100, -100
        /// and +180. For example, group 1 gets Z values of 2920, 3020, 3120, 3170 and 3220. Level
        /// 14 instead uses group as a Z base with narrower X offsets. Every call, whatever the
        /// level, resets the per-rider state and turns the squad on.
        /// </summary>
        public void set(int l, int g)
        {
            level = l; group = g;

            if (level == 4)
            {
                if (group == 1)
                {
                    pos[0].X = 0;
                    pos[0].Y = -477;
                    pos[0].Z = 2920;

                    pos[1].X = pos[0].X - 180;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + increment;

                    pos[2].X = pos[0].X + 100;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + increment * 2;

                    pos[3].X = pos[0].X - 100;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + increment * 2.5f;

                    pos[4].X = pos[0].X + 180;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + increment * 3;
                }

                if (group == 2)
                {
                    pos[0].X = 0;
                    pos[0].Y = -477;
                    pos[0].Z = 5200;

                    pos[1].X = pos[0].X - 180;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + increment;

                    pos[2].X = pos[0].X + 100;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + increment * 2;

                    pos[3].X = pos[0].X - 100;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + increment * 2.5f;

                    pos[4].X = pos[0].X + 180;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + increment * 3;
                }

                if (group == 3)
                {
                    pos[0].X = 0;
                    pos[0].Y = -477;
                    pos[0].Z = 6550;

                    pos[1].X = pos[0].X - 180;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + increment;

                    pos[2].X = pos[0].X + 100;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + increment * 2;

                    pos[3].X = pos[0].X - 100;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + increment * 2.5f;

                    pos[4].X = pos[0].X + 180;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + increment * 3;
                }



            }

            if (level == 14)
            {

                pos[0].X = 0;
                pos[0].Y = -477;
                // Here group is used as a Z value, so a group of 2000 puts the riders at Z 2150
                // through 2450.
                pos[0].Z = group + 150;

                pos[1].X = pos[0].X - 100;
                pos[1].Y = pos[0].Y;
                pos[1].Z = pos[0].Z + increment;

                pos[2].X = pos[0].X + 50;
                pos[2].Y = pos[0].Y;
                pos[2].Z = pos[0].Z + increment * 2;

                pos[3].X = pos[0].X - 50;
                pos[3].Y = pos[0].Y;
                pos[3].Z = pos[0].Z + increment * 2.5f;

                pos[4].X = pos[0].X + 100;
                pos[4].Y = pos[0].Y;
                pos[4].Z = pos[0].Z + increment * 3;

            }

            isSquad = true;

            for (int u = 0; u < 5; u++)
            {
                bested[u] = false;
                hasStruck[u] = false;
                alphas[u] = 0;
            }

            on = true;

        }

        /// <summary>
        /// Stores the model kit and creates a Random, and always returns true.
        /// </summary>
        public bool load(ref modelKit m)
        {
            models = m;

            random = new Random();

                    return true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// One frame of rider logic. Riders near the knight close in and strike, every rider is
        /// tested against the player's projectile, and then the squad bonus is checked. It does
        /// nothing while off.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score)
        {

            
            if (on)
            {

                // Turns the squad off once the knight is 20 past pos[4], the rider with the
                // largest starting Z in both layouts. The rest of this frame still runs.
                if (knightPos.Z > pos[4].Z + 20) on = false;

                for (int u = 0; u < 5; u++)
                {
                    if (!bested[u])
                    {


                        // A rider only acts from 10 units behind the knight to farPlaneDist ahead
                        // of it.
                        if (pos[u].Z > knightPos.Z - 10 && pos[u].Z < knightPos.Z + farPlaneDist)
                        {

                            if (pos[u].Z > knightPos.Z + 20)
                            {
                                // Within 500 units ahead, the rider fades in, moves 0.8 per frame
                                // toward the knight in Z, and steers 0.7 per frame in X. It stops
                                // steering once its X is between knightPos.X and knightPos.X + 6.
                                if (pos[u].Z < knightPos.Z + 500)
                                {
                                    alphas[u] += 0.002f;

                                    if (alphas[u] > 0.7f) alphas[u] = 0.7f;

                                    pos[u].Z -= 0.8f;

                                    if (pos[u].X > knightPos.X + 6) pos[u].X -= 0.7f;
                                    if (pos[u].X < knightPos.X) pos[u].X += 0.7f;

                                }



                            }

                            else
                            {
                                // Reached when the rider is within 20 ahead of or 10 behind the
                                // knight. It strikes once, and the hit lands only if the X gap is
                                // under 10 units (squared under 100), costing 8 health.
                                if (!hasStruck[u])
                                {
                                    hasStruck[u] = true;

                                    if (Math.Pow((pos[u].X - knightPos.X), 2) < 100)
                                    {
                                        models.swordHit.Play();
                                        playHit = true;
                                        health -= 8;
                                    }

                                }


                            }

                        }

                    }
                }

                // collision with life rune.

                for (int u = 0; u < 5; u++)
                {

                    Vector3 lineOfSight;
                    float lineOfSightLength = 0;

                    if (!bested[u])
                    {

                        // Same swept test as the archers: the rider's Z must lie within the last
                        // projectileDirection step. This runs for every unbested rider, including
                        // ones outside the active window.
                        if ((pos[u].Z < projectilePos.Z) && (pos[u].Z > projectilePos.Z-projectileDirection.Z))
                        {

                            lineOfSightLength = (projectilePos.Z - pos[u].Z)/projectileDirection.Z;

                            lineOfSight.X = projectilePos.X - lineOfSightLength * projectileDirection.X;
                            lineOfSight.Y = projectilePos.Y - lineOfSightLength * projectileDirection.Y;
                            lineOfSight.Z = pos[u].Z;

                            
                            float dist = (float)(Math.Pow((lineOfSight.X - pos[u].X), 2) + Math.Pow((lineOfSight.Y - pos[u].Y), 2));

                            // A squared X–Y distance under 80 (about 8.9 units) bests the rider
                            // for 2 points.
                            if (dist < 80)
                            {
                                score += 2;
                                bested[u] = true;
                                models.baddieHit.Play();
                            }

                        }
                    }
                        
                }


                if (isSquad)
                {
                    if (bested[4] && bested[3] && bested[2] && bested[1] && bested[0])
                    {
                        score += 5;
                        models.squadKill.Play();
                        isSquad = false;
                    }

                }

                
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws each unbested rider with its own alpha, then switches alpha blending back off
        /// afterwards.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {

            if (on)
            {

                Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                // Draw the model.
                Matrix[] transforms = new Matrix[models.notAnimated.Bones.Count];
                models.notAnimated.CopyAbsoluteBoneTransformsTo(transforms);

                for (int u = 0; u < 5; u++)
                {


                    if (!bested[u])
                    {
                        foreach (ModelMesh mesh in models.notAnimated.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Alpha = alphas[u];
                                // Each rider is scaled up by 2, lowered by 5 units and placed at
                                // pos[u].
                                effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(2) * Matrix.CreateTranslation(new Vector3(0, -5, 0))* Matrix.CreateTranslation(pos[u]);
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1, farPlaneDist);
                            }
                            mesh.Draw();
                        }
                    }

                }

                Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            }
        }
    }
}
