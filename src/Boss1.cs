/*
 * An airship boss fight driven by the integer state machine in `state`, run in three rounds of
 * setup, fly-in, hover and climb before a victory and fly-away. load must run first, since it
 * creates the animation players, assets and base position. The caller then drives Update and draw
 * each frame. Update moves shipPos, drifts bossBasePos sideways and tests the caller's projectile
 * against whichever parts are still up, charging bossHealth and score by reference. draw reads
 * shipPos, propRot and the four part flags that Update keeps.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// The boss logic runs only through the seven-argument Update overload, which the caller must
    /// invoke; the GameTime-only Update inherited from GameComponent is not overridden.
    /// </summary>
    public class Boss1 : GameComponent
    {
        Model Airship;
        Model peddler;
        Model prop;
        SoundEffect shieldHit;
        SoundEffect victory;

        /// <summary>
        /// Start of the fly-in relative to the hover point, scaled by offsetCounter/350.
        /// offsetCounter is also reused as the frame counter for the climb and fly-away states.
        /// </summary>
        Vector3 initialOffset = new Vector3(-10, 100, -100);
        int offsetCounter = 350;

        public Vector3 bossBasePos;
        public Vector3 shipPos;
        /// <summary>
        /// Sway timing in frames: swayDirection is added to bossBasePos.X every hover frame and
        /// flips sign after maxSway + 1 frames.
        /// </summary>
        int maxSway = 240;
        int swayCounter;
        float swayDirection;

        float propRot = 0;
        int thrustCounter = 0;
        bool thrustUp = true;

        bool leftProp;
        bool rightProp;
        bool leftPeddler;
        bool rightPeddler;

        /// <summary>
        /// Part offsets are subtracted from shipPos, not added, in both hit tests and drawing, so
        /// the left prop sits at shipPos + (20, -4, -5).
        /// </summary>
        Vector3 leftPropPos = new Vector3(-20, 4, 5);
        Vector3 rightPropPos = new Vector3(20, 4, 5);
        Vector3 leftPeddlerPos = new Vector3(-19, -3, -12);
        Vector3 rightPeddlerPos = new Vector3(19, -3, -12);

        public int state;
        // 0, 4, 8: Initialize
        // 1, 5, 9: fly in
        // 2, 6, 10: hover + destroy props, then peddlers
        // 3, 7: fly up
        // 11: victory
        // 12: fly away

        Random random;

        private AnimationPlayer animationPlayerShip;
        private AnimationPlayer animationPlayerPeddler;

        public float farPlaneDist;

        /// <summary>
        /// Trivial; assets and animation are set up in load, not here.
        /// </summary>
        public Boss1(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Must be called before Update or draw. It throws InvalidOperationException if the ship or
        /// peddler model lacks SkinningData or has no "Default Take" clip, and it returns true when
        /// it returns at all.
        /// </summary>
        public bool load()
        {
            Airship = Game.Content.Load<Model>("Models\\Bosses\\boss1AirShip");
            peddler = Game.Content.Load<Model>("Models\\Characters\\peddler2");
            prop = Game.Content.Load<Model>("Models\\Bosses\\boss1prop");

            // Only the prop gets lighting set here, because it is drawn with BasicEffect; the ship
            // and peddler meshes are drawn as SkinnedEffect.
            foreach (ModelMesh mesh in prop.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                }
            }

            // Look up our custom skinning information.
            SkinningData skinningDataShip = Airship.Tag as SkinningData;

            if (skinningDataShip == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            AnimationClip clipShip = skinningDataShip.AnimationClips["Default Take"];
            animationPlayerShip = new AnimationPlayer(skinningDataShip);
            animationPlayerShip.StartClip(clipShip);

            SkinningData skinningDataPeddler = peddler.Tag as SkinningData;
            

            if (skinningDataPeddler == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            AnimationClip clipPeddler = skinningDataPeddler.AnimationClips["Default Take"];
            animationPlayerPeddler = new AnimationPlayer(skinningDataPeddler);
            animationPlayerPeddler.StartClip(clipPeddler);

            shieldHit = Game.Content.Load<SoundEffect>("sounds\\swordHit");
            victory = Game.Content.Load<SoundEffect>("sounds\\redGoal");

            // The boss hovers around this point; its X keeps drifting through the sway in later
            // rounds, since setup never resets it.
            bossBasePos = new Vector3(0, 0, 1000);

            random = new Random();

            return(true);
        }

        /// <summary>
        /// Puts the fight back at state 0 with full parts. It also gives swayDirection its starting
        /// value of .2, and without that the hover has no sideways drift.
        /// </summary>
        public void reset()
        {
            offsetCounter = 0;
            state = 0;

            swayCounter = maxSway / 2;
            swayDirection = .2f;

            leftProp = true;
            rightProp = true;
            leftPeddler = true;
            rightPeddler = true;
        }

        /// <summary>
        /// Every frame advances both animations and the prop spin, then runs the branch for the
        /// current state. The state checks are separate ifs, so a branch that increments state lets
        /// the next one run in the same frame; for example, state 0 becomes 1 and the first fly-in
        /// step happens at once.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score, ref int bossHealth)
        {
            animationPlayerShip.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            animationPlayerPeddler.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

            // .05 rad per frame wraps after about 126 frames for a full turn.
            propRot += .05f;

            if (propRot > Math.PI * 2)
                propRot -= (float)(Math.PI * 2);

            // States 0, 4 and 8 start a round: the ship is placed 20 above the base, all four
            // parts are restored and the fly-in counter is set to 350.
            if (state == 0 || state == 4 || state == 8)
            {
                // Setup the ship
                shipPos = bossBasePos;
                shipPos.Y += 20;
                swayCounter = maxSway / 2;

                leftProp = true;
                rightProp = true;
                leftPeddler = true;
                rightPeddler = true;

                offsetCounter = 350;
                state++;
            }
            // Linear approach to the hover point. At offsetCounter 350 the ship is at base + (-10,
            // 120, -100); at 175 it is at base + (-5, 70, -50). After the frame with counter 1,
            // the count reaches 0 and hovering starts.
            if (state == 1 || state == 5 || state == 9)
            {
                // Move to hover position
                shipPos.X = bossBasePos.X + initialOffset.X * offsetCounter / 350f;
                shipPos.Y = bossBasePos.Y + 20 + initialOffset.Y * offsetCounter / 350f;
                shipPos.Z = bossBasePos.Z + initialOffset.Z * offsetCounter / 350f;
                
                offsetCounter--;
                if (offsetCounter < 1)
                    state++;
            }

            // Hover phase, where the parts can be destroyed. Z and X are pinned to the base each
            // frame, while Y follows a random thrust cycle.
            if (state == 2 || state == 6 || state == 10)
            {
                shipPos.Z = bossBasePos.Z;
                shipPos.X = bossBasePos.X;
                thrustCounter--;
                // Random.Next excludes its upper bound, so thrust-up lasts 60–199 frames at +.35
                // per frame and drift-down lasts 120–499 frames at -.1 per frame.
                if (thrustCounter < 0)
                {
                    thrustUp = !thrustUp;
                    if (thrustUp)
                        thrustCounter = random.Next(60, 200);
                    else
                        thrustCounter = random.Next(120, 500);
                }
                if (thrustUp)
                    shipPos.Y += .35f;
                else
                    shipPos.Y -= .1f;
                // Height is kept between 20 and 60 above the base. Zeroing thrustCounter at either
                // limit makes it go negative next frame, which flips the thrust direction.
                if (shipPos.Y - bossBasePos.Y < 20)
                {
                    shipPos.Y = bossBasePos.Y + 20;
                    thrustCounter = 0;
                }
                if (shipPos.Y - bossBasePos.Y > 60)
                {
                    shipPos.Y = bossBasePos.Y + 60;
                    thrustCounter = 0;
                }

                // swayCounter starts at 120 from setup, so the first swing lasts 121 frames and
                // each later swing 241. The drift is applied to bossBasePos, so shipPos.X follows
                // it on the next frame.
                swayCounter++;
                if (swayCounter > maxSway)
                {
                    swayCounter = 0;
                    swayDirection = -swayDirection;
                }
                bossBasePos.X += swayDirection;

                // Props must both be down before the peddlers can be hit, because the peddler
                // tests sit in the else branch. Two parts of the same kind can fall in one frame.
                if (leftProp || rightProp)
                {
                    // Check strikes on both left and right props
                    if (leftProp)
                    {
                        Vector3 shipPropPos = shipPos - leftPropPos;
                        // The projectile's path this frame runs from projectilePos -
                        // projectileDirection to projectilePos. The test passes only when that
                        // segment crosses the part's Z going toward +Z; a negative direction Z can
                        // never satisfy both comparisons.
                        if (shipPropPos.Z < projectilePos.Z && shipPropPos.Z > projectilePos.Z-projectileDirection.Z)
                        {
                                
                            // Calculate the point the projectile will be at the target's z position.
                            float t = (projectilePos.Z - shipPropPos.Z) / projectileDirection.Z;
                            Vector3 hitPoint = new Vector3();
                            hitPoint.X = projectilePos.X - t * projectileDirection.X;
                            hitPoint.Y = projectilePos.Y - t * projectileDirection.Y;
                            hitPoint.Z = shipPropPos.Z;
                            // This is a squared XY distance, so a hit needs a miss radius under
                            // √50, about 7.07 units.
                            float distance = (float)(Math.Pow(hitPoint.X - shipPropPos.X, 2) + Math.Pow(hitPoint.Y - shipPropPos.Y, 2));
                            if (distance < 50f)
                            {
                                leftProp = false;
                                shieldHit.Play();
                                // Each prop costs the boss 8 and each peddler 9. One round takes
                                // 34, and all three rounds take 102.
                                bossHealth -= 8;
                                score += 1;
                            }
                        }
                    }
                    if (rightProp)
                    {
                        Vector3 shipPropPos = shipPos - rightPropPos;
                        if (shipPropPos.Z < projectilePos.Z && shipPropPos.Z > projectilePos.Z-projectileDirection.Z)
                        {
                                
                            // Calculate the point the projectile will be at the target's z position.
                            float t = (projectilePos.Z - shipPropPos.Z) / projectileDirection.Z;
                            Vector3 hitPoint = new Vector3();
                            hitPoint.X = projectilePos.X - t * projectileDirection.X;
                            hitPoint.Y = projectilePos.Y - t * projectileDirection.Y;
                            hitPoint.Z = shipPropPos.Z;
                            float distance = (float)(Math.Pow(hitPoint.X - shipPropPos.X, 2) + Math.Pow(hitPoint.Y - shipPropPos.Y, 2));
                            if (distance < 50f)
                            {
                                rightProp = false;
                                shieldHit.Play();
                                bossHealth -= 8;
                                score += 1;
                            }
                        }
                    }
                }

                else if (leftPeddler || rightPeddler)
                {
                    if (leftPeddler)
                    {
                        Vector3 shipPeddlerPos = shipPos - leftPeddlerPos;
                        if (shipPeddlerPos.Z < projectilePos.Z && shipPeddlerPos.Z > projectilePos.Z-projectileDirection.Z)
                        {
                                
                            // Calculate the point the projectile will be at the target's z position.
                            float t = (projectilePos.Z - shipPeddlerPos.Z) / projectileDirection.Z;
                            Vector3 hitPoint = new Vector3();
                            hitPoint.X = projectilePos.X - t * projectileDirection.X;
                            hitPoint.Y = projectilePos.Y - t * projectileDirection.Y;
                            hitPoint.Z = shipPeddlerPos.Z;
                            float distance = (float)(Math.Pow(hitPoint.X - shipPeddlerPos.X, 2) + Math.Pow(hitPoint.Y - shipPeddlerPos.Y, 2));
                            if (distance < 50f)
                            {
                                leftPeddler = false;
                                shieldHit.Play();
                                bossHealth -= 9;
                                score += 1;
                            }
                        }
                    }
                    if (rightPeddler)
                    {
                        Vector3 shipPeddlerPos = shipPos - rightPeddlerPos;
                        if (shipPeddlerPos.Z < projectilePos.Z && shipPeddlerPos.Z > projectilePos.Z-projectileDirection.Z)
                        {
                                
                            // Calculate the point the projectile will be at the target's z position.
                            float t = (projectilePos.Z - shipPeddlerPos.Z) / projectileDirection.Z;
                            Vector3 hitPoint = new Vector3();
                            hitPoint.X = projectilePos.X - t * projectileDirection.X;
                            hitPoint.Y = projectilePos.Y - t * projectileDirection.Y;
                            hitPoint.Z = shipPeddlerPos.Z;
                            float distance = (float)(Math.Pow(hitPoint.X - shipPeddlerPos.X, 2) + Math.Pow(hitPoint.Y - shipPeddlerPos.Y, 2));
                            if (distance < 50f)
                            {
                                rightPeddler = false;
                                shieldHit.Play();
                                bossHealth -= 9;
                                score += 1;
                            }
                        }
                    }
                }


                // Once both peddlers are gone the round ends. This is the only way out of the
                // hover states.
                if (!leftPeddler && !rightPeddler)
                {
                    state++;
                }

            }

            // Climbs 1 unit per frame from offsetCounter 0, which the fly-in left. After 201
            // frames the ship is 201 higher, and sway speed doubles for the next round (.2 to .4
            // to .8 in magnitude).
            if (state == 3 || state == 7)
            {
                shipPos.Y += 1;
                offsetCounter++;
                if (offsetCounter > 200)
                {
                    swayDirection*= 2;
                    state++;
                }
            }

            // State 10 ends in 11, not a climb. Zeroing propRot here makes the spin in the
            // fly-away draw start from facing forward.
            if (state == 11)
            {
                offsetCounter = 0;
                propRot = 0;
                state++;
                victory.Play();
            }
            // Flies off for 241 frames at (2, .8, 1) per frame, then moves to state 13. No branch
            // matches 13, so after that only the animations and propRot keep changing.
            if (state == 12)
            {
                shipPos.Z += 1f;
                shipPos.X += 2f;
                shipPos.Y += .8f;
                offsetCounter++;
                if (offsetCounter > 240)
                {
                    state++;
                    offsetCounter = 0;
                }
            }


            base.Update(gameTime);
        }



        /// <summary>
        /// farPlaneDist must be set by the caller to more than the near plane of 1 before drawing,
        /// as XNA's perspective projection throws otherwise. The ship is drawn first, then any
        /// surviving peddlers and props.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            Matrix[] bones = animationPlayerShip.GetSkinTransforms();

            // The world transform is folded into the matrix passed as "View", and the skinned
            // effect is given no separate world matrix here. The X rotation stands the model up.
            Matrix modelTransforms = Matrix.CreateRotationX(-(float)Math.PI / 2) * Matrix.CreateRotationY(0) * Matrix.CreateTranslation(shipPos) *
                Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);


            // During the fly-away the ship turns about Y by propRot, so it spins once about every
            // 126 frames as it leaves.
            if (state == 12)
            {
                modelTransforms = Matrix.CreateRotationX(-(float)Math.PI / 2) * Matrix.CreateRotationY(propRot) * Matrix.CreateTranslation(shipPos) *
                    Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
            }


            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1.0f, farPlaneDist); 

            foreach (ModelMesh mesh in Airship.Meshes)
            {
                // The cast assumes every ship mesh effect is a SkinnedEffect; any other effect
                // type throws InvalidCastException.
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(bones);
                    effect.View = modelTransforms;
                    effect.Projection = projection;
                }

                mesh.Draw();
            }

            // Both peddlers share one animation player, so they are drawn in the same pose. Like
            // the ship, their world transform goes into View.
            if (leftPeddler)
            {
                Matrix[] bonesPeddler = animationPlayerPeddler.GetSkinTransforms();
                Matrix modTransPeddler = Matrix.CreateRotationX(1.4f) * Matrix.CreateRotationY((float)(Math.PI)) * Matrix.CreateTranslation(shipPos - leftPeddlerPos) *
                Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                Matrix projectionPeddler = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1.0f, farPlaneDist); 
                foreach (ModelMesh mesh in peddler.Meshes)
                {
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bonesPeddler);
                        effect.View = modTransPeddler;
                        effect.Projection = projectionPeddler;
                    }

                    mesh.Draw();
                }
            }

            if (rightPeddler)
            {
                Matrix[] bonesPeddler = animationPlayerPeddler.GetSkinTransforms();
                Matrix modTransPeddler = Matrix.CreateRotationX(1.4f) * Matrix.CreateRotationY((float)(Math.PI)) * Matrix.CreateTranslation(shipPos - rightPeddlerPos) *
                Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                Matrix projectionPeddler = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1.0f, farPlaneDist); 
                foreach (ModelMesh mesh in peddler.Meshes)
                {
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bonesPeddler);
                        effect.View = modTransPeddler;
                        effect.Projection = projectionPeddler;
                    }

                    mesh.Draw();
                }
            }






            // Props are static models, so their own absolute bone transforms are used. Each is
            // spun about Z by propRot before being moved to shipPos minus the prop offset.
            if (leftProp)
            {
                Matrix[] propTransforms = new Matrix[prop.Bones.Count];
                prop.CopyAbsoluteBoneTransformsTo(propTransforms);

                foreach (ModelMesh mesh in prop.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {

                        effect.World = propTransforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(propRot) * Matrix.CreateTranslation(shipPos - leftPropPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }


            if (rightProp)
            {
                Matrix[] propTransforms = new Matrix[prop.Bones.Count];
                prop.CopyAbsoluteBoneTransformsTo(propTransforms);

                foreach (ModelMesh mesh in prop.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {

                        // The extra half turn about Y turns the right prop to face the other way
                        // from the left one. Its spin is applied before that turn.
                        effect.World = propTransforms[mesh.ParentBone.Index] * Matrix.CreateRotationZ(propRot) * Matrix.CreateRotationY((float)(Math.PI)) * Matrix.CreateTranslation(shipPos - rightPropPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
