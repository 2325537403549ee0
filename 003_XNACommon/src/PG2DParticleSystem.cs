/*
 * Keeps a fixed pool of 2D particles plus a queue of those free to hand out. Init creates every
 * particle, records its array index and queues it; the Add methods dequeue a particle, activate it
 * and return its index. Update steps each active particle, shifts it by the MoveCam offset and
 * requeues any that went inactive. The Render overloads draw active particles that have had an
 * update, offset by the camera, and retire those more than 512 pixels off screen or fully
 * transparent, queuing each retired particle at the moment it is marked inactive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNACommon
{
	public class PG2DParticleSystem
	{
		/// <summary>
		/// Pool size; Init replaces it with ParticleCount.
		/// </summary>
		private int mnNumParticles = 1024;

        /// <summary>
        /// Viewport size used for culling, widened by a 512-pixel margin on every side.
        /// </summary>
        public float mCurrentViewportWidth = 1280f;
        public float mCurrentViewportHeight = 720f;

		float mAspectRatio;

		ContentManager mContent;

		public PG2DParticle[] maParticle;
		/// <summary>
		/// Holds particles, while callers receive their mArrayIndex into maParticle.
		/// </summary>
		private Queue<PG2DParticle> mFreeParticles;
		private Random mRand;

		private SpriteBatch mSpriteBatch;
		
		private XNAUVCoord mCoord;
		
		/// <summary>
		/// Screen offset added to each particle position when drawing; Update overwrites it every
		/// call.
		/// </summary>
		public Vector2 mCamPos;

		/// <summary>
		/// Second offset checked by the first Render when mTestSecondaryCamera is true, so a
		/// particle within range of either view stays alive.
		/// </summary>
		public Vector2 mSecondaryCamPos;
		public bool mTestSecondaryCamera;

		/// <summary>
		/// Added to every active particle's stored position on each Update and stays in effect
		/// until MoveCam changes it.
		/// </summary>
		private Vector2 mCamMove;

		private int mnUpdates;

		/// <summary>
		/// Active particles counted in the last Update, including any that retired during that
		/// step.
		/// </summary>
		public int mnActiveParticles;

        public int mnLastPart;
		
		/// <summary>
		/// Must run before any other member is used; throws when lSpriteBatch is null, but only
		/// after the pool is built.
		/// </summary>
		public void Init(float lAspectRatio, ContentManager lContent, SpriteBatch lSpriteBatch, int ParticleCount)
		{
			mnNumParticles = ParticleCount;
			
			mnUpdates = 0;

			mCamMove = Vector2.Zero;

            mAspectRatio = lAspectRatio;

            mContent = lContent;

            maParticle = new PG2DParticle[mnNumParticles];
            mFreeParticles = new Queue<PG2DParticle>();
			
            for (int a = 0; a < mnNumParticles; a++)
			{
                maParticle[a] = new PG2DParticle();
                maParticle[a].Init(lContent, lAspectRatio);

				// Lets GetFreeParticleSlot map a dequeued particle back to its slot.
				maParticle[a].mArrayIndex = a;
				
                mFreeParticles.Enqueue(maParticle[a]);
			}

            if (lSpriteBatch == null)
            {
                throw new Exception("Spritebatch can't be null for particle system!");
            }

            mRand = new Random();

            mSpriteBatch = lSpriteBatch;
			mCoord = new XNAUVCoord();
			
		}
		
		/// <summary>
		/// Deactivates every active particle and queues it for reuse.
		/// </summary>
		public void reset()
		{
			for (int i=0; i<mnNumParticles; i++)
			{
				if (maParticle[i].mbActive == true)
				{
					maParticle[i].mbActive = false;
				
					mFreeParticles.Enqueue(maParticle[i]);	
				}
			}
		}

		/// <summary>
		/// Pool size minus the free queue length, returned as a float.
		/// </summary>
		public float getNumUsedParticles()
		{
			return mnNumParticles - mFreeParticles.Count;
		}

		public void Load()
		{
		}

		/// <summary>
		/// lrStep is passed straight to each particle's own Update; a particle that deactivates
		/// itself there is requeued at once.
		/// </summary>
		public void Update(float lrStep, Vector2 lCamPos)
		{
			mnUpdates += 1;
			
			mCamPos = lCamPos;
			
			mnActiveParticles = 0;

			for (int a = 0; a < mnNumParticles; a++)
			{
				if (maParticle[a].mbActive == true)
				{
                    mnActiveParticles += 1;

					maParticle[a].Update(lrStep);

					// Changes the stored position, so a constant MoveCam offset keeps moving
					// particles every frame.
					maParticle[a].mPos.X += mCamMove.X;					
					maParticle[a].mPos.Y += mCamMove.Y;	
                    
					if (maParticle[a].mbActive == false)
					{
						mFreeParticles.Enqueue(maParticle[a]);
					}
				}
			}
		}

		public void MoveCam(Vector2 lCam)
		{
			mCamMove = lCam;
		}

		/// <summary>
		/// Takes the oldest free particle from the queue and returns its array index.
		/// </summary>
		public int GetFreeParticleSlot()
		{
			if (mFreeParticles.Count > 0)
			{
				PG2DParticle lParticle = mFreeParticles.Dequeue();

				return lParticle.mArrayIndex;
			}

            return 0;
		}

		/// <summary>
		/// A particle outside the range of mCamPos is retired unless mTestSecondaryCamera is on and
		/// it lies within range of mSecondaryCamPos; then it stays active but is not drawn in this
		/// call.
		/// </summary>
		public void Render(SpriteBlendMode lBlend, SpriteSortMode lSort)
		{
			if (mSpriteBatch == null)
			{
				return;
			}
            
			mSpriteBatch.Begin(lBlend, lSort, SaveStateMode.None);
			Color lCol;
			PG2DParticle lPart = null;
			for (int a = 0; a < mnNumParticles; a++)
			{
                lPart = maParticle[a];
                bool lbDo = true;
                if (lPart.mbActive == true && lPart.mbHadUpdate)
				{
					float lPosX = lPart.mPos.X + mCamPos.X;
					float lPosY = lPart.mPos.Y + mCamPos.Y;

					// Example: with a 1280-wide viewport, x from -512 to 1792 counts as in range.
					if (lPosX < -512f || lPosY < -512f || lPosX > mCurrentViewportWidth + 512f || lPosY > mCurrentViewportHeight + 512f)
					{
						bool lbTest = false;
						lbDo = false;

						if (mTestSecondaryCamera == true)
						{
							lPosX = lPart.mPos.X + mSecondaryCamPos.X;
							lPosY = lPart.mPos.Y + mSecondaryCamPos.Y;

							if (lPosX < -512f || lPosY < -512f || lPosX > mCurrentViewportWidth + 512f || lPosY > mCurrentViewportHeight + 512f)
							{
								lbTest = true;
							}
						}
						else
						{
							lbTest = true;
						}


						if (true == lbTest)
						{
							lPart.mbActive = false;

                            mFreeParticles.Enqueue(lPart);

                            continue;
						}
					}

					// Alpha on a 0 to 255 scale is the particle's alpha plus its base alpha; at or
					// below zero the particle is retired, above 255 it is capped, then it becomes
					// the 0 to 1 W of the colour. Example: 180 + 20 gives about 0.78.
					float lrAlpha = lPart.mrAlpha + lPart.mrBaseAlpha;

					if (lrAlpha <= 0f)
					{
						lPart.mbActive = false;
						mFreeParticles.Enqueue(lPart);
					}
					else if (lbDo)
					{
						if (lrAlpha > 255.0f)
						{
							lrAlpha = 255.0f;
						}

						lPart.mColor.W = lrAlpha / 255.0f;

						lCol = new Color(lPart.mColor);

						mSpriteBatch.Draw(lPart.mSpriteTexture, new Vector2(lPosX, lPosY), lPart.mSourceRectangle, lCol,
							lPart.mrRotation, lPart.mSpriteTextureOrigin, lPart.mrScale, SpriteEffects.None, 0f);
					}
				}
			}
			
			mSpriteBatch.End();
		}

		/// <summary>
		/// Position, camera offset and sprite scale are all multiplied by lrScale, sorting is
		/// always deferred, and there is no secondary-camera check. Example: scale 0.5, particle
		/// (400,200) and camera (100,0) draw at (250,100).
		/// </summary>
		public void Render(SpriteBlendMode lBlend, float lrScale)
		{
			mSpriteBatch.Begin(lBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			Vector2 lCamPos = mCamPos;
			lCamPos.X *= lrScale;
			lCamPos.Y *= lrScale;

			Color lCol;
			PG2DParticle lPart = null;
			for (int a = 0; a < mnNumParticles; a++)
			{
                lPart = maParticle[a];

				if (lPart.mbActive == true && lPart.mbHadUpdate)
				{
					Vector2 lVec = new Vector2(lPart.mPos.X, lPart.mPos.Y);

					lVec.X *= lrScale;
					lVec.Y *= lrScale;
					lVec += lCamPos;

					if (lVec.X < -512 || lVec.Y < -512 || lVec.X > mCurrentViewportWidth + 512 || lVec.Y > mCurrentViewportHeight + 512)
					{
						lPart.mbActive = false;

                        mFreeParticles.Enqueue(lPart);

						continue;
					}

					float lrAlpha = lPart.mrAlpha + lPart.mrBaseAlpha;

					if (lrAlpha <= 0f)
					{
						lPart.mbActive = false;
						mFreeParticles.Enqueue(lPart);
					}
					else
					{
						if (lrAlpha > 255.0f)
						{
							lrAlpha = 255.0f;
						}

						lPart.mColor.W = lrAlpha / 255.0f;

						lCol = new Color(lPart.mColor);

						mSpriteBatch.Draw(lPart.mSpriteTexture, lVec, lPart.mSourceRectangle, lCol,
							lPart.mrRotation, lPart.mSpriteTextureOrigin, lPart.mrScale*lrScale, SpriteEffects.None, 0f);
					}
				}
			}

			mSpriteBatch.End();
		}
		
		/// <summary>
		/// Activates a slot from the free queue with the given motion, texture, scale and lifespan,
		/// then sets its colour; the index is also kept in mnLastPart.
		/// </summary>
		public int AddParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor)
		{
			int lnIndex = GetFreeParticleSlot();

			maParticle[lnIndex].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
			maParticle[lnIndex].mColor = lColor;

            mnLastPart = lnIndex;

			return lnIndex;
		}   
   
        /// <summary>
        /// Lifts position and momentum to Vector3 with Z 0, otherwise as the Vector3 overload.
        /// </summary>
        public int AddParticle(Vector2 lPos, Vector2 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale,  float lrLifeSpan, Vector4 lColor)
        {
            int lnIndex = GetFreeParticleSlot();

            Vector3 lPos3 = new Vector3(lPos, 0f);
            Vector3 lMom3 = new Vector3(lMom, 0f);

            maParticle[lnIndex].Activate(lPos3, lMom3, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lnIndex].mColor = lColor;

            mnLastPart = lnIndex;

            return lnIndex;
        }

        /// <summary>
        /// Also sets the particle's scale growth rate, scale cap and fade-after value.
        /// </summary>
        public int AddExpandingParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor, float lrFadeAfter, float lrMaxScale, float lrScaleRate)
        {
            int lnIndex = GetFreeParticleSlot();

            maParticle[lnIndex].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lnIndex].mrScaleRate = lrScaleRate;
            maParticle[lnIndex].mrMaxScale = lrMaxScale;
            maParticle[lnIndex].mrFadeAfter = lrFadeAfter;
            maParticle[lnIndex].mColor = lColor;

            mnLastPart = lnIndex;

            return lnIndex;
        }

        /// <summary>
        /// As AddExpandingParticle, with SetFaceDirOn also called on the particle.
        /// </summary>
        public int AddDirectionalExpandingParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor, float lrFadeAfter, float lrMaxScale, float lrScaleRate)
        {
            int lnIndex = GetFreeParticleSlot();

            maParticle[lnIndex].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lnIndex].mrScaleRate = lrScaleRate;
            maParticle[lnIndex].mrMaxScale = lrMaxScale;
            maParticle[lnIndex].mrFadeAfter = lrFadeAfter;
            maParticle[lnIndex].mColor = lColor;
			maParticle[lnIndex].SetFaceDirOn();
            mnLastPart = lnIndex;

            return lnIndex;
        }

		/// <summary>
		/// Replaces, rather than adds to, each active particle's momentum: X uniform in minX to
		/// maxX, Y in minY to maxY, Z 0. Example: minX -2, maxX 2 and a draw of 0.75 give X 1.
		/// </summary>
		public void addRandomForceToAllParticles(float minX, float maxX, float minY, float maxY)
		{
			float pct_x, pct_y;

			PG2DParticle particle = null;
			
			
			for(int i = 0; i < mnNumParticles; i++)
			{
				particle = maParticle[i];
				
				if(particle.mbActive)
				{
					pct_x = (float)mRand.NextDouble();
					pct_y = (float)mRand.NextDouble();
					
					Vector3 newForce = new Vector3(minX + (maxX - minX) * pct_x,minY + (maxY - minY) * pct_y, 0f);
					
					particle.mMomentum = newForce;
				}
			}
		}
		
		/// <summary>
		/// Replaces each active particle's momentum with the unit direction away from center times
		/// a random speed between minVel and maxVel; the new momentum's Z is 1.
		/// </summary>
		public void addRandomExpandingForceToAllParticles(float minVel, float maxVel, Vector2 center)
		{
			PG2DParticle particle = null;
			
			
			for(int i = 0; i < mnNumParticles; i++)
			{
				particle = maParticle[i];
				
				if(particle.mbActive)
				{
					Vector2 particlePos = new Vector2(particle.mPos.X, particle.mPos.Y);
				
					Vector2 diff = particlePos - center;
					// Normalising a zero vector would divide by a zero length and give NaN, so a
					// particle exactly at center keeps a zero direction.
					if (diff != Vector2.Zero)
					{
						diff.Normalize();
					}
					
					float pct_scale = (float)mRand.NextDouble();
					float scale = minVel + (maxVel - minVel) * pct_scale;
					
					particle.mMomentum = new Vector3(diff * scale,1f);
				}
			}
		}
	}
}
