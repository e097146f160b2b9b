/*
 * Builds a gate of two posts, two swinging doors and a target shield, which opens once a
 * projectile strikes the shield. The caller runs load to fetch the models and sound, then set to
 * place the gate and turn it on; until set runs, Update and draw do nothing. Each Update tests the
 * projectile against the shield; after a hit the doors turn a step per call until a quarter turn
 * open, and draw stops showing the shield. The caller assigns farPlaneDist, which draw feeds into
 * every projection matrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace JoustingGame
{
    public class OpenableGate : Microsoft.Xna.Framework.GameComponent
    {
        protected Model gatePost;
        protected Model gateDoor;
        protected Model shield;

        protected SoundEffect shieldHit;

        /// <summary>
        /// Left post and hinge of the left door; opPos, 64 units along X from it, holds the
        /// mirrored right post and door.
        /// </summary>
        public Vector3 pos;
        protected Vector3 opPos;

        protected Vector3 shieldPos;

        /// <summary>
        /// Door swing about Y in radians, starting at 0 and falling to -PiOver2 once the gate
        /// opens.
        /// </summary>
        protected float openRot;

        public bool hit;

        public float farPlaneDist;

        /// <summary>
        /// Stays false until set runs, so the gate neither updates nor draws before it is placed.
        /// </summary>
        protected bool on = false;
        public OpenableGate(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Must run before set, Update or draw, since those use the models and sound loaded here;
        /// it returns true in every case.
        /// </summary>
        public virtual bool load()
        {
            gatePost = Game.Content.Load<Model>(@"Models\Scenery\gatePost");
            gateDoor = Game.Content.Load<Model>(@"Models\Scenery\gateDoor");    
            shield = Game.Content.Load<Model>(@"Models\Scenery\blueShield");

            shieldHit = Game.Content.Load<SoundEffect>("sounds\\swordHit");
         
            foreach (BasicEffect effect in shield.Meshes[0].Effects)
            {
                effect.EnableDefaultLighting();
            }

            return true;
        }

        /// <summary>
        /// Only level 2 with group 1 or 2 assigns pos; any other values keep the previous pos but
        /// still turn the gate on. Example: group 1 puts the shield at (-113, -569, 540) and opPos
        /// at (-81, -589, 542).
        /// </summary>
        public void set(int level, int group)
        {
            if (level == 1)
            {
              
            }

            if (level == 2)
            {

                if (group == 1)
                {
                    pos = new Vector3(-145, -589, 542);
                }
                if (group == 2)
                {
                    pos = new Vector3(-230, -600, 7000);           
                }
            }
            shieldPos = new Vector3(pos.X + 32, pos.Y + 20, pos.Z - 2);
            opPos = new Vector3(pos.X + 64, pos.Y, pos.Z);

            // Clearing the swing and hit flag lets the same gate be placed again, closed and with
            // its shield up.
            openRot = 0;
            hit = false;

            on = true;
        }

        public void Update(GameTime gameTime, Vector3 projectilePos)
        {
            if (on)
            {
                if (!hit)
                {
                    // The projectile must be strictly within 10 units of the shield in Z, then
                    // within 12 of its centre in X and Y. Example: an offset of (5, 10) gives 25 +
                    // 100 = 125, under 144, so it hits; (9, 9) gives 162 and misses.
                    if (projectilePos.Z > shieldPos.Z - 10 && projectilePos.Z < shieldPos.Z + 10)//if projectile is in the plane of shield
                    {
                        if (Math.Pow(projectilePos.X - shieldPos.X, 2) + Math.Pow(projectilePos.Y - shieldPos.Y, 2) < 144) // if projectile position vector is within 12 of shield position vector ie touching shield
                        {
                            // Once hit is set this branch is skipped, so the sound plays on one
                            // frame only.
                            hit = true;
                            shieldHit.Play();
                        }
                    }
                }
                else//open gate
                {
                    // 0.1 radians per call reaches -1.5 after 15 calls; the 16th gives -1.6, which
                    // the clamp pins to -PiOver2, so the doors stop fully open.
                    openRot = openRot - 0.1f;
                    if (openRot < -MathHelper.PiOver2)
                        openRot = -MathHelper.PiOver2;
                }
            }
            // The base update runs even while the gate is off.
            base.Update(gameTime);
        }

        public virtual void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            if (on)
            {
                Matrix[] transforms = new Matrix[gatePost.Bones.Count];
                gatePost.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in gatePost.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The scale is applied before the translation, so the model grows around
                        // its own origin and then moves to pos.
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateTranslation(pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                    }

                    // Draw the mesh, using the effects set above.
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in gatePost.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The same post model, turned half a turn and placed at opPos, forms the
                        // right post as a mirror of the left.
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(opPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                    }

                    // Draw the mesh, using the effects set above.
                    mesh.Draw();
                }

                Matrix[] transforms2 = new Matrix[gateDoor.Bones.Count];
                gateDoor.CopyAbsoluteBoneTransformsTo(transforms2);
                foreach (ModelMesh mesh in gateDoor.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Rotating before translating makes the door swing about its own origin,
                        // which sits at pos.
                        effect.World = transforms2[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateRotationY(openRot) * Matrix.CreateTranslation(pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                    }

                    // Draw the mesh, using the effects set above.
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in gateDoor.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Using Pi - openRot makes the right door turn the opposite way to the
                        // left door, so both doors open apart.
                        effect.World = transforms2[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateRotationY(MathHelper.Pi - openRot) * Matrix.CreateTranslation(opPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                    }

                    // Draw the mesh, using the effects set above.
                    mesh.Draw();
                }

                // The shield is drawn only until it is hit, so it vanishes as the doors begin to
                // open.
                if (!hit)
                {
                    shield.CopyAbsoluteBoneTransformsTo(transforms);
                    foreach (ModelMesh mesh in shield.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {

                            effect.EnableDefaultLighting();
                            effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(shieldPos);
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 1, farPlaneDist);
                        }

                        // Draw the mesh, using the effects set above.
                        mesh.Draw();
                    }
                }
            }
        }
    }
}
