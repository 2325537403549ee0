/*
 * Decides how each pair of touching physics shapes reacts in the game's rules, using the BasicPart
 * stored in each Geom's Tag. HandleCollision first sorts the two parts into role slots by their
 * meType. It then applies filter rules that can cancel the contact, and finally runs gameplay
 * effects: fire, enemy hits, conveyor pushes, egg sounds, egg collection, and dust or snow
 * particles for rocks. All effects reach shared game state through each part's mGame reference.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics.Collisions;

namespace Easter
{
    /// <summary>
    /// Holds no state, so one instance can serve as the collision callback for every shape.
    /// </summary>
    public class CollisionHandler
    {
        /// <summary>
        /// Returns true to let the physics engine resolve the contact and false to make it ignore
        /// the contact, in the same way as a Farseer collision handler. Both Geoms must carry a
        /// BasicPart tag, or the method throws.
        /// </summary>
        public bool HandleCollision( Geom g1, Geom g2, ContactList contactList )
        {
            if ( g1.Tag == null )
            {
                throw new Exception( "Null tag in collision handler" );
            }
            if ( g2.Tag == null )
            {
                throw new Exception( "Null tag in collision handler" );
            }

            // A tag that is not a BasicPart makes this cast throw InvalidCastException.
            BasicPart lBdyA = ( BasicPart ) g1.Tag;
            BasicPart lBdyB = ( BasicPart ) g2.Tag;

            // Each role slot stays null unless one of the two parts has the matching type. B is
            // checked after A, so when both parts share a type, B fills the slot.
            BasicPart lBdyPlayer = null;
            BasicPart lBdyWall = null;
            BasicPart lBdyRock = null;
            BasicPart lBdyEgg = null;
            BasicPart lBdyEggTarget = null;
            BasicPart lBdyConveyor = null;
            BasicPart lBdyOnFire = null;
            BasicPart lBdyBadGuy = null;
            BasicPart lBdyNoBunny = null;
            BasicPart lBdyNoEnemy = null;
            BasicPart lBdyNoObject = null;
            BasicPart lBdyNoEgg = null;
            BasicPart lBdyDangerous = null;

            bool bIce = false;

            // Left is tested before right, so the slot ends up holding whichever conveyor matched
            // last in the order LeftA, LeftB, RightA, RightB.
            if ( lBdyA.meType == BasicPart.eBasicType.LeftConveyor )
            {
                lBdyConveyor = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.LeftConveyor )
            {
                lBdyConveyor = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.RightConveyor )
            {
                lBdyConveyor = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.RightConveyor )
            {
                lBdyConveyor = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.Player )
            {
                lBdyPlayer = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Player )
            {
                lBdyPlayer = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.Wall )
            {
                lBdyWall = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Wall )
            {
                lBdyWall = lBdyB;
            }

            // Ice fills the wall slot too and is checked after Wall. Ice therefore counts as a
            // wall for the egg sound below, while bIce sends rocks to the snow branch instead of
            // the dust branch.
            if ( lBdyA.meType == BasicPart.eBasicType.Ice )
            {
                lBdyWall = lBdyA;
                bIce = true;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Ice )
            {
                lBdyWall = lBdyB;
                bIce = true;
            }


            if ( lBdyA.meType == BasicPart.eBasicType.Rock )
            {
                lBdyRock = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Rock )
            {
                lBdyRock = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.Egg )
            {
                lBdyEgg = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Egg )
            {
                lBdyEgg = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.EggTarget )
            {
                lBdyEggTarget = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.EggTarget )
            {
                lBdyEggTarget = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.OnFire )
            {
                lBdyOnFire = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.OnFire )
            {
                lBdyOnFire = lBdyB;
            }

            if ( lBdyA.meType == BasicPart.eBasicType.Enemy )
            {
                lBdyBadGuy = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Enemy )
            {
                lBdyBadGuy = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.Enemy_Dangerous )
            {
                lBdyDangerous = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.Enemy_Dangerous )
            {
                lBdyDangerous = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.NoBunny )
            {
                lBdyNoBunny = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.NoBunny )
            {
                lBdyNoBunny = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.NoEnemy )
            {
                lBdyNoEnemy = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.NoEnemy )
            {
                lBdyNoEnemy = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.NoObject )
            {
                lBdyNoObject = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.NoObject )
            {
                lBdyNoObject = lBdyB;
            }
            if ( lBdyA.meType == BasicPart.eBasicType.NoEgg )
            {
                lBdyNoEgg = lBdyA;
            }
            if ( lBdyB.meType == BasicPart.eBasicType.NoEgg )
            {
                lBdyNoEgg = lBdyB;
            }

            //ignore stuff..
            if ( lBdyNoBunny != null && lBdyPlayer == null )
            {
                return false;
            }
            if ( lBdyNoEgg != null && lBdyEgg == null )
            {
                return false;
            }
            if ( lBdyNoObject != null && lBdyRock == null )
            {
                return false;
            }
            // NoEnemy lets both enemy kinds through, but an enemy that has been turned into OnFire
            // is ignored.
            if ( lBdyNoEnemy != null && lBdyBadGuy == null && lBdyDangerous == null )
            {
                return false;
            }

            //set players on fire
            if ( lBdyOnFire != null && lBdyPlayer != null && !lBdyPlayer.mGame.mbCreditsLevel )
            {
                lBdyPlayer.mGame.mPlayer.SetOnFire();
            }

            // Changing the enemy's type means later collisions treat it as a fire source and no
            // longer as an Enemy.
            if ( lBdyOnFire != null && lBdyBadGuy != null )
            {
                lBdyBadGuy.meType = BasicPart.eBasicType.OnFire;
            }

            //hit enemy
            if ( lBdyPlayer != null && lBdyDangerous != null )
            {
                lBdyPlayer.mGame.mbPlayerHitEnemy = true;
            }

            //conveyor..
            if ( lBdyConveyor != null )
            {
                // The force is 490 to the right, and the sign flips for a left conveyor. Eggs and
                // rocks are pushed only while their horizontal speed is under rCap, which limits
                // how fast a conveyor can carry them.
                float rConv = 490.0f;
                float rCap = 60.0f;

                if ( lBdyConveyor.meType == BasicPart.eBasicType.LeftConveyor )
                {
                    rConv = -rConv;
                }

                // The egg's body is checked for null here, but the rock's and player's bodies
                // below are not.
                if ( lBdyEgg != null && lBdyEgg.mBody != null && Math.Abs( lBdyEgg.mBody.LinearVelocity.X ) < rCap )
                {
                    // The force is applied at the first contact point.
                    lBdyEgg.mBody.ApplyForceAtWorldPoint(
                        new Vector2( rConv, 0 ), contactList[ 0 ].Position );
                }

                if ( lBdyRock != null && Math.Abs( lBdyRock.mBody.LinearVelocity.X ) < rCap )
                {
                    lBdyRock.mBody.ApplyForceAtWorldPoint(
                        new Vector2( rConv, 0 ), contactList[ 0 ].Position );
                }
                if ( lBdyPlayer != null )
                {
                    // The player gets five times the force, 2450 units, with no speed cap.
                    lBdyPlayer.mBody.ApplyForceAtWorldPoint(
                        new Vector2( rConv * 5.0f, 0 ), contactList[ 0 ].Position );
                }
            }

            //egg v wall
            if ( lBdyEgg != null && lBdyWall != null && lBdyEgg.mBody != null && lBdyEgg.mrDamper < 0.0f )
            {
                // Speed is scaled so that rImpact exceeds 0.5 above 320 units. For example, a
                // speed of 400 gives 0.625 and plays the hit sound.
                float rImpact = lBdyEgg.mBody.LinearVelocity.Length() / 640.0f;
                if ( rImpact > 0.5f )
                {
                    lBdyEgg.mrDamper = 0.35f;
                    lBdyEgg.mGame.mRenderObjects.mSFXEggHit.Play( lBdyEgg.mrVolAtten, 0.0f, lBdyEgg.mrPan, false );
                }
            }

            //egg
            if ( lBdyEgg != null && lBdyEggTarget != null )
            {
                // Any contact between an egg and an egg target counts as a collection and is still
                // resolved physically.
                lBdyEgg.EggCollected();
            }

            //rock
            bool bRockHit = false;

            // A rock on ice is left to the snow branch below, so plain walls raise dust and ice
            // raises snow.
            if ( lBdyRock != null && lBdyWall != null )
            {
                if ( !bIce )
                {
                    bRockHit = true;
                }
            }

            if ( bRockHit )
            {
                // One particle may spawn per contact point, so two contacts can produce two puffs.
                foreach ( Contact c in contactList )
                {
                    // The impact uses horizontal speed only, and the threshold 0.45 means above 27
                    // units. For example, vx = 60 gives rImpact 1.0, which is passed as the
                    // particle's final argument.
                    float rImpact = Math.Abs( lBdyRock.mBody.LinearVelocity.X ) / 60.0f;

                    if ( rImpact > 0.45f )
                    {
                        //spawn dust
                        float rAngle = ( float ) lBdyRock.mGame.mRand.NextDouble();
                        // The random X lies from -64 to 63.75, since Next excludes 256. Y lies
                        // from -32 up to 0, so the dust is thrown upward. A twelfth of the rock's
                        // velocity is then added.
                        Vector3 lVel = new Vector3( lBdyRock.mGame.mRand.Next( -256, +256 ) / 4.0f, -rAngle * 32, 0 );
                        lVel.X += lBdyRock.mBody.LinearVelocity.X / 12.0f;
                        lVel.Y += lBdyRock.mBody.LinearVelocity.Y / 12.0f;

                        Color lColor = new Color( new Vector4( 0.75f, 0.50f, 0.05f, 0.1f ) );

                        lBdyRock.mGame.mParticleSystem.AddExpandingParticle(
                            new Vector3( c.Position, 0 ), lVel, lBdyRock.mGame.mRenderObjects.mSmallGlow,
                            true, true, 0.1f, 1.0f, lColor.ToVector4(), -1.0f, 256.0f, rImpact );

                        // This sets gravity on the particle at index mnLastPart, which this code
                        // treats as the one just added, so the dust falls back down.
                        lBdyRock.mGame.mParticleSystem.maParticle[ lBdyRock.mGame.mParticleSystem.mnLastPart ].mGravityDir =
                            new Vector3( 0, 64, 0 );
                    }
                }
            }

            //rock v ice
            if ( lBdyRock != null && lBdyWall != null )
            {
                if ( bIce )
                {
                    foreach ( Contact c in contactList )
                    {
                        float rImpact = Math.Abs( lBdyRock.mBody.LinearVelocity.X ) / 60.0f;

                        // Ice uses a lower threshold than walls: 0.1, meaning above 6 units of
                        // horizontal speed.
                        if ( rImpact > 0.1f )
                        {
                            //spawn dust
                            float rAngle = ( float ) lBdyRock.mGame.mRand.NextDouble();
                            Vector3 lVel = new Vector3( lBdyRock.mGame.mRand.Next( -256, +256 ) / 4.0f, -rAngle * 32, 0 );
                            lVel.X += lBdyRock.mBody.LinearVelocity.X / 12.0f;
                            lVel.Y += lBdyRock.mBody.LinearVelocity.Y / 12.0f;

                            Color lColor = new Color( new Vector4( 0.25f, 0.85f, 1.05f, 0.1f ) );

                            // The snowflake texture, the smaller 0.05 argument and the impact
                            // scaled by 0.1 make snow puffs fainter than dust.
                            lBdyRock.mGame.mParticleSystem.AddExpandingParticle(
                                new Vector3( c.Position, 0 ), lVel, lBdyRock.mGame.mRenderObjects.mSnowFlake,
                                true, true, 0.05f, 1.0f, lColor.ToVector4(), -1.0f, 256.0f, rImpact * 0.1f );

                            lBdyRock.mGame.mParticleSystem.maParticle[ lBdyRock.mGame.mParticleSystem.mnLastPart ].mGravityDir =
                                new Vector3( 0, 64, 0 );
                        }
                    }
                }
            }

            // Every contact that gets past the filter rules is resolved normally.
            return true;
        }
    }
}
