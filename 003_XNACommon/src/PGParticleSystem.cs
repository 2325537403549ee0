/*
 * Keeps a fixed pool of 4096 particles, spawns model particles at random in Update, advances every
 * particle each frame, and draws the active model-based ones through DrawModel. Init must run
 * first, because it builds the pool and stores the content manager that Load reads. Update stores
 * the camera position and target that DrawModel uses for its view matrix, so Update should come
 * before Render in each frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace XNACommon
{
    public class PGParticleSystem
    {
        float mAspectRatio;
        ContentManager mContent;
        /// <summary>
        /// Pool size. GetFreeParticleSlot scans the pool in order, so one spawn can cost up to 4096
        /// checks.
        /// </summary>
        const int V_NUM_PARTICLES = 4096;
        const int V_NUM_MODELS = 16;
        PGParticle[] maParticle;
        /// <summary>
        /// Load fills only slot 0; the other slots stay null.
        /// </summary>
        public Model[] maModels;
        System.Random mRand;
        Vector3 mCamTarg;
        Vector3 mCamPos;

        Effect SpriteBatchEffect;

        public void Init(float lAspectRatio, ContentManager lContent)
        {
            
            mAspectRatio = lAspectRatio;
            mContent = lContent;

            maParticle = new PGParticle[V_NUM_PARTICLES];
            for (int i = 0; i < V_NUM_PARTICLES; ++i)
            {
                maParticle[i] = new PGParticle();
                maParticle[i].Init(lContent, lAspectRatio);
            }

            maModels = new Model[V_NUM_MODELS];
            for (int i = 0; i < V_NUM_MODELS; ++i)
            {
                maModels[i] = null;
            }

            mRand = new System.Random();
 
        }

        /// <summary>
        /// Needs Init first, since it reads mContent and writes into maModels.
        /// </summary>
        public void Load()
        {
            SpriteBatchEffect = mContent.Load<Effect>("AdditiveSpriteShader.fx");
            maModels[0] = mContent.Load<Model>("laser_orb");
        }

        public void Update(GameTime gameTime, Vector3 lCamPos, Vector3 lCamTarg)
        {
            mCamPos = lCamPos;
            mCamTarg = lCamTarg;

            // Next(10) yields 0 to 9, so the values 0 and 1 spawn a particle. That is a 20% chance
            // per Update call, not per second, so the spawn rate follows the frame rate.
            if (mRand.Next(10) < 2)
            {
                // Upper bounds of Next are exclusive: position X and Z are -1, 0 or 1 and Y is 1
                // or 2; velocity X and Z range from -15 to 15 and Y from 11 to 13.
                Vector3 lPos = new Vector3(mRand.Next(-1, 2), mRand.Next(1, 3), mRand.Next(-1, 2));
                Vector3 lVel = new Vector3(mRand.Next(-15, 16), mRand.Next(11, 14), mRand.Next(-15, 16));

                int lSlot = GetFreeParticleSlot();
                maParticle[lSlot].Activate(lPos, lVel, true, true, 10, maModels[0]);
                maParticle[lSlot].mbBounceOffZeroY = true;
            }

            for (int i = 0; i < V_NUM_PARTICLES; ++i)
            {
                maParticle[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public int GetFreeParticleSlot()
        {
            for (int i = 0; i < V_NUM_PARTICLES; ++i)
            {
                if (maParticle[i].mbActive == false)
                {
                    return i;
                }
            }

            // When every slot is active, slot 0 is returned, so a new spawn overwrites the
            // particle held there.
            return 0;
        }

        public void Render()
        {
            for (int i = 0; i < V_NUM_PARTICLES; ++i)
            {
                // Particles that have a sprite texture are skipped here; only active model
                // particles are drawn.
                if (maParticle[i].mbActive && maParticle[i].mSpriteTexture == null)
                {
                    DrawModel(maParticle[i].mModel, maParticle[i].mPos, maParticle[i].mRotation, maParticle[i].mBasicEffect);
                }
            }
        }

        public void DrawModel(Model m, Vector3 lPos, Vector3 lRot, BasicEffect lEffect)
        {
            Matrix[] transforms = new Matrix[m.Bones.Count];
            m.CopyAbsoluteBoneTransformsTo(transforms);

            // 45° field of view, near plane 1 and far plane 10000; anything closer than 1 unit to
            // the camera is clipped.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), mAspectRatio, 1, 10000.0f);
            Matrix view = Matrix.CreateLookAt(mCamPos, mCamTarg, Vector3.Up);
            // With XNA's row vectors, the X rotation applies first, then Y, then Z. In the world
            // matrix this rotation comes before the bone transform and the translation to lPos.
            Matrix lRotMat = Matrix.CreateRotationX(lRot.X) * Matrix.CreateRotationY(lRot.Y) * Matrix.CreateRotationZ(lRot.Z);

            foreach (ModelMesh mesh in m.Meshes)
            {

                foreach (Effect e in mesh.Effects)
                {
                    // The cast throws if a mesh uses any effect other than BasicEffect, so the
                    // loaded models must use BasicEffect.
                    BasicEffect effect = (BasicEffect)e;
                    
                    effect.EnableDefaultLighting();
                    effect.View = view;
                    effect.Projection = projection;
                    
                    effect.World = lRotMat * transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(lPos);
                }
                mesh.Draw();
            }
        }


    }

}
