/*
 * Builds a physics enemy from parts taken from the game and steers it each step. Turtles are a
 * body joined to two wheels by revolute joints. The bouncer is a body with four feet on pin joints
 * and two eyes on revolute joints. Create must run before Update, Render or Dispose, because those
 * read the parts it assigns. Update sends each step to the turtle or jump logic by type, and the
 * turtle path also drives a looping sound. Render draws only the turtle head, and Dispose releases
 * the parts, joints and sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;

namespace Easter
{
    public class Enemy
    {
        /// <summary>
        /// Supplies the free parts, textures, physics simulator, sounds, zoom and sprite batch that
        /// every method here uses.
        /// </summary>
        Game1 mGame;

        public enum eEnemyType
        {
            PusherTurtle,
            SpikerTurtle,
            Bouncer,
        };

        /// <summary>
        /// Set in Create, and it decides which parts exist and which update and render branches
        /// run.
        /// </summary>
        public eEnemyType meType;

        BasicPart mBody;
        BasicPart mWheelL;
        BasicPart mWheelR;
        RevoluteJoint mLeftWheelJoint;
        RevoluteJoint mRightWheelJoint;
        PinJoint[] mFeetJoint;
        BasicPart[] mFeet;
        BasicPart mEyeL;
        BasicPart mEyeR;
        RevoluteJoint mLeftEyeJoint;
        RevoluteJoint mRightEyeJoint;
        SoundEffectInstance mSFXLoop;
        Texture2D mHeadTex;

        //movement
        bool mbGoingLeft;
        /// <summary>
        /// Goes up only on steps longer than 0.001, so paused frames don't advance the turtle's
        /// 600-update reversal or the bouncer's 240-update cycle.
        /// </summary>
        int mnUpdates;

        /// <summary>
        /// Turtle wheel torque size: it grows by 100 each update up to 50000, goes back to zero at
        /// each scheduled reversal and is halved when the turtle is stuck.
        /// </summary>
        float mrTorque;

        /// <summary>
        /// The value -2 set after unsticking gives slack: about 3 units of slow stepping must pass
        /// before the next forced reversal.
        /// </summary>
        float mrTimeStuck; //how long the part hasn't moved

        /// <summary>
        /// Set as the collision group of the body, wheels and eyes, so Farseer skips contacts among
        /// them. It also shifts the bouncer's jump phase.
        /// </summary>
        int mnUniqueID; //different enemies appear/disappear as you exit/return to screens

        public Enemy( Game1 lGame )
        {
            mGame = lGame;
        }

        /// <summary>
        /// The spawn point is raised 32 first. For example, with a pusher at (100,500) the wheels
        /// go to (56,468) and (144,468), and the body 22 higher to (100,446). A spiker body is 20
        /// higher instead.
        /// </summary>
        public void Create( Vector2 lPos, int lnUniqueID, eEnemyType leType )
        {
            mnUpdates = 0;

            mnUniqueID = lnUniqueID;

            meType = leType;
            lPos.Y -= 32.0f;

            if ( leType == eEnemyType.PusherTurtle || leType == eEnemyType.SpikerTurtle )
            {
                Vector2 lPosLeft = lPos;
                Vector2 lPosRight = lPos;
                lPosLeft.X -= 44.0f;
                lPosRight.X += 44.0f;

                Texture2D lWheelTex = mGame.mRenderObjects.mTurtleWheel;
                if ( leType == eEnemyType.SpikerTurtle )
                {
                    lWheelTex = mGame.mRenderObjects.mSpikerWheel;
                }

                //wheels
                mWheelL = mGame.GetFreePart();
                mWheelL.GeneratePart( lWheelTex );
                mWheelL.mbAutoRender = true;

                mWheelL.mBody.Position = lPosLeft;
                mWheelL.mGeom.CollisionGroup = mnUniqueID;
                
                mWheelR = mGame.GetFreePart();
                mWheelR.GeneratePart( lWheelTex );
                mWheelR.mbAutoRender = true;

                mWheelR.mBody.Position = lPosRight;
                mWheelR.mGeom.CollisionGroup = mnUniqueID;

                // Wheels are made lighter and given high friction so torque on them grips the
                // ground and moves the heavier body.
                mWheelL.mBody.Mass *= 0.1f;
                mWheelR.mBody.Mass *= 0.1f;
                mWheelL.mGeom.FrictionCoefficient = 10.0f;
                mWheelR.mGeom.FrictionCoefficient = 10.0f;

                mWheelL.meType = BasicPart.eBasicType.Enemy;
                mWheelR.meType = BasicPart.eBasicType.Enemy;

                //pusher
                if ( leType == eEnemyType.PusherTurtle )
                {
                    mHeadTex = mGame.mRenderObjects.mTurtleHead;
                    //body
                    lPos.Y -= 22;
                    mBody = mGame.GetFreePart();
                    mBody.GeneratePart( mGame.mRenderObjects.mTurtleBody );
                    mBody.mbAutoRender = true;

                    mBody.mBody.Position = lPos;
                    mBody.mGeom.CollisionGroup = mnUniqueID;
                    mBody.meType = BasicPart.eBasicType.Enemy;
                }

                //spiker
                if ( leType == eEnemyType.SpikerTurtle )
                {
                    mHeadTex = mGame.mRenderObjects.mSpikerHead;
                    //body
                    lPos.Y -= 20;
                    mBody = mGame.GetFreePart();
                    mBody.GeneratePart( mGame.mRenderObjects.mSpikerBody );
                    mBody.mbAutoRender = true;

                    mBody.mBody.Position = lPos;
                    mBody.mGeom.CollisionGroup = mnUniqueID;
                    // Only the spiker body is marked dangerous. The pusher body and both wheels
                    // are plain Enemy type.
                    mBody.meType = BasicPart.eBasicType.Enemy_Dangerous;
                }

                //attach
                mLeftWheelJoint = JointFactory.Instance.CreateRevoluteJoint( mGame.mPhysics, mBody.mBody, mWheelL.mBody, mWheelL.mBody.Position );
                mRightWheelJoint = JointFactory.Instance.CreateRevoluteJoint( mGame.mPhysics, mBody.mBody, mWheelR.mBody, mWheelR.mBody.Position );
                mLeftWheelJoint.Softness = 0.45f;
                mRightWheelJoint.Softness = 0.45f;
            }
            if ( meType == eEnemyType.Bouncer )
            {
                mFeet = new BasicPart[ 4 ];
                for ( int c = 0; c < 4; c++ )
                {
                    mFeet[ c ] = mGame.GetFreePart();

                    mFeet[ c ].GeneratePart( mGame.mRenderObjects.mBouncerFeet );
                    mFeet[ c ].mbAutoRender = true;

                    mFeet[ c ].mBody.Mass *= 0.05f;
                    mFeet[ c ].mGeom.FrictionCoefficient = 10.0f;
                    mFeet[ c ].meType = BasicPart.eBasicType.Enemy;
                }

                mBody = mGame.GetFreePart();
                mBody.GeneratePart( mGame.mRenderObjects.mBouncerBody );
                mBody.mbAutoRender = true;

                mBody.mGeom.FrictionCoefficient = 10.0f;
                mBody.mBody.Mass *= 0.1f;

                mBody.mGeom.CollisionGroup = mnUniqueID;

                mBody.mBody.Position = lPos;

                //set feet start positions

                float r = 48.0f;
                mFeet[ 0 ].mBody.Position = lPos + new Vector2( -r, 0 );
                mFeet[ 1 ].mBody.Position = lPos + new Vector2( r, 0 );
                mFeet[ 2 ].mBody.Position = lPos + new Vector2( 0, -r );
                mFeet[ 3 ].mBody.Position = lPos + new Vector2( 0, +r );

                //join feet to body
                mFeetJoint = new PinJoint[ 4 ];
                for ( int c = 0; c < 4; c++ )
                {
                    // Pins join the centres of body and foot. UpdateJumpType sets the distance
                    // between them through TargetDistance.
                    mFeetJoint[ c ] = JointFactory.Instance.CreatePinJoint( mGame.mPhysics, mBody.mBody, Vector2.Zero, mFeet[ c ].mBody, Vector2.Zero );
                    mFeetJoint[ c ].Softness = 0.001f; //must be non zero!
                }

                //googly eyes
                mEyeL = mGame.GetFreePart();
                mEyeL.GeneratePart( mGame.mRenderObjects.mGooglyEyes );

                mEyeR = mGame.GetFreePart();
                mEyeR.GeneratePart( mGame.mRenderObjects.mGooglyEyes );

                mEyeL.mBody.Position = lPos + new Vector2( -32.0f, 0 );
                mEyeR.mBody.Position = lPos + new Vector2( 32.0f, 0 );

                mEyeL.mGeom.CollisionGroup = mnUniqueID;
                mEyeR.mGeom.CollisionGroup = mnUniqueID;

                mEyeL.mBody.Mass *= 0.1f;
                mEyeR.mBody.Mass *= 0.1f;

                // Each eye pivots 5 units below its centre, so the eye can swing as the body
                // moves.
                mLeftEyeJoint = JointFactory.Instance.CreateRevoluteJoint( mGame.mPhysics, mBody.mBody, mEyeL.mBody, mEyeL.mBody.Position + new Vector2( 0, 5 ) );
                mRightEyeJoint = JointFactory.Instance.CreateRevoluteJoint( mGame.mPhysics, mBody.mBody, mEyeR.mBody, mEyeR.mBody.Position + new Vector2( 0, 5 ) );

                mBody.meType = BasicPart.eBasicType.Enemy;
            }
        }

        /// <summary>
        /// A step of 0.001 or less counts as paused: the counter stays put and the bouncer isn't
        /// updated. The turtle logic still runs so its sound keeps tracking, and a zero step
        /// applies no torque.
        /// </summary>
        public void Update( float lrStep )
        {
            if ( lrStep > 0.001f )
            {
                mnUpdates++;
            }

            //turtle enemies
            if ( meType == eEnemyType.PusherTurtle || meType == eEnemyType.SpikerTurtle )
            {
                UpdateTurtleType( lrStep );
            }

            if ( meType == eEnemyType.Bouncer && lrStep > 0.001f )
            {
                UpdateJumpType();
            }
        }

        /// <summary>
        /// The phase is (id*10 + updates) % 240, so neighbouring IDs are offset by 10 updates. For
        /// example, id 3 at update 90 gives 120: the jump phase, where stiff pins push the feet out
        /// to 256 and the jump sound plays. Phases 0–119 hold stiff pins at 72 with torque -5000,
        /// and 121–239 relax the pins to 48 with softness 1.9 and torque 25000.
        /// </summary>
        void UpdateJumpType()
        {
            float rTargetDistance = 48.0f;
            float rSoftness = 1.9f;
            //bounce every 120
            if ( ( mnUniqueID * 10 + mnUpdates ) % 240 == 120 )
            {
                rTargetDistance = 256.0f;
                rSoftness = 0.00001f;
                mGame.mRenderObjects.mSFXBadJump.Play( mBody.mrVolAtten, 0.0f, mBody.mrPan, false );
            }
            else if ( ( mnUniqueID * 10 + mnUpdates ) % 240 <= 120 )
            {
                rTargetDistance = 72.0f;
                rSoftness = 0.00001f;
                mBody.mBody.ApplyTorque( -5000.0f );
            }
            else
            {
                mBody.mBody.ApplyTorque( 25000.0f );
            }

            //apply to all feet
            for ( int c = 0; c < 4; c++ )
            {
                mFeetJoint[ c ].TargetDistance = rTargetDistance;
                mFeetJoint[ c ].Softness = rSoftness;
            }
        }

        void UpdateTurtleType( float lrStep )
        {
            // The first call starts the loop at zero volume and keeps the instance. Later calls
            // set pitch from horizontal speed: 0 gives -1, 600 gives -0.5 and 1200 gives 0. Volume
            // is attenuation + pitch*0.5 + 0.25, clamped to 0..1.
            if ( mSFXLoop == null )
            {
                mSFXLoop = mGame.mRenderObjects.mSFXBadGuyLoop.Play( 0.0f, 0.0f, 0.0f, true );
            }
            else
            {
                mSFXLoop.Pan = mBody.mrPan;
                mSFXLoop.Pitch = ( -1.0f + Math.Abs( mBody.mBody.LinearVelocity.X ) / 1200.0f );
                mSFXLoop.Volume = MathHelper.Clamp( mBody.mrVolAtten + mSFXLoop.Pitch * 0.5f + 0.25f, 0.0f, 1.0f );
            }

            // Every 600 counted updates the turtle turns around and its torque starts ramping up
            // again from zero.
            if ( mnUpdates % 600 == 0 && lrStep > 0.001f )
            {
                mbGoingLeft = !mbGoingLeft;
                mrTorque = 0.0f;
            }
            if ( mrTorque < 50000.0f )
            {
                mrTorque += 100.0f;
            }

            float rTorque = mrTorque;
            float rTopSpeed = 120.0f;
            if ( lrStep == 0.0f )
            {
                rTopSpeed = 0.0f;
            }
            if ( mbGoingLeft )
            {
                rTorque = -rTorque;
            }

            // Velocity is mirrored so rLinVel is speed in the direction of travel. Wheels are
            // driven only below a top speed of 120, and each wheel only while it spins slower than
            // 15.
            float rLinVel = mBody.mBody.LinearVelocity.X;
            if ( mbGoingLeft )
            {
                rLinVel = -rLinVel;
            }
            if ( rLinVel < rTopSpeed && lrStep > 0.0f )
            {
                if ( Math.Abs( mWheelL.mBody.AngularVelocity ) < 15.0f )
                {
                    mWheelL.mBody.ApplyTorque( rTorque );
                }
                if ( Math.Abs( mWheelR.mBody.AngularVelocity ) < 15.0f )
                {
                    mWheelR.mBody.ApplyTorque( rTorque );
                }
            }

            //detect if wheels are fried / earthbound
            if ( Math.Abs( rLinVel ) < 10.0f )
            {
                mrTimeStuck += lrStep;
                if ( mrTimeStuck > 1.0f )
                {
                    mbGoingLeft = !mbGoingLeft;
                    mrTorque *= 0.5f;
                    mrTimeStuck = -2.0f;
                }
            }
            else
            {
                mrTimeStuck = 0;
            }

            // The softer value set here on every update replaces the 0.45 from Create.
            mLeftWheelJoint.Softness = 1.945f;
            mRightWheelJoint.Softness = 1.945f;
        }

        /// <summary>
        /// The head is drawn at the body's screen position, shifted along AngleToVector(rotation
        /// minus a quarter turn) by x velocity clamped to ±72. It is mirrored when moving in +x,
        /// with origin (17,13) and twice the zoom scale.
        /// </summary>
        public void Render( Vector2 lCameraPos )
        {
            if ( meType == eEnemyType.PusherTurtle || meType == eEnemyType.SpikerTurtle )
            {
                Vector2 lPos = mBody.mBody.Position - lCameraPos;
                SpriteEffects lFX = SpriteEffects.None;

                float rHeadSpinSpeed = mBody.mBody.LinearVelocity.X;
                if ( rHeadSpinSpeed < -72.0f )
                {
                    rHeadSpinSpeed = -72.0f;
                }
                if ( rHeadSpinSpeed > 72.0f )
                {
                    rHeadSpinSpeed = 72.0f;
                }

                Vector2 lVector = mGame.mRenderProperties.AngleToVector( mBody.mBody.Rotation - ( float ) Math.PI / 2.0f );
                lPos += lVector * rHeadSpinSpeed;

                if ( rHeadSpinSpeed > 0.0f )
                {
                    lFX = SpriteEffects.FlipHorizontally;
                }

                mGame.spriteBatch.Draw( mHeadTex, lPos * mGame.mrGameZoomScale, null, Color.White, mBody.mBody.Rotation, new Vector2( 17, 13 ), mGame.mrGameZoomScale * 2.0f, lFX, 0.0f );
            }
        }

        /// <summary>
        /// Each part is disposed and nulled, and its joint is disposed with it, so a second call
        /// skips what is already gone. The feet loop checks mFeet first, since turtles never create
        /// it.
        /// </summary>
        public void Dispose()
        {
            if ( mBody != null )
            {
                mBody.Dispose();
                mBody = null;
            }
            if ( mWheelL != null )
            {
                mWheelL.Dispose();
                mWheelL = null;
                mLeftWheelJoint.Dispose();
            }
            if ( mWheelR != null )
            {
                mWheelR.Dispose();
                mWheelR = null;
                mRightWheelJoint.Dispose();
            }
            if ( mEyeL != null )
            {
                mEyeL.Dispose();
                mEyeL = null;
                mLeftEyeJoint.Dispose();
            }
            if ( mEyeR != null )
            {
                mEyeR.Dispose();
                mEyeR = null;
                mRightEyeJoint.Dispose();
            }

            if ( mSFXLoop != null )
            {
                mSFXLoop.Stop();
                mSFXLoop = null;
            }

            for ( int c = 0; c < 4; c++ )
            {
                if ( mFeet != null && mFeet[ c ] != null )
                {
                    mFeet[ c ].Dispose();
                    mFeet[ c ] = null;
                    mFeetJoint[ c ].Dispose();
                }
            }
        }
    }
}
