/*
 * Builds a player character out of several pooled physics parts (body, hands, head and two-segment
 * ears) held together by Farseer joints and springs, steers it each update from the gamepad and
 * keyboard, and draws it as sprites. The constructor calls PositionPlayer, which also rebuilds the
 * whole rig when called again. Update stores the pad state in mState, turns the public hit and egg
 * flags into countdown timers, and pushes the bodies with forces, torque and joint targets. Render
 * reads those same fields and timers to pick the face and place the feet, and also sets the head
 * joint's target angle, so both methods share state every frame.
 */
using System;
using XNACommon;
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
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
namespace Easter
{
    public class Player
    {
        Game1 mGame;
        public Vector2 mPos;

        XNAUVCoord mCoord;

        /// <summary>
        /// Offset added by the D-pad, two units per update on each axis; Update shrinks it by 5%
        /// per update once mrCameraResetTime runs out.
        /// </summary>
        public Vector2 mCameraMod;
        /// <summary>
        /// Starts at 2 on any D-pad press and falls by four times the step, so the offset begins
        /// easing back after half a unit of step time without D-pad input.
        /// </summary>
        float mrCameraResetTime;

        /// <summary>
        /// Set from outside; Update turns it into a one-unit mrHitTimer, which shows the collision
        /// face in Render, and clears it.
        /// </summary>
        public bool mbEnemyHitUs;
        float mrHitTimer;
        /// <summary>
        /// Set to 1 when mbGotEgg is seen; while it is above zero Render shows the happy face.
        /// </summary>
        float mrEggTimer;

        public enum ePlayerState
        {
            Idle,
            MovingLeft,
            MovingRight,
            MovingUp,
            MovingDown,
            GotEgg,
            LevelComplete,
            Dying,
        }
        ePlayerState meState;

        public bool mbOnFire;
        public bool mbGotEgg;
        public bool mbAllEggsCollected;

        /// <summary>
        /// Grows with how hard the left stick is pushed vertically and decays by 5% per update; the
        /// stick's vertical force is applied only while this stays under 10000.
        /// </summary>
        public float mrWeightPowerLeft;

        int mnUpdates;
        float mrStateTimer;
        int mnBaseFrame;
        float mrAnimRate;

        public BasicPart mPart;
        public BasicPart mHands;
        public BasicPart mLeftEarStart;
        public BasicPart mLeftEarEnd;
        public BasicPart mRightEarStart;
        public BasicPart mRightEarEnd;
        public BasicPart mHead;

        RevoluteJoint mHeadRevolute;
        FixedAngleJoint mHeadAngleJoint;
        RevoluteJoint mLeftEarStartRevolute;
        RevoluteJoint mLeftEarEndRevolute;
        RevoluteJoint mRightEarStartRevolute;
        RevoluteJoint mRightEarEndRevolute;
        FixedAngleJoint mLeftEarStartAngleJoint;
        FixedAngleJoint mLeftEarEndAngleJoint;
        FixedAngleJoint mRightEarStartAngleJoint;
        FixedAngleJoint mRightEarEndAngleJoint;

        /// <summary>
        /// Pad state read at the start of each Update; Render also uses it to pick the left or
        /// right face.
        /// </summary>
        public GamePadState mState;

        RevoluteJoint mHandRevolute;
        FixedAngleSpring mHandSpring;

        /// <summary>
        /// Set to 1 on a jump and reduced by the step each update; a new jump needs it at or below
        /// zero, and Render uses it to spread and grow the feet.
        /// </summary>
        float mrJumpTimer;
        /// <summary>
        /// Smoothed torque kept between updates, so the body's spin builds up and dies down over
        /// several steps.
        /// </summary>
        float mrTorque;

        public Player(Game1 lGame, Vector2 lPos)
        {
            mGame = lGame;
            mPos = lPos;

            mCoord = new XNAUVCoord(1024, 1024, 128, 128);
            mnUpdates = 0;
            meState = ePlayerState.Idle;
            mrAnimRate = 8;

            // Builds the physics rig at the spawn point; the returned position is not stored.
            lPos = PositionPlayer(lPos);

            mbOnFire = false;


            

        }

