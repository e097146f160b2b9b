/*
 * Runs a squad of five animated bowmen for one stretch of a level: it places them, has each fire
 * arrows at the knight, scores the player's projectile hits on them and draws bowmen and arrows.
 * set fixes the five positions for a level and group and turns the component on. load takes the
 * shared model kit and starts one animation shared by all five. load must run before the first
 * Update or draw after set, since both use the animation player and models. The per-bowman arrays
 * run in parallel over indices 0 to 4, so pos[i], launched[i], bested[i], launchCounter[i],
 * arrowPos[i] and arrowDirection[i] all describe bowman i, and Update reports results through its
 * ref health and score and the playHit flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// Its Update is an overload with extra parameters rather than an override, so that logic runs
    /// only when the owner calls it directly.
    /// </summary>
    public class Bowmen : Microsoft.Xna.Framework.GameComponent
    {
        
        /// <summary>
        /// A single player drives every bowman's pose, so all five show the same frame of the clip.
        /// </summary>
        AnimationPlayer animationPlayer;
        public Vector3[] pos = new Vector3[5];
        public float[] rot = new float[5];
        Vector3[] arrowRotVect = new Vector3[5];
        float[] arrowRotAngs = new float[5];
        private Vector3 forward = new Vector3(0, 0, -1);
        /// <summary>
        /// on gates Update and draw; set turns it on and Update turns it off once the knight is
        /// past the group. isSquad marks the five-kill bonus as still unpaid.
        /// </summary>
        bool on = false, isSquad;
        int level, group;
        /// <summary>
        /// True while bowman i has an arrow in flight; it decides whether that arrow is moved,
        /// drawn and tested against the knight.
        /// </summary>
        public bool[] launched = new bool[5];
        /// <summary>
        /// A bested bowman stops firing and is no longer drawn or hit-tested, but an arrow he
        /// already fired keeps flying.
        /// </summary>
        public bool[] bested = new bool[5];
        /// <summary>
        /// Counts updates toward the next shot; a shot fires only on the update the counter is
        /// exactly 0.
        /// </summary>
        int[] launchCounter = new int[5];
        /// <summary>
        /// Top of the fire cycle: a counter that passes it is reset to a random negative delay,
        /// giving 121 to 180 in-range updates between shots.
        /// </summary>
        int launchDuration = 120;
        public Vector3[] arrowPos = new Vector3[5];
        /// <summary>
        /// Per-update arrow step, a unit vector scaled to length 5.
        /// </summary>
        public Vector3[] arrowDirection = new Vector3[5];
        Random random;
        modelKit models;
        /// <summary>
        /// Far clip distance for both projections in draw; it must be set above the near distance
        /// of 1 before drawing.
        /// </summary>
        public float farPlaneDist;
        /// <summary>
        /// Raised when an arrow strikes the knight; nothing in this class clears it.
        /// </summary>
        public bool playHit = false;

        public Bowmen(Game game) : base(game)
        {
        }

        /// <summary>
        /// Picks hard-coded positions for the five bowmen from the level (1 to 6) and the group
        /// within it, then resets their combat state and turns the component on. A pair with no
        /// branch leaves pos and isSquad unchanged.
        /// </summary>
        public void set(int l,int g)
        {
            level = l; group = g;

            if (level == 1)
            {
                if (group == 1)
                {
                    pos[0].X = -108; pos[0].Y = -350; pos[0].Z = 1361; 
                    pos[1].X = -61; pos[1].Y = -352; pos[1].Z = 1373;
                    pos[2].X = 189; pos[2].Y = -312; pos[2].Z = 1859; 
                    pos[3].X = -216; pos[3].Y = -257; pos[3].Z = 1940; 
                    pos[4].X = -102; pos[4].Y = -266; pos[4].Z = 1993; 
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = 2; pos[0].Y = -395; pos[0].Z = 4237;
                    pos[1].X = -46; pos[1].Y = -404; pos[1].Z = 4230;
                    pos[2].X = -87; pos[2].Y = -412; pos[2].Z = 4224; 
                    pos[3].X = -134; pos[3].Y = -422; pos[3].Z = 4217; 
                    pos[4].X = 49; pos[4].Y = -387; pos[4].Z = 4244; 
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 87; pos[0].Y = -298; pos[0].Z = 5754;
                    pos[1].X = -78; pos[1].Y = -311; pos[1].Z = 5872;
                    pos[2].X = -33; pos[2].Y = -310; pos[2].Z = 5952; 
                    pos[3].X = 24; pos[3].Y = -305; pos[3].Z = 5949; 
                    pos[4].X = 4; pos[4].Y = -307; pos[4].Z = 6021; 
                    isSquad = true;
                }
            }
            if (level == 2)
            {
                if (group == 1)
                {
                    pos[0].X = -51; pos[0].Y = -526; pos[0].Z = 1723;
                    pos[1].X = -32; pos[1].Y = -512; pos[1].Z = 1753;
                    pos[2].X = 7; pos[2].Y = -527; pos[2].Z = 1715; 
                    pos[3].X = -68; pos[3].Y = -539; pos[3].Z = 1697; 
                    pos[4].X = -58; pos[4].Y = -516; pos[4].Z = 1748; 
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -250; pos[0].Y = -582; pos[0].Z = 2680;
                    // Formation groups place bowman 0 and offset the rest from it; here each next
                    // bowman is 15 further in X and 10 further in Z, so bowman 4 ends at (-190,
                    // -582, 2720) before the lift below.
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y; pos[1].Z = pos[0].Z + 10; 
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = -213; pos[0].Y = -577; pos[0].Z = 6119;
                    pos[1].X = -75; pos[1].Y = -549; pos[1].Z = 6239;
                    pos[2].X = -261; pos[2].Y = -526; pos[2].Z = 6158;
                    pos[3].X = -208; pos[3].Y = -550; pos[3].Z = 6467;
                    pos[4].X = -268; pos[4].Y = -521; pos[4].Z = 6480;
                    isSquad = true;
                }
            }
            if (level == 3)
            {
                if (group == 1)
                {
                    pos[0].X = -150; pos[0].Y = -384; pos[0].Z = 1400;
                    pos[1].X = pos[0].X + 70; pos[1].Y = -401; pos[1].Z = pos[0].Z + 10; 
                    pos[2].X = pos[0].X + 40; pos[2].Y = -391; pos[2].Z = pos[0].Z + 15;
                    pos[3].X = pos[0].X - 70; pos[3].Y = -375; pos[3].Z = pos[0].Z + 20;
                    pos[4].X = pos[0].X - 40; pos[4].Y = -375; pos[4].Z = pos[0].Z + 25;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -161; pos[0].Y = -428; pos[0].Z = 4190;
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y + 1; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y + 1; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y - 2; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y - 4; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = -63; pos[0].Y = -339; pos[0].Z = 7162;
                    pos[1].X = -155; pos[1].Y = -339; pos[1].Z = 7162;
                    pos[2].X = -125; pos[2].Y = -349; pos[2].Z = 7794; 
                    pos[3].X = -64; pos[3].Y = -359; pos[3].Z = 7815; 
                    pos[4].X = 36; pos[4].Y = -356; pos[4].Z = 7869;
                    isSquad = true;
                }
            

            } 
            if (level == 4)
            {
                if (group == 1)
                {
                    pos[0].X = -167; pos[0].Y = -348; pos[0].Z = 1151;
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y - 1; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y - 1; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y - 1; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y - 2; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -98; pos[0].Y = -304; pos[0].Z = 1804;
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y + 1; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y + 1; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y + 1; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y + 2; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 161; pos[0].Y = -388; pos[0].Z = 4045;
                    pos[1].X = 123; pos[1].Y = -392; pos[1].Z = 4093;
                    pos[2].X = -104; pos[2].Y = -446; pos[2].Z = 4039; 
                    pos[3].X = -89; pos[3].Y = -436; pos[3].Z = 4085;
                    pos[4].X = -61; pos[4].Y = -427; pos[4].Z = 4105;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = 234; pos[0].Y = -315; pos[0].Z = 4789;
                    pos[1].X = pos[0].X - 15; pos[1].Y = pos[0].Y + 2; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X - 30; pos[2].Y = pos[0].Y + 5; pos[2].Z = pos[0].Z + 20; 
                    pos[3].X = pos[0].X - 45; pos[3].Y = pos[0].Y + 7; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X - 60; pos[4].Y = pos[0].Y + 9; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 5)
                {
                    pos[0].X = 153; pos[0].Y = -277; pos[0].Z = 6709;
                    pos[1].X = pos[0].X - 15; pos[1].Y = pos[0].Y; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X - 30; pos[2].Y = pos[0].Y; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X - 45; pos[3].Y = pos[0].Y; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X - 60; pos[4].Y = pos[0].Y; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 6)
                {
                    pos[0].X = -63; pos[0].Y = -313; pos[0].Z = 6022;
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y + 1.5f; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y + 3; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y + 5; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y + 6; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
            }
            if (level == 5)
            {
                if (group == 1)
                {
                    pos[0].X = 177; pos[0].Y = -530; pos[0].Z = 4310;
                    pos[1].X = pos[0].X + 15; pos[1].Y = pos[0].Y + 2; pos[1].Z = pos[0].Z + 5;
                    pos[2].X = pos[0].X + 30; pos[2].Y = pos[0].Y + 4; pos[2].Z = pos[0].Z + 10;
                    pos[3].X = pos[0].X + 45; pos[3].Y = pos[0].Y + 6; pos[3].Z = pos[0].Z + 15;
                    pos[4].X = pos[0].X + 60; pos[4].Y = pos[0].Y + 8; pos[4].Z = pos[0].Z + 20;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -73; pos[0].Y = -484; pos[0].Z = 9186;
                    pos[1].X = 128; pos[1].Y = -525; pos[1].Z = 8996;
                    pos[2].X = -109; pos[2].Y = -524; pos[2].Z = 9273; 
                    pos[3].X = -23; pos[3].Y = -515; pos[3].Z = 9455; 
                    pos[4].X = 62; pos[4].Y = -555; pos[4].Z = 9567; 
                    isSquad = true;
                }
                 
            }
            if (level == 6)
            {
                if (group == 1)
                {
                    pos[0].X = 28; pos[0].Y = -412; pos[0].Z = 1774; 
                    pos[1].X = pos[0].X - 15; pos[1].Y = pos[0].Y - 1; pos[1].Z = pos[0].Z + 1;
                    pos[2].X = pos[0].X - 30; pos[2].Y = pos[0].Y - 2; pos[2].Z = pos[0].Z + 2;
                    pos[3].X = pos[0].X - 45; pos[3].Y = pos[0].Y - 3; pos[3].Z = pos[0].Z + 3;
                    pos[4].X = pos[0].X - 60; pos[4].Y = pos[0].Y - 4; pos[4].Z = pos[0].Z + 4;
                    isSquad = true;
                
                }
                if (group == 2)
                {
                    pos[0].X = 181; pos[0].Y = -440; pos[0].Z = 3167; 
                    pos[1].X = pos[0].X - 15; pos[1].Y = pos[0].Y + 1; pos[1].Z = pos[0].Z + 10;
                    pos[2].X = pos[0].X - 30; pos[2].Y = pos[0].Y + 1.5f; pos[2].Z = pos[0].Z + 20;
                    pos[3].X = pos[0].X - 45; pos[3].Y = pos[0].Y + 2; pos[3].Z = pos[0].Z + 30;
                    pos[4].X = pos[0].X - 60; pos[4].Y = pos[0].Y + 2; pos[4].Z = pos[0].Z + 40;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 75; pos[0].Y = -417; pos[0].Z = 4444;
                    pos[1].X = pos[0].X - 15; pos[1].Y = pos[0].Y; pos[1].Z = pos[0].Z;
                    pos[2].X = pos[0].X - 30; pos[2].Y = pos[0].Y; pos[2].Z = pos[0].Z;
                    pos[3].X = pos[0].X - 45; pos[3].Y = pos[0].Y; pos[3].Z = pos[0].Z;
                    pos[4].X = pos[0].X - 60; pos[4].Y = pos[0].Y; pos[4].Z = pos[0].Z;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = -104; pos[0].Y = -425; pos[0].Z = 6519;
                    pos[1].X = -62; pos[1].Y = -422; pos[1].Z = 6512;
                    pos[2].X = 7; pos[2].Y = -420; pos[2].Z = 6528;
                    pos[3].X = -13; pos[3].Y = -421; pos[3].Z = 6568;
                    pos[4].X = -80; pos[4].Y = -424; pos[4].Z = 6568;
                    isSquad = true;
                }
                if (group == 5)
                {
                    pos[0].X = 234; pos[0].Y = -389; pos[0].Z = 6836; 
                    pos[1].X = 195; pos[1].Y = -395; pos[1].Z = 6853;
                    pos[2].X = 162; pos[2].Y = -398; pos[2].Z = 6887;
                    pos[3].X = 204; pos[3].Y = -385; pos[3].Z = 6912;
                    pos[4].X = 249; pos[4].Y = -371; pos[4].Z = 6908;
                    isSquad = true;
                }
            }

            // Runs on every call, matched pair or not, so a reused component starts each group
            // with no kills and no arrows.
            for (int i = 0; i < 5; i++) 
            {
                // Lifts each bowman 5.5 in Y; the knight hit test subtracts the same 5.5 because
                // arrows start from these lifted positions.
                pos[i].Y += 5.5f;
                bested[i] = false;
                launched[i] = false;
                // Starting at launchDuration makes the first in-range update overflow the counter,
                // so the first shot comes after a random 0 to 59 update delay rather than a full
                // cycle.
                launchCounter[i] = launchDuration;
            }
            
            on = true;
        }

        /// <summary>
        /// Stores the shared model kit, starts the bowmen's animation and lights the arrow model.
        /// Throws InvalidOperationException if the bowmen model has no SkinningData tag; otherwise
        /// it always returns true.
        /// </summary>
        public bool load(ref modelKit m)
        {
            models = m;
            // Start the animations

            random = new Random();

            SkinningData skinningData = models.bowmenModel.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            // The clip is looked up by this exact name, so the bowmen model has to carry a take
            // called "Default Take".
            AnimationClip clip = skinningData.AnimationClips["Default Take"];

            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clip);

            // The typed foreach casts each effect, so every arrow mesh part has to use BasicEffect
            // or the loop throws InvalidCastException.
            foreach (ModelMesh mesh in models.arrow.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {
                    //  Set Lighting Effect 
                    be.EnableDefaultLighting();
                    // White emissive and ambient light wash the arrow out to near full brightness
                    // from every side.
                    be.EmissiveColor = Vector3.One;
                    be.AmbientLightColor = Vector3.One;
                }
            }


            return true;
        }

        public override void Initialize()
        {

            base.Initialize();
        }




        /// <summary>
        /// Advances the bowmen one frame: animation, firing, arrow flight, projectile hits on
        /// bowmen, arrow hits on the knight and the squad bonus, in that order. projectileDirection
        /// is treated as the projectile's movement over this update, since the bowman hit test
        /// checks whether a Z plane was crossed between projectilePos minus that step and
        /// projectilePos.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score)
        {

            if (on)
            {

                // Uses bowman 4's Z as the end of the group; this update still finishes, and draw
                // and later updates skip everything once on is false.
                if (knightPos.Z > pos[4].Z + 20) on = false;

                // Advances the shared clip by the elapsed time; true makes that time relative to
                // the current clip position.
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                // Update Arrows
                for (int i = 0; i < 5; i++)
                {
                    if (!bested[i])
                    {
                        // A bowman only counts toward a shot while he stands 100 to 800 units
                        // ahead of the knight in Z; for example a bowman at Z 1400 fires while the
                        // knight is between Z 600 and 1300.
                        if ((pos[i].Z > knightPos.Z + 100) && (pos[i].Z < knightPos.Z + 800))
                        {
                            launchCounter[i]++;

                            // random.Next(60) gives 0 to 59, so the new delay is 0 to -59 and a 0
                            // fires on this same update.
                            if (launchCounter[i] > launchDuration)
                                launchCounter[i] = -random.Next(60);

                            if (launchCounter[i] == 0)
                            {
                                launched[i] = true;
                                arrowPos[i] = pos[i];
                                // Aimed at where the knight is now, so the arrow flies in a
                                // straight line and does not track him.
                                arrowDirection[i] = knightPos - pos[i];
                                arrowDirection[i].Normalize();
                                arrowDirection[i] *= 5; // raise speed of projectile

                                models.arrowLaunch.Play();
                            }
                        }
                    }

                    // Once the knight has passed a bowman that bowman's arrow disappears, even in
                    // mid-flight.
                    if (pos[i].Z < knightPos.Z)
                        launched[i] = false;

                    // A new shot overwrites arrowPos and arrowDirection, so each bowman has at
                    // most one arrow in flight.
                    if (launched[i])
                    {
                        arrowPos[i] += arrowDirection[i];
                    }
                }

                    // detect collision
                    for (int i = 0; i < 5; i++)
                    {
                        if (!bested[i])
                        {
                            // True only when the projectile crossed this bowman's Z plane during
                            // this step while moving toward +Z; for a zero or negative step Z the
                            // range is empty, which also keeps the division below from dividing by
                            // zero.
                            if ((pos[i].Z < projectilePos.Z) && (pos[i].Z > projectilePos.Z - projectileDirection.Z))
                            {
                                // Fraction of the step taken after the crossing, between 0 and 1;
                                // projectile Z 1005, step Z 10 and bowman Z 1000 give 0.5, so X
                                // and Y are taken back half a step.
                                float projPortion = (projectilePos.Z - pos[i].Z) / projectileDirection.Z;
                                Vector3 sPos;
                                sPos.X = projectilePos.X - (projPortion * projectileDirection.X);
                                sPos.Y = projectilePos.Y - (projPortion * projectileDirection.Y);
                                sPos.Z = pos[i].Z;

                                // Squared XY distance at the crossing; under 100 means the
                                // projectile passed within 10 units of the bowman's position.
                                float sDist = (float)(Math.Pow(sPos.X - pos[i].X, 2) + Math.Pow(sPos.Y - pos[i].Y, 2));

                                if (sDist < 100)
                                {
                                    score += 1;
                                    bested[i] = true;
                                    models.baddieHit.Play();
                                }
                            }
                        }
                    }
                
                // detect Knight Collision
                    for (int i = 0; i < 5; i++)
                    {
                        if (launched[i])
                        {
                            // Mirror of the projectile test for an arrow heading toward -Z: true
                            // when it passed the knight's Z plane this step, and never true for a
                            // non-negative step Z.
                            if ((knightPos.Z > arrowPos[i].Z) && (knightPos.Z < arrowPos[i].Z - arrowDirection[i].Z))
                            {
                                // Both Zs are negative, so the fraction is positive. Taking it
                                // from the current position walks X and Y back to where the
                                // arrow crossed the knight's plane.
                                float projPortion = (arrowPos[i].Z - knightPos.Z) / arrowDirection[i].Z;
                                Vector3 sPos;
                                sPos.X = arrowPos[i].X - (projPortion * arrowDirection[i].X);
                                // Subtracting 5.5 removes the lift that set added to the launch
                                // point before comparing with the knight's position.
                                sPos.Y = arrowPos[i].Y - 5.5f - (projPortion * arrowDirection[i].Y);
                                sPos.Z = knightPos.Z;

                                float sDist = (float)(Math.Pow(sPos.X - knightPos.X, 2) + Math.Pow(sPos.Y - knightPos.Y, 2));

                                // 144 is 12 squared, so the knight's hit radius is 12 against a
                                // bowman's 10.
                                if (sDist < 144)
                                {
                                    health -= 1;
                                    // The arrow is not removed on a hit; it stays launched and
                                    // keeps flying and being drawn.
                                    playHit = true;
                                }
                            }
                        }
                    }                
                //Check squad
                if (isSquad)
                {
                    // The squad bonus is paid once, because isSquad is cleared right after.
                    if ((bested[4]) && (bested[3]) && (bested[2]) && (bested[1]) && (bested[0]))
                    {
                        // Paid on top of the 1 point per bowman, so clearing a whole squad yields
                        // 10.
                        score += 5;
                        models.squadKill.Play();
                        isSquad = false;
                    }
                }
            }

            // Runs even while the component is off.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws every standing bowman in the shared animated pose and every launched arrow, using
        /// a 45 degree field of view from 1 to farPlaneDist. Draws nothing while on is false.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            if (on)
            {

                
                Matrix[] bones = animationPlayer.GetSkinTransforms();
                Matrix projection2 =
                Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio,
                                                    1.0f, farPlaneDist);
                

                for (int i = 0; i < 5; i++)
                {
                    if (!bested[i])
                    {
                        // Row-vector order: the model is turned a quarter turn about X, moved to
                        // pos[i], then viewed from the camera. The whole product is assigned to
                        // the effect's View, with Projection set beside it.
                        Matrix world = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateTranslation(pos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        // Render the skinned mesh.
                        foreach (ModelMesh mesh in models.bowmenModel.Meshes)
                        {
                            foreach (SkinnedEffect effect in mesh.Effects)
                            {
                                effect.SetBoneTransforms(bones);
                                effect.View = world;
                                effect.Projection = projection2;
                            }
                            mesh.Draw();
                        }
                    }


                   
              
                }

                
                // Bone transforms are fetched once and reused for every arrow.
                Matrix[] arrowTransforms = new Matrix[models.arrow.Bones.Count];
                models.arrow.CopyAbsoluteBoneTransformsTo(arrowTransforms);

                for (int i = 0; i < 5; i++)
                {
                    if (launched[i])
                    {
                        foreach (ModelMesh mesh in models.arrow.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                // Arrows are scaled to half size and placed at their position
                                // without rotation, so they keep the model's rest orientation
                                // whichever way they fly.
                                Matrix world = arrowTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(arrowPos[i]);
                                effect.World = world;
                                effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                                effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                                            aspectRatio, 1, farPlaneDist);
                            }
                            mesh.Draw();
                        }
                    }
                }
            }
        }

    }
}
