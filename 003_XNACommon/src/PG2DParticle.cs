/*
 * Simulates one sprite particle: Init sets the shared setup and leaves it inactive, Activate loads
 * a launch state and resets the tuning fields to defaults, and Update advances it by a time step
 * until its life runs out. Because Activate resets the public tuning fields (friction, rotation
 * speed, colour change, scale rate), callers set them after Activate and before the first Update.
 * Update moves the position with the current momentum before applying friction and gravity, so
 * those only affect the next step. With the defaults, alpha stays at 255 for the first half of
 * life and then fades linearly to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace XNACommon
{
    public class PG2DParticle
    {
        float mAspectRatio;
        ContentManager mContent;

        public Vector3 mPos;
        public Vector3 mMomentum;
        public bool mbActive;
        public Microsoft.Xna.Framework.Graphics.Model mModel;
        public float mrRotation;
        public Texture2D mSpriteTexture;
        public Vector2 mSpriteTextureOrigin;
        public Rectangle mSourceRectangle;
        public float mrScale;
        public float mrFadeAfter;
        public float mrAlpha;
        public int mArrayIndex;
        public float mrBaseAlpha;
        public float mrMaxScale;
        public float mrScaleRate;
        public Vector4 mColor;
        public Vector4 mColorMod;
        public float mRotSpeed;
        public float mrFriction;
        public bool mbGravity;
        bool mbFriction;
        float mrLifeSpan;
        float mrOriginalLife;
        public bool mbHadUpdate;

        public Vector3 mGravityDir;
        public BasicEffect mBasicEffect;
        public bool mbBounceOffZeroY;
        public bool mbFaceDir;

        /// <summary>
        /// Only clears the active flag; it is an ordinary method, not a constructor, and runs only
        /// when called explicitly.
        /// </summary>
        public void Particle()
        {
            mbActive = false;
        }

        /// <summary>
        /// Points the sprite along the XY momentum, or at angle 0 when that momentum is zero.
        /// Update then leaves this angle unchanged and throws if mRotSpeed is also non-zero.
        /// </summary>
        public void SetFaceDirOn()
        {
            mbFaceDir = true;
            Vector2 lMom = new Vector2(mMomentum.X, mMomentum.Y);
            if (lMom.X != 0.0f || lMom.Y != 0.0f)
            {
                lMom.Normalize();
                mrRotation = VectorToAngle(lMom);
            }
            else
            {
                mrRotation = 0.0f;
            }
        }

        public void Activate(Vector3 lStartPos, Vector3 lMomentum, bool lbGravity, bool lbFriction, float lLifeSpan, Texture2D lSpriteTexture, float lrScale)
        {
            mPos = lStartPos;
            mMomentum = lMomentum;

            mbGravity = lbGravity;
            mbFriction = lbFriction;
            mrLifeSpan = lLifeSpan;
            mrOriginalLife = lLifeSpan;
            // Seeds the start angle from the position, so particles launched from different spots
            // start at different rotations.
            mrRotation = mPos.X + mPos.Y;

            mSpriteTexture = lSpriteTexture;
            if (mSpriteTexture != null)
            {
                mSpriteTextureOrigin = new Vector2(mSpriteTexture.Width / 2.0f, mSpriteTexture.Height / 2.0f);
                mSourceRectangle = XNAUVCoord.GetSprite(mSpriteTexture.Width, mSpriteTexture.Height, mSpriteTexture.Width, mSpriteTexture.Height, 0);
            }
            mrScale = lrScale;
            // A particle without a texture stays inactive, so Update does nothing for it.
            mbActive = mSpriteTexture != null;
            mModel = null; // not currently supported
            mbFaceDir = false;

            mColor = Vector4.One;
            mrBaseAlpha = 0.0f;
            mRotSpeed = 0.0f;
            // Fading starts once remaining life drops below original life minus this value; with
            // this default a 2-second particle stays opaque for its first second.
            mrFadeAfter = lLifeSpan / 2;
            mrFriction = 0.98f;
            mrAlpha = 255;
            mrMaxScale = lrScale * 2.0f;
            mrScaleRate = 0.0f;
            mbHadUpdate = false;
        }

        public void Init(ContentManager lContent, float lAspectRatio)
        {
            mAspectRatio = lAspectRatio;
            mContent = lContent;
            mGravityDir = new Vector3(0,-5.0f,0);

            mbActive = false;
            mbBounceOffZeroY = false;
        }


        /// <summary>
        /// Returns radians between -PI/2 and 3PI/2: atan gives -PI/2..PI/2 and PI is added for
        /// negative X, so (-1,0) gives PI; a vertical vector gives PI/2 when pointing up and 3PI/2
        /// otherwise, including (0,0).
        /// </summary>
        float VectorToAngle(Vector2 lVector)
        {
            float lAngle = 0.0f;
            if (lVector.X != 0.0f)
            {
                lAngle = (float)Math.Atan(lVector.Y / lVector.X);
                if (lVector.X < 0.0f)
                {
                    lAngle += (float)Math.PI;
                }
            }
            else if (lVector.Y > 0.0f)
            {
                lAngle = (float)Math.PI * 0.5f;
            }
            else
            {
                lAngle = (float)Math.PI * 1.5f;
            }

            return lAngle;
        }

        /// <summary>
        /// lrStep must use the same time unit as the lifespan; friction is applied once per call
        /// whatever the step size.
        /// </summary>
        public void Update(float lrStep)
        {
            if (mbActive == true)
            {                
                mbHadUpdate = true;

                mPos += mMomentum * lrStep;
                if (mbFaceDir == true && mRotSpeed != 0.0f)
                {
                    throw new Exception("Please choose rotation speed OR FaceDir!");
                }

                if (mbFaceDir == false)
                {
                    mrRotation += mRotSpeed;
                }
                if (mbFriction == true)
                {
                    mMomentum *= mrFriction;
                }
                mrLifeSpan -= lrStep;
                // The particle is deactivated here, but the rest of this call still runs, so fade,
                // colour and scale get one last update.
                if (mrLifeSpan <= 0.0f)
                {
                    mbActive = false;
                }

                if (mrLifeSpan < mrOriginalLife - mrFadeAfter)
                {
                    // Example: original life 2 and fade-after 1 give a divisor of 1, so 0.5
                    // remaining life gives 255 * 0.5 / 1 = 127.5.
                    mrAlpha = 255.0f * (mrLifeSpan / (mrOriginalLife - mrFadeAfter));
                }

                mColor += mColorMod * lrStep;

                // Scale grows only while it is positive and not above the maximum, so it can
                // overshoot the maximum by one step before it stops.
                if (mrScale <= mrMaxScale && mrScale > 0.0f)
                {
                    mrScale += mrScaleRate * lrStep;
                }

                // Only downward Y momentum is reversed; the position is not clamped, so the
                // particle can stay slightly below zero for a step.
                if (mbBounceOffZeroY == true && mPos.Y <= 0.0f && mMomentum.Y < 0.0f)
                {
                    mMomentum.Y = -mMomentum.Y;
                }

                // mGravityDir is set only by Init; without Init it is the zero vector and gravity
                // has no effect.
                if (mbGravity == true)
                {
	                mMomentum += mGravityDir * lrStep;
                }
            }
        }

    }
}