        /// <summary>
        /// Frees any parts and joints from an earlier call and then builds a fresh rig at lPos,
        /// taking every part from the game's free-part pool. The head null check also covers the
        /// ears and their joints, since all are created together. Parts are placed relative to the
        /// spawn point: hands 16 below, head on it, ear segments 48 and 80 to each side and 48 up.
        /// The return value is lPos as last changed, which is the spawn point moved by (80, -48).
        /// </summary>
        public Vector2 PositionPlayer( Vector2 lPos )
        {
            Vector2 vPlayerOriginal;
            vPlayerOriginal = lPos;

            if (mPart != null)
            {
                mPart.Dispose();
            }
            if (mHands != null)
            {
                mHands.Dispose();
            }
            if (mHandRevolute != null)
            {
                mHandRevolute.Dispose();
            }
            if (mHandSpring != null)
            {
                mHandSpring.Dispose();
            }
            if (mHead != null)
            {
                mHead.Dispose();
                mLeftEarStart.Dispose();
                mLeftEarEnd.Dispose();
                mRightEarStart.Dispose();
                mRightEarEnd.Dispose();
                mHeadRevolute.Dispose();
                mHeadAngleJoint.Dispose();
                mLeftEarStartRevolute.Dispose();
                mLeftEarEndRevolute.Dispose();
                mRightEarStartRevolute.Dispose();
                mRightEarEndRevolute.Dispose();
                mLeftEarStartAngleJoint.Dispose();
                mLeftEarEndAngleJoint.Dispose();
                mRightEarStartAngleJoint.Dispose();
                mRightEarEndAngleJoint.Dispose();
            }

            mPart = null;
            mHands = null;
            mHandRevolute = null;
            mHandSpring = null;

            mPart = mGame.GetFreePart();

            mPart.GeneratePart(mGame.mRenderObjects.mPlayerCollision);

            // The main body carries the friction, the type tag and the movement forces used by
            // Update.
            mPart.mBody.Position = lPos;
            mPart.mGeom.FrictionCoefficient = 0.5f;
            mPart.mbAutoRender = false;
            mbOnFire = false;
            mPart.meType = BasicPart.eBasicType.Player;

            mHands = mGame.GetFreePart();
            mHands.GeneratePart(mGame.mRenderObjects.mPlayerHands);
            mHands.mBody.Mass *= 0.1f;
            // Hands start 16 below the body, but the revolute joint pins them at the body's own
            // position, so they swing around the body's centre.
            lPos.Y += 16;
            mHands.mBody.Position = lPos;
            mHands.meType = BasicPart.eBasicType.Player;
            mHands.mbAutoRender = false;

            mHandRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mPart.mBody, mHands.mBody, mPart.mBody.Position);
            // The angle spring keeps the hands near TargetAngle; Update eases that target toward
            // the right stick.
            mHandSpring = SpringFactory.Instance.CreateFixedAngleSpring(mGame.mPhysics, mHands.mBody, 1000f, 100f);
            mHandSpring.MaxTorque = 2100 * 250f;
            mHandSpring.TorqueMultiplier = 12500000f;
            mHandSpring.TargetAngle = 0;
            
            mHead = mGame.GetFreePart();
            mHead.GeneratePart(mGame.mRenderObjects.mPlayerFace);
            lPos = vPlayerOriginal;
            mHead.mBody.Position = lPos;
            mHead.mbAutoRender = false;
            // The head has collision turned off and a tenth of its mass, so it follows the body
            // through the revolute and soft angle joint without bumping into the level itself.
            mHead.mGeom.CollisionEnabled = false;
            mHead.mBody.Mass *= 0.1f;

            mHeadRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mPart.mBody, mHead.mBody, mPart.mBody.Position);
            mHeadAngleJoint = JointFactory.Instance.CreateFixedAngleJoint(mGame.mPhysics, mHead.mBody);
            mHeadAngleJoint.Softness = 0.85f;

            mLeftEarStart = mGame.GetFreePart();
            mLeftEarStart.GeneratePart(mGame.mRenderObjects.mPlayerEarStart);
            lPos = vPlayerOriginal;
            lPos.X -= 48;
            lPos.Y -= 48;
            mLeftEarStart.mBody.Position = lPos;
            mLeftEarStart.mbAutoRender = false;

