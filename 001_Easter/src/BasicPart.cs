/*
 * Turns a texture's opaque outline into a physics body and collision shape, then draws that body's
 * texture at its simulated position and rotation relative to a camera. GeneratePart has to run
 * before anything else, because Render returns early and the other methods use mBody and mGeom.
 * Each Render also works out a stereo pan and a distance-based volume factor from the on-screen
 * position. Update advances a frame counter that drives the conveyor animation. EggCollected plays
 * the pickup effects, releases the physics objects and marks the part for removal.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

#endregion

namespace Easter
{
    public class BasicPart
    {
        /// <summary>
        /// Counts Update calls since construction or the last GeneratePart; RenderConveyor derives
        /// its animation frame from it.
        /// </summary>
        private int mnUpdates;
        public Vector2 mOrigin;
        public Body mBody;
        public  Geom mGeom;
        public Texture2D mTexture;
        public Game1 mGame;
        public bool mbAutoRender;
        public Color mCol;
        public float mrDamper;
        public float mrPan;
        /// <summary>
        /// Range 0 to 1, where 1 means the part sits at screen point (640, 360) and 0 means it is
        /// 1280 or more away.
        /// </summary>
        public float mrVolAtten;

        public enum eBasicType { Unassigned, Player, Rock, Ice, Wall, Egg, EggTarget, LeftConveyor, RightConveyor, OnFire, Enemy, Enemy_Dangerous, NoBunny, NoEnemy, NoObject, NoEgg};

        public eBasicType meType;

        /// <summary>
        /// Set once EggCollected has run, so that a second collision in the same frame does
        /// nothing.
        /// </summary>
        public bool  mbReadyForDeletion;


        public BasicPart(Game1 lGame)
        {
            mGame = lGame;
            mnUpdates = 0;
            mbAutoRender = true;
        }

        public void GeneratePart(Texture2D polygonTexture)
        {
            mnUpdates = 0;

            // Reads every pixel so the polygon builder can trace the opaque outline into vertices.
            uint[] data = new uint[polygonTexture.Width * polygonTexture.Height];
            polygonTexture.GetData(data);

            Vertices textureVertices = Vertices.CreatePolygon(data, polygonTexture.Width, polygonTexture.Height);
            textureVertices.SubDivideEdges(32);
            // The centroid is used as the sprite origin, so the drawn texture rotates about the
            // same point as the body.
            mOrigin = textureVertices.GetCentroid();
            mBody = BodyFactory.Instance.CreatePolygonBody(mGame.mPhysics, textureVertices, 5);
            mGeom = GeomFactory.Instance.CreatePolygonGeom(mGame.mPhysics, mBody, textureVertices, 0);
            mTexture = polygonTexture;
            mCol = Color.White;
            
            // Must follow the geom's creation, since it writes into mGeom.
            ConfigureCollision();
        }

        public void ConfigureCollision()
        {
            // The tag lets the shared collision handler map a geom back to its owning part.
            mGeom.Tag = this;
            mGeom.OnCollision = mGame.mCollisionHandler.HandleCollision;
        }
        public void RenderSpecificCol(Vector2 lCameraPos, float lrScale, Color lCol)
        {
            Vector2 lPos = mBody.Position - lCameraPos;
            mGame.spriteBatch.Draw(mTexture, lPos *lrScale, null, lCol, mBody.Rotation, mOrigin, lrScale, SpriteEffects.None, 0f);
         }
        public void RenderConveyor(Vector2 lCameraPos, float lrScale)
        {
            Vector2 lPos = mBody.Position - lCameraPos;
            mrPan = lPos.X;
            // Maps screen X to a pan value and clamps it to [-1, 1]. For example, X = 320 gives
            // -0.5 and X = 1280 gives 1.
            mrPan = mrPan / 640f - 1;
            if (mrPan < -1) mrPan = -1;
            if (mrPan > 1) mrPan = 1;
            Vector2 lOffset;
            lOffset = new Vector2();
            lOffset.X = 640 - lPos.X;
            lOffset.Y = 360 - lPos.Y;
            // Distance from (640, 360). An offset of length 640 gives 0.5, and anything 1280 or
            // more gives 0 after the clamp.
            mrVolAtten = 1 - (lOffset.Length() / 1280);
            if (mrVolAtten < 0) mrVolAtten = 0;
            SpriteEffects lEffect=SpriteEffects.None;
            if (meType == eBasicType.RightConveyor)
            {
               lEffect = SpriteEffects.FlipHorizontally;
            }
            XNACommon.XNAUVCoord lCord = new XNACommon.XNAUVCoord(512, 128, 128, 128);
            // Pan and attenuation are already updated at this point, so sound still tracks parts
            // that are not drawn.
            if (!mbAutoRender) return;

            // The frame advances every 3 updates and cycles through 4 cells. For example,
            // mnUpdates = 14 gives (14/3)%4 = 0, and 9 gives 3.
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mHamsterSheet, lPos * lrScale, lCord.GetSprite((mnUpdates / 3) % 4), mCol, mBody.Rotation, mOrigin, lrScale, lEffect, 0f);
        }
        public void Render(Vector2 lCameraPos, float lrScale)
        {
            if (mBody == null) return;
            if (meType == eBasicType.LeftConveyor || meType == eBasicType.RightConveyor)
            {
                RenderConveyor(lCameraPos, lrScale);
                return;
            }

            Vector2 lPos = mBody.Position - lCameraPos;
            mrPan = lPos.X;
            mrPan = mrPan / 640f - 1;
            if (mrPan < -1) mrPan = -1;
            if (mrPan > 1) mrPan = 1;
            Vector2 lOffset;
            lOffset = new Vector2();
            lOffset.X = 640 - lPos.X;
            lOffset.Y = 360 - lPos.Y;
            mrVolAtten = 1 - (lOffset.Length() / 1280);
            if (mrVolAtten < 0) mrVolAtten = 0;
            if (!mbAutoRender) return;
            Vector2 lBox;
            lBox = lPos * lrScale;
            // Skips the draw when the scaled position lies more than three texture sizes beyond
            // any screen edge.
            if (lBox.X < -(mTexture.Width*3)) return;
            if (lBox.Y < -(mTexture.Height*3)) return;
            if (lBox.X > XGraphics.mnScreenWidth+(mTexture.Width*3)) return;
            if (lBox.Y > XGraphics.mnScreenHeight+(mTexture.Height*3)) return;


            mGame.spriteBatch.Draw(mTexture, lPos  * lrScale, null, mCol, mBody.Rotation, mOrigin, lrScale, SpriteEffects.None, 0f);
        }
        public void Update(float lrStep)
        {
            mnUpdates++;
            // Falls by the elapsed step on every update with no lower bound, so it keeps going
            // below zero.
            mrDamper -= lrStep;
        }
        public void EggCollected()
        {
            if (mbReadyForDeletion) return;
            // While the player is on fire, the egg stays in play.
            if (mGame.mPlayer.mbOnFire) return;
            mGame.mPlayer.mbGotEgg = true;
            for (int lI = 0; lI < 128; lI++)
            {
                Vector3 lPos = new Vector3(mBody.Position,0);
                // The angle steps by 1/20 radian, so 128 particles sweep about 6.4 radians,
                // slightly over one full turn. X speed is then scaled randomly between 0.5 and
                // 1.5.
                Vector3 lVel = new Vector3((float)Math.Sin(lI / 20f) * 500, (float)Math.Cos(lI / 20f) * 500, 0);
                lVel.X *= 0.5f + (float)mGame.mRand.NextDouble();
                mGame.mParticleSystem.AddExpandingParticle(lPos, lVel, mGame.mRenderObjects.mSmallGlow, true, true, 1f, 2f, Color.Green.ToVector4(), 0f, 256f, 4f);
            }
            mGame.mRenderObjects.mSFXEggCollect.Play(1.0f);
            mGame.mRenderObjects.mSFXPlayerHuh.Play();
            // Comes after the particle loop, which still needs mBody.Position.
            Dispose();
            mbReadyForDeletion = true;
        }
        public void Dispose()
        {
            if (mBody != null)
            {
                mBody.Dispose();
            }
            if (mGeom != null)
            {
                mGeom.Dispose();
            }
            // Nulling both objects makes Render return early and lets repeated Dispose calls pass
            // the null checks.
            mBody = null;
            mGeom = null;
        }
    }

    
    
}
