/*
 * Builds a fort entrance and draws it in 3D: two gate posts, two doors, two guard towers and a
 * shield. load fetches the models and the sound, and it must run before draw. setFort places the
 * left side of the fort and works out every other position from it. draw then renders each piece
 * with the same camera view and projection, and it draws nothing unless on is set. openRot swings
 * the two doors in opposite directions, and the shield disappears once hit is set.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace JoustingGame
{
    class OpenableFort : OpenableGate
    {
        /// <summary>
        /// Tower model drawn twice, on the outer side of each gate post; draw needs it to have been
        /// loaded by load.
        /// </summary>
        Model guardTower;
        /// <summary>
        /// Position of the left tower, set by setFort to 24 units left of pos.
        /// </summary>
        public Vector3 towerPos;
        /// <summary>
        /// Position of the right tower, set by setFort to 24 units right of opPos.
        /// </summary>
        public Vector3 opTowerPos;

        public OpenableFort(Game game)
            : base(game)
        {
           
        }

        /// <summary>
        /// Loads the post, door, shield, tower and hit-sound assets, then turns on default lighting
        /// for the effects of the shield's first mesh only, and always returns true.
        /// </summary>
        public override bool load()
        {
            gatePost = Game.Content.Load<Model>("Models\\Scenery\\gatePost");
            gateDoor = Game.Content.Load<Model>("Models\\Scenery\\fortDoor");
            shield = Game.Content.Load<Model>("Models\\Scenery\\blueShield");
            shieldHit = Game.Content.Load<SoundEffect>("sounds\\swordHit");
            guardTower = Game.Content.Load<Model>("Models\\Scenery\\guardTower1");
            foreach (BasicEffect effect in shield.Meshes[0].Effects)
            {
                effect.EnableDefaultLighting();
            }
            return true;
        }

        /// <summary>
        /// Only level 3 with group 1 or 2 sets pos; any other input leaves pos as it was, and the
        /// derived positions are rebuilt from that value. For group 1, pos (-142,-401,7180) gives
        /// opPos (-78,-401,7180), shieldPos (-110,-381,7178), towerPos (-166,-401,7180) and
        /// opTowerPos (-54,-401,7180).
        /// </summary>
        public void setFort(int level, int group)
        {
            if (level == 3)
            {
                if (group == 1)
                {
                    pos = new Vector3(-142, -401, 7180);
                }
                if (group == 2)
                {
                    pos = new Vector3(-230,-600,7000);
                }
            }

            shieldPos = new Vector3(pos.X + 32, pos.Y + 20, pos.Z - 2);
            opPos = new Vector3(pos.X + 64, pos.Y, pos.Z);
            towerPos = pos - new Vector3(24, 0, 0);
            opTowerPos = opPos+new Vector3(24,0,0);
            // Closes the doors, restores the shield and turns the fort on, so the fort can be
            // placed again after it has been used.
            openRot = 0;
            hit = false;
            on = true;
        }

        /// <summary>
        /// Each model is drawn twice from one set of bone transforms. Every pass sets World, View
        /// and Projection on the effects again and calls mesh.Draw inside the same pass, because
        /// the two copies share the model's effects and the second pass overwrites the first.
        /// </summary>
        public virtual void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            if (on)
            {
                //draw gate post
                Matrix[] transforms = new Matrix[gatePost.Bones.Count];
                gatePost.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in gatePost.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // XNA multiplies row vectors, so the order is bone transform, then scale
                        // by 1.5, then move to pos.
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateTranslation(pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in gatePost.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Turning the second post by pi mirrors it so it faces the first post
                        // across the gap at opPos.
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(opPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }

                //draw doors
                Matrix[] transforms2 = new Matrix[gateDoor.Bones.Count];
                gateDoor.CopyAbsoluteBoneTransformsTo(transforms2);
                foreach (ModelMesh mesh in gateDoor.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The left door turns about the Y axis by openRot before it is moved to
                        // the post position.
                        effect.World = transforms2[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) *Matrix.CreateRotationY(openRot) * Matrix.CreateTranslation(pos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in gateDoor.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The right door starts from a half turn and subtracts openRot, so both
                        // doors swing by the same angle in opposite directions.
                        effect.World = transforms2[mesh.ParentBone.Index] * Matrix.CreateScale(1.5f) * Matrix.CreateRotationY(MathHelper.Pi-openRot) * Matrix.CreateTranslation(opPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }


                //draw towers
                Matrix[] transforms3 = new Matrix[guardTower.Bones.Count];
                guardTower.CopyAbsoluteBoneTransformsTo(transforms3);
                foreach (ModelMesh mesh in guardTower.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Both towers are shrunk to a quarter size and given a half turn, and
                        // differ only in where they are placed.
                        effect.World = transforms3[mesh.ParentBone.Index] * Matrix.CreateScale(0.25f) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(towerPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }

                foreach (ModelMesh mesh in guardTower.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms3[mesh.ParentBone.Index] * Matrix.CreateScale(0.25f) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(opTowerPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView
                            (MathHelper.ToRadians(45),
                            aspectRatio,
                            1, farPlaneDist);

                    }
                    mesh.Draw();
                }



                //draw shield if not hit by lance
                if (!hit)
                {
                    // The shield's bone transforms are written into the array filled earlier for
                    // the gate post.
                    shield.CopyAbsoluteBoneTransformsTo(transforms);
                    foreach (ModelMesh mesh in shield.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            // Default lighting is turned on for every shield effect on each frame,
                            // not only for the first mesh that load handled.
                            effect.EnableDefaultLighting();

                            // The shield is drawn at half scale, 20 units up and between the
                            // posts, with no rotation.
                            effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(shieldPos);
                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                            effect.Projection = Matrix.CreatePerspectiveFieldOfView
                                (MathHelper.ToRadians(45),
                                aspectRatio,
                                1, farPlaneDist);

                        }
                        mesh.Draw();
                    }
                }
            }
        }
    }
}