            mLeftEarEnd = mGame.GetFreePart();
            mLeftEarEnd.GeneratePart(mGame.mRenderObjects.mPlayerEarEnd);
            lPos = vPlayerOriginal;
            lPos.X -= 80;
            lPos.Y -= 48;
            mLeftEarEnd.mBody.Position = lPos;
            mLeftEarEnd.mbAutoRender = false;

            // Each ear hinge sits 16 units inward of the segment's position: the inner segment
            // hangs from the head, and the outer one from the inner one.
            Vector2 mConnection = mLeftEarStart.mBody.Position;
            mConnection.X += 16;
            mLeftEarStartRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mLeftEarStart.mBody, mHead.mBody, mConnection);
            mConnection = mLeftEarEnd.mBody.Position;
            mConnection.X += 16;
            mLeftEarEndRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mLeftEarEnd.mBody, mLeftEarStart.mBody, mConnection);

            mLeftEarStartAngleJoint = JointFactory.Instance.CreateFixedAngleJoint(mGame.mPhysics, mLeftEarStart.mBody);
            mLeftEarStartAngleJoint.TargetAngle = 0;
            // With MaxImpulse at zero the ear angle joints apply nothing until Update raises their
            // limit.
            mLeftEarStartAngleJoint.MaxImpulse = 0;
            mLeftEarEndAngleJoint = JointFactory.Instance.CreateFixedAngleJoint(mGame.mPhysics, mLeftEarEnd.mBody);
            mLeftEarEndAngleJoint.TargetAngle = 0;
            mLeftEarEndAngleJoint.MaxImpulse = 0;

            mRightEarStart = mGame.GetFreePart();
            mRightEarStart.GeneratePart(mGame.mRenderObjects.mPlayerEarStart);
            lPos = vPlayerOriginal;
            lPos.X += 48;
            lPos.Y -= 48;
            mRightEarStart.mBody.Position = lPos;
            mRightEarStart.mbAutoRender = false;

            mRightEarEnd = mGame.GetFreePart();
            mRightEarEnd.GeneratePart(mGame.mRenderObjects.mPlayerEarEnd);
            lPos = vPlayerOriginal;
            lPos.X += 80;
            lPos.Y -= 48;
            mRightEarEnd.mBody.Position = lPos;
            mRightEarEnd.mbAutoRender = false;

            mConnection = mRightEarStart.mBody.Position;
            mConnection.X -= 16;
            mRightEarStartRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mRightEarStart.mBody, mHead.mBody, mConnection);
            mConnection = mRightEarEnd.mBody.Position;
            mConnection.X -= 16;
            mRightEarEndRevolute = JointFactory.Instance.CreateRevoluteJoint(mGame.mPhysics, mRightEarEnd.mBody, mRightEarStart.mBody, mConnection);

            mRightEarStartAngleJoint = JointFactory.Instance.CreateFixedAngleJoint(mGame.mPhysics, mRightEarStart.mBody);
            mRightEarStartAngleJoint.TargetAngle = 0;
            mRightEarStartAngleJoint.MaxImpulse = 0;
            mRightEarEndAngleJoint = JointFactory.Instance.CreateFixedAngleJoint(mGame.mPhysics, mRightEarEnd.mBody);
            mRightEarEndAngleJoint.TargetAngle = 0;
            mRightEarEndAngleJoint.MaxImpulse = 0;

            // Ear segments keep only 1% of their mass, so they flop around without dragging the
            // body.
            mRightEarStart.mBody.Mass *= 0.01f;
            mRightEarEnd.mBody.Mass *= 0.01f;
            mLeftEarStart.mBody.Mass *= 0.01f;
            mLeftEarEnd.mBody.Mass *= 0.01f;

            // All seven geoms share one collision group, which in Farseer keeps the player's own
            // parts from colliding with each other.
            mHead.mGeom.CollisionGroup = 999;
            mPart.mGeom.CollisionGroup = 999;
            mHands.mGeom.CollisionGroup = 999;
            mRightEarEnd.mGeom.CollisionGroup = 999;
            mLeftEarEnd.mGeom.CollisionGroup = 999;
            mRightEarStart.mGeom.CollisionGroup = 999;
            mLeftEarStart.mGeom.CollisionGroup = 999;

            return lPos;
        }
        
        /// <summary>
        /// The cry sound plays only on the change from not burning to burning; repeated calls just
        /// re-tag every part as OnFire.
        /// </summary>
        public void SetOnFire()
        {
            if (mbOnFire == false)
            {
                mGame.mRenderObjects.mSFXPlayerCry.Play();
            }
            mbOnFire = true;
            mPart.meType = BasicPart.eBasicType.OnFire;
            mHands.meType = BasicPart.eBasicType.OnFire;
            mLeftEarStart.meType = BasicPart.eBasicType.OnFire;
            mLeftEarEnd.meType = BasicPart.eBasicType.OnFire;
            mRightEarStart.meType = BasicPart.eBasicType.OnFire;
            mRightEarEnd.meType = BasicPart.eBasicType.OnFire;
            mHead.meType = BasicPart.eBasicType.OnFire;
        }

        public void Render( Vector2 lCamPos )
        {
            Vector2 mPos;
            float mRotation;
            float mScale;
            Color mTint;


            // Horizontal velocity over 1000 becomes a lean angle: a speed of 300 gives 0.3
            // radians, and the body sprite uses a third less of it.
            mRotation = mPart.mBody.LinearVelocity.X / 1000;
            mTint = Color.White;


            mScale = mGame.mrGameZoomScale;


            //HANDS
            mPos = mHands.mBody.Position;
            mPos -= lCamPos;

            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerRenderHands, mPos * mGame.mrGameZoomScale, null, mTint, mHands.mBody.Rotation, mHands.mOrigin, mScale, SpriteEffects.None, 0);

            float mrScaleMod;
            float mrMinScale;
            // Feet spread by the square of the jump timer, clamped to zero once the timer goes
            // negative: right after a jump (timer 1) each foot sits 36 out and 48 down, and at
            // timer 0.5 only 9 out and 12 down.
            mrScaleMod = mrJumpTimer * mrJumpTimer;
            if (mrJumpTimer < 0)
            {
                mrScaleMod = 0;
            }
            // Foot scale follows the jump timer but never drops below 0.525, so the feet shrink
            // from full size back to that floor as the jump timer runs down.
            mrMinScale = mrJumpTimer;
            if (mrMinScale < 0.525f)
            {
                mrMinScale = 0.525f;
            }

            mrMinScale *= mGame.mrGameZoomScale;


            //FOOT LEFT
            mPos = mPart.mBody.Position;
            mPos -= lCamPos;
            mPos.Y += 8 * mGame.mrGameZoomScale;
            mPos.X -= 36 * mrScaleMod;
            mPos.Y += 48 * mrScaleMod;
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerFoot, mPos * mGame.mrGameZoomScale, null, mTint, mRotation / 1.5f, new Vector2(64, 64), mrMinScale, SpriteEffects.None, 0);

            
            //FOOT RIGHT
            mPos = mPart.mBody.Position;
            mPos -= lCamPos;
            mPos.Y += 8 * mGame.mrGameZoomScale;
            mPos.X += 36 * mrScaleMod;
            mPos.Y += 48 * mrScaleMod;
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerFoot, mPos * mGame.mrGameZoomScale, null, mTint, mRotation / 1.5f, new Vector2(64, 64), mrMinScale, SpriteEffects.FlipHorizontally, 0);

            //BODY
            mPos = mPart.mBody.Position;
            mPos -= lCamPos;

            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerBody, mPos * mGame.mrGameZoomScale, null, mTint, mRotation / 1.5f, mPart.mOrigin, mScale, SpriteEffects.None, 0);

            // This sets physics state during drawing: the head joint aims at a quarter of the lean
            // (half of mRotation), so the head follows the body's tilt.
            mHeadAngleJoint.TargetAngle = mRotation / 2;
            //HEAD
            Texture2D mFace;
            // Each later check overrides the earlier ones, so the priority is stick direction,
            // then egg, then hit, and the all-eggs smile wins over all of them.
            mFace = mGame.mRenderObjects.mPlayerFace;
            if (mState.ThumbSticks.Left.X < -0.5f)
            {
                mFace = mGame.mRenderObjects.mPlayerFace_Left;
            }
            if (mState.ThumbSticks.Left.X > 0.5f)
            {
                mFace = mGame.mRenderObjects.mPlayerFace_Right;
            }
            if (mrEggTimer > 0)
            {
                mFace = mGame.mRenderObjects.mPlayerFace_Happy;
            }
            if (mrHitTimer > 0)
            {
                mFace = mGame.mRenderObjects.mPlayerFace_Collision;
            }
            
            if (mbAllEggsCollected == true)
            {
                mFace = mGame.mRenderObjects.mPlayerFace_Smile;
                // The flag is cleared once drawn, so the smile lasts only for frames in which it
                // is set again.
                mbAllEggsCollected = false;
            }

            mGame.spriteBatch.Draw(mFace, mPos * mGame.mrGameZoomScale, null, mTint, mHead.mBody.Rotation, mPart.mOrigin, mScale, SpriteEffects.None, 0);

            mPos = mLeftEarStart.mBody.Position;
            mPos -= lCamPos;
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerEarStart, mPos * mGame.mrGameZoomScale, null, mTint, mLeftEarStart.mBody.Rotation, mLeftEarStart.mOrigin, mScale, SpriteEffects.None, 0);

            mPos = mRightEarStart.mBody.Position;
            mPos -= lCamPos;
            // The right ear sprites are turned by about pi, so the same ear textures face the
            // other way.
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerEarStart, mPos * mGame.mrGameZoomScale, null, mTint, mRightEarStart.mBody.Rotation + 3.1415f, mRightEarStart.mOrigin, mScale, SpriteEffects.None, 0);

            mPos = mLeftEarEnd.mBody.Position;
            mPos -= lCamPos;
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerEarEnd, mPos * mGame.mrGameZoomScale, null, mTint, mLeftEarEnd.mBody.Rotation, mLeftEarEnd.mOrigin, mScale, SpriteEffects.None, 0);

            mPos = mRightEarEnd.mBody.Position;
            mPos -= lCamPos;
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerEarEnd, mPos * mGame.mrGameZoomScale, null, mTint, mRightEarEnd.mBody.Rotation + 3.1415f, mRightEarEnd.mOrigin, mScale, SpriteEffects.None, 0);

        }

        public void Update( float lrStep)
        {
            // The pad state is read before the zero-step return, so Render's face choice stays
            // current even when no time passes.
            mState = GamePad.GetState(mGame.mActivePlayerIndex);

            if (lrStep == 0)
            {
                return;
            }

            if (mbEnemyHitUs == true)
            {
                if (mrHitTimer < 0 )
                {
                    // Stars are spawned only if the hit timer has run out, so hits within one unit
                    // of an earlier hit just restart the timer. The loop makes 32 stars fanned
                    // upward: i = -16 gives direction (-160, -160), normalized to about (-0.71,
                    // -0.71), then scaled by a random factor from 0.75 up to 1.75 and by 120.
                    for (int i = -16; i < 16; i++)
                    {
                        Vector3 mStarVelocity;
                        mStarVelocity = new Vector3(i * 10, -160, 0);
                        mStarVelocity.Normalize();
                        mStarVelocity *= ((float)mGame.mRand.NextDouble() + 0.75f);
                        mStarVelocity *= 120f;
                        Vector3 mPos;
                        mPos = Vector3.Zero;
                        mPos.X = mPart.mBody.Position.X;
                        mPos.Y = mPart.mBody.Position.Y;
                        mGame.mParticleSystem.AddExpandingParticle(mPos, mStarVelocity, mGame.mRenderObjects.mStar, true, true, 0.5f, 2.0f, Color.White.ToVector4(), 0, 256f, 0.1f);
                        // Spin runs from -0.4 to 0.375 across the fan, and a downward gravity
                        // direction makes the stars arc back down.
                        mGame.mParticleSystem.maParticle[mGame.mParticleSystem.mnLastPart].mRotSpeed = (i / 40f);
                        mGame.mParticleSystem.maParticle[mGame.mParticleSystem.mnLastPart].mGravityDir = new Vector3(0, 64, 0);
                    }
                }
                mrHitTimer = 1.0f;
                mbEnemyHitUs = false;
            }

            if (mbGotEgg == true)
            {
                mrEggTimer = 1;
                mbGotEgg = false;
            }

            mrHitTimer -= lrStep;

            mrEggTimer -= lrStep;

            mnUpdates++;



            Vector2 mDir;
            mDir = mState.ThumbSticks.Left;

            float mrCameraModSpeed = 2;
            if (mState.IsButtonDown(Buttons.DPadLeft) == true)
            {
                mCameraMod.X -= mrCameraModSpeed;
                mrCameraResetTime = 2;
            }
            if (mState.IsButtonDown(Buttons.DPadRight) == true)
            {
                mrCameraResetTime = 2;
                mCameraMod.X += mrCameraModSpeed;
            }
            if (mState.IsButtonDown(Buttons.DPadDown) == true)
            {
                mrCameraResetTime = 2;
                mCameraMod.Y += mrCameraModSpeed;
            }
            if (mState.IsButtonDown(Buttons.DPadUp) == true)
            {
                mrCameraResetTime = 2;
                mCameraMod.Y -= mrCameraModSpeed;
            }

            mrCameraResetTime -= lrStep * 4;
            if (mrCameraResetTime < 0)
            {
                mCameraMod *= 0.95f;
            }

            float mrMaxSpeed;
            mrMaxSpeed = 0;
            // Full left-stick deflection sets a target horizontal speed of 256; the two checks
            // below push with a force of 2500 toward it and pick a spin direction of plus or minus
            // 12.
            mrMaxSpeed = mDir.X * 256;

            KeyboardState mKeyboard = Keyboard.GetState();
            
            // Holding C, B or the left shoulder raises the ears: the limits on the angle joints
            // grow every update (by 0.1 for the tips and 100 for the bases), so the ears stiffen
            // the longer the button is held.
            if (mKeyboard.IsKeyDown(Keys.C) == true || (mState.IsButtonDown(Buttons.B) == true) || (mState.IsButtonDown(Buttons.LeftShoulder) == true ))
            {
                mLeftEarEndAngleJoint.MaxImpulse += 0.1f;
                mLeftEarStartAngleJoint.MaxImpulse += 100;
                mLeftEarEndAngleJoint.TargetAngle = 0;
                mLeftEarStartAngleJoint.TargetAngle = 0.25f;

                mRightEarEndAngleJoint.MaxImpulse += 0.1f;
                mRightEarStartAngleJoint.MaxImpulse += 100;
                mRightEarEndAngleJoint.TargetAngle = 0.14f;
                mRightEarStartAngleJoint.TargetAngle = -0.25f;
                // When falling faster than 350 and the jump timer has run out, the raised ears
                // also push upward, which slows the fall.
                if (mPart.mBody.LinearVelocity.Y > 350 && mrJumpTimer < 0 )
                {
                    mPart.mBody.ApplyForce(new Vector2(0, -4000.1f));
                }
            }
            else
            {
                float mrMinImpulse;
                mrMinImpulse = 150;
                // When released, the limits fall to a tenth each update with a floor of 150, and
                // the ears aim at roughly a quarter turn down each side.
                mLeftEarEndAngleJoint.MaxImpulse *= 0.1f;
                mLeftEarStartAngleJoint.MaxImpulse *= 0.1f;

                if (mLeftEarEndAngleJoint.MaxImpulse < mrMinImpulse)
                {
                    mLeftEarEndAngleJoint.MaxImpulse = mrMinImpulse;
                }
                if (mLeftEarStartAngleJoint.MaxImpulse < mrMinImpulse)
                {
                    mLeftEarStartAngleJoint.MaxImpulse = mrMinImpulse;
                }
                mLeftEarEndAngleJoint.TargetAngle = -1.57f;
                // The base angle wobbles slowly with the update count: -1.37 plus or minus 0.135,
                // so between -1.505 and -1.235; the right ear mirrors this with a cosine over a
                // different period.
                mLeftEarStartAngleJoint.TargetAngle = -1.57f + (0.2f + (float)Math.Sin(mnUpdates / 100f) * 0.135f);


                mRightEarEndAngleJoint.MaxImpulse *= 0.1f;
                mRightEarStartAngleJoint.MaxImpulse *= 0.1f;

                if (mRightEarEndAngleJoint.MaxImpulse < mrMinImpulse)
                {
                    mRightEarEndAngleJoint.MaxImpulse = mrMinImpulse;
                }
                if (mRightEarStartAngleJoint.MaxImpulse < mrMinImpulse)
                {
                    mRightEarStartAngleJoint.MaxImpulse = mrMinImpulse;
                }
                mRightEarEndAngleJoint.TargetAngle = 1.57f;
                mRightEarStartAngleJoint.TargetAngle = 1.57f - (0.2f + (float)Math.Cos(mnUpdates / 120f) * 0.135f);

            }
            float mrHandRotation;
            mrHandRotation = mState.ThumbSticks.Right.X;

            float mrHandDir;
            // The hand target moves one fifth of the way to the right stick X each update: from 0
            // with the stick at 1 it becomes 0.2, then 0.36, then 0.488.
            mrHandDir = mHandSpring.TargetAngle - mrHandRotation;
            mrHandDir /= 5;
            mHandSpring.TargetAngle -= mrHandDir;

            float mrDesiredTorque;
            mrDesiredTorque = 0;

            float mrTorquePower;
            mrTorquePower = 2500;


            // If the speed equals the target exactly, no force is applied and the desired spin
            // stays 0.
            if (mPart.mBody.LinearVelocity.X < mrMaxSpeed)
            {
                mrDesiredTorque = 12;
                mPart.mBody.ApplyForce(new Vector2(mrTorquePower, 0));
            }

            if (mPart.mBody.LinearVelocity.X > mrMaxSpeed)
            {
                mrDesiredTorque = -12;
                mPart.mBody.ApplyForce(new Vector2(-mrTorquePower, 0));
            }
            if (mrWeightPowerLeft < 10000 )
            mPart.mBody.ApplyForce(new Vector2(0, mState.ThumbSticks.Left.Y * -2500));
            {
                // Both branches add the size of the stick's vertical reading times 1500, so
                // pushing up or down fills the value equally.
                if (mState.ThumbSticks.Left.Y * -1500 > 0)
                {
                    mrWeightPowerLeft += mState.ThumbSticks.Left.Y * -1500;
                }
                if (mState.ThumbSticks.Left.Y * -1500 < 0)
                {
                    mrWeightPowerLeft += mState.ThumbSticks.Left.Y * 1500;
                }
                mrWeightPowerLeft *= 0.95f;
            }

            float mrDesiredVel;
            // Spin is pushed toward mrDesiredTorque with a goal of 600000 torque in either
            // direction. mrTorque first loses 10%, then moves a twenty-fifth of the way to the
            // goal: from 0 it becomes 24000, and from there 45120. Holding X on the pad or the B
            // key skips this, so the body's spin is left unchanged.
            mrDesiredVel = 600000;
            float mrLinear;
            mrLinear = 0;
            if (mState.IsButtonUp(Buttons.X) == true)
            {
                if (Keyboard.GetState().IsKeyUp(Keys.B) == true)
                {
                    if (mPart.mBody.AngularVelocity > mrDesiredTorque)
                    {
                        mrLinear = -mrDesiredVel;
                    }

                    if (mPart.mBody.AngularVelocity < mrDesiredTorque)
                    {
                        mrLinear = mrDesiredVel;
                    }

                    mrTorque *= 0.9f;
                    mrHandDir = mrLinear - mrTorque;
                    mrHandDir /= 25f;
                    mrTorque += mrHandDir;
                    mPart.mBody.ApplyTorque(mrTorque);
                }
            }

            if (mState.IsButtonDown(Buttons.RightShoulder) == true || Keyboard.GetState().IsKeyDown(Keys.Space) == true)
            {
                // One jump per unit of step time: the timer resets to 1 and must count back down
                // to zero before the next jump.
                if (mrJumpTimer <= 0 )
                {
                    mPart.mBody.ApplyForce(new Vector2(0, -175000f));
                    mrJumpTimer = 1;
                    // Sound, volume and pitch are chosen from the update count: at update 37 it
                    // plays clip 2 at volume 0.85 with pitch 0.7; the other arguments are pan 0
                    // and no looping.
                    mGame.mRenderObjects.mSFXPlayerJump[mnUpdates % 5].Play(0.5f + ((mnUpdates%10)/20f), 0 + ((mnUpdates % 10) / 10f), 0, false);
                }

            }

            mrJumpTimer -= lrStep;
        }
    }
}
