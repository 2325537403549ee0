/*
 * Couples the Farseer rigid-body simulator with the particle fluid. Load fills both from a scene.
 * Update steps the rigid bodies, boxes the active particles, and keeps only the scene instances
 * whose boxes meet that box. Against those instances it pushes particles out, makes them stick, or
 * drains their life, then steps the fluid. Both gravities come from separate base vectors that
 * share one scale factor and one tilt rotation. Collision counts and mean particle speed are
 * handed to the sound singleton.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

using Puddle.Fluids;
using Puddle.SceneSystem;

using Puddle.SoundSystem;
#endregion

namespace Puddle.Physics
{
    /// <summary>
    /// Phsysics manager to manage the fluids and object physics
    /// </summary>
    [TypeConverter(typeof(Converter))]
    public class PhysicsManager
    {
        #region Variables

        // Epsilon for bounding box computation
        public static float Epsilon = 0.1f;

        private PhysicsSimulator physics;
        private ParticleSystem fluids;
        private AABB aabb;

        /// <summary>
        /// Only the TiltAngle setter rebuilds tiltMatrix, so writing this field directly leaves the
        /// rotation stale.
        /// </summary>
        private float tiltAngle;

        // Fluids related
        private Vector2 physicsBaseGravity = new Vector2(0.0f, 150.0f);
        /// <summary>
        /// Fluid gravity is on a much smaller scale than rigid-body gravity; Update multiplies both
        /// by gravityFactor and rotates both by tiltMatrix.
        /// </summary>
        private Vector2 fluidsBaseGravity = new Vector2(0.0f, 0.5f);
        /// <summary>
        /// Its direction starts at zero and is only set in Update. This same object is added to the
        /// fluid in Load, so rewriting Direction here steers the fluid's gravity.
        /// </summary>
        private GlobalForce fluidsGravityForce = new GlobalForce(Vector2.Zero);

        private float gravityFactor = 1.0f;
        private Matrix tiltMatrix = Matrix.Identity;

        // Optimizations related
        private ICollection<SceneInstance> intersectingInstances;
        /// <summary>
        /// Holds the sum of the active particles' velocities, not their mean; the division by the
        /// active count happens when FluidSpeed is set.
        /// </summary>
        private Vector2 averageVelocity;
        private int nbCollision;

        #endregion

        #region Properties

        [XmlIgnore]
        [Browsable(false)]
        public PhysicsSimulator Physics
        {
            get { return physics; }
        }

        [XmlElement]
        [Description("Fluids properties for the whole scene")]
        public ParticleSystem Fluids
        {
            get { return fluids; }
            set { fluids = value; }
        }

        [XmlAttribute]
        [Description("Scale to apply to the gravity for both fluids and objects")]
        public float GravityFactor
        {
            get
            {
                return gravityFactor;
            }
            set
            {
                gravityFactor = value;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public float TiltAngle
        {
            get { return tiltAngle; }
            set
            {
                tiltAngle = value;
                // The rotation uses the negative angle: at a tilt of π/2, base gravity (0, 150)
                // transforms to (150, 0).
                tiltMatrix = Matrix.CreateRotationZ(-tiltAngle);
            }
        }

        public AABB BoundingBox
        {
            get { return aabb; }
        }

        #endregion

        public PhysicsManager()
        {
            physics = new PhysicsSimulator();
            physics.InactivityController.ActivationDistance = 120.0f;
            physics.InactivityController.MaxIdleTime = 2000.0f;
            physics.InactivityController.Enabled = true;
            physics.EnableDiagnostics = false;

            fluids = new ParticleSystem();

            aabb = new AABB();
            intersectingInstances = new List<SceneInstance>();
            averageVelocity = new Vector2(0.0f);
        }

        /// <summary>
        /// Loads the scene into the physics simulator
        /// </summary>
        /// <param name="Scene"></param>
        public void Load(Scene Scene)
        {
            physics.Clear();

            foreach (SceneInstance i in Scene.Instances)
            {
                physics.Add(i.Body);
                foreach (Geom g in i.Geoms)
                {
                    physics.Add(g);
                }
                foreach (FarseerGames.FarseerPhysics.Dynamics.Joints.Joint j in i.Joints)
                {
                    physics.Add(j);
                }
            }

            fluids.Clear();

            // The force is re-added after fluids.Clear, so the two calls must stay in this order;
            // its direction is filled in by Update.
            fluids.AddForce(fluidsGravityForce);
            foreach (SceneFluid i in Scene.Fluids)
            {
                i.Generate(fluids.InfluenceRadius * 0.5f, fluids.DensityRest);
                foreach (Particle p in i.Particles)
                {
                    fluids.AddParticle(p);
                }
            }
        }

        /// <summary>
        /// Unloads the physics to release objects
        /// </summary>
        public void Unload()
        {
            physics.Clear();
            fluids.Clear();
        }

        /// <summary>
        /// Updates the physics for the scene
        /// </summary>
        /// <param name="GameTime"></param>
        /// <param name="Scene"></param>
        public void Update(GameTime GameTime, Scene Scene)
        {
            float elapsed = (float)GameTime.ElapsedGameTime.TotalSeconds;

            // Both gravities are recomputed every frame, so changes to GravityFactor or TiltAngle
            // take effect on the next update.
            Vector2 refGravity = Vector2.Transform(physicsBaseGravity * gravityFactor, tiltMatrix);
            physics.Gravity = refGravity;
            Vector2 localGravity = Vector2.Transform(fluidsBaseGravity * gravityFactor, tiltMatrix);
            fluidsGravityForce.Direction = localGravity;

            // Update physics
            physics.Update(elapsed);

            // Update fluids AABB for optimizations
            Vector2 fluidsMin = new Vector2() { X = float.MaxValue, Y = float.MaxValue };
	        Vector2 fluidsMax = new Vector2() { X = float.MinValue, Y = float.MinValue };
            // The box starts inverted (min at MaxValue, max at MinValue) and grows around each
            // active particle, padded by Epsilon; with no active particle it stays inverted. A
            // bound only moves when a particle lies beyond it, which still leaves every particle
            // inside.
            foreach (Particle p in fluids.Particles)
            {
                if (!p.IsActive)
                    continue;

                if (p.Position.X < fluidsMin.X)
                    fluidsMin.X = p.Position.X - Epsilon;
                if (p.Position.Y < fluidsMin.Y)
                    fluidsMin.Y = p.Position.Y - Epsilon;

                if (p.Position.X > fluidsMax.X)
                    fluidsMax.X = p.Position.X + Epsilon;
                if (p.Position.Y > fluidsMax.Y)
                    fluidsMax.Y = p.Position.Y + Epsilon;
            }
            aabb.Update(ref fluidsMin, ref fluidsMax);

            // Extract instances which could be close enough to fluids
            intersectingInstances.Clear();
            // This filter keeps the per-particle loop from testing every instance. Dynamic
            // instances are kept if any geometry box meets the fluid box, and the break adds each
            // one once; static instances use their stored box.
            foreach (SceneInstance i in Scene.Instances)
            {
                if (i.SceneObject.IsDynamic)
                {
                    foreach (Geom g in i.Geoms)
                    {
                        if (AABB.Intersect(g.AABB, aabb))
                        {
                            intersectingInstances.Add(i);
                            break;
                        }
                    }
                }
                else
                {
                    if (AABB.Intersect(i.StaticAABB, aabb))
                    {
                        intersectingInstances.Add(i);
                    }
                }
            }

            // Compute average
            Vector2 velocity = Vector2.Zero;
            int nbActive = 0;
            int nbColTmp = 0;
                        
            // Update fluids and collide with obstacles
            MyFeature feature;
            // Corrections write p.position directly rather than the Position setter, because the
            // setter also resets previousPosition, velocity and acceleration and would wipe the
            // particle's Verlet motion.
            foreach (Particle p in fluids.Particles)
            {
                if (!p.IsActive)
                    continue;

                velocity += p.velocity;
                nbActive++;

                Vector2 point = p.Position;
                foreach (SceneInstance i in intersectingInstances)
                {
                    if (!i.Intersect(ref point, out feature))
                        continue;

                    /// Killing zone
                    if (feature.Collision.IsKillingZone && feature.Distance < 0.0f)
                    {
                        // A rate of exactly 1 kills at once; other rates drain life per second.
                        // For example, rate 0.5 at 1/60 s per frame removes about 0.0083 per
                        // frame, so a full-life particle dies after two seconds inside.
                        if (feature.Collision.KillingRate == 1.0)
                            p.Life = 0.0f;
                        else
                            p.Life -= feature.Collision.KillingRate * elapsed;
                        
                        if (p.Life <= 0.0f)
                        {
                            SoundManager.Instance.PlayKill(feature.Collision.KillingType);
                            p.IsActive = false;
                            // Leaves the instance loop for a dead particle; the off-screen check
                            // below still runs on it.
                            break;
                        }
                    }

                    /// Normal collisions with ground
                    /// We don't want either killing zones or end zones
                    if (!feature.Collision.IsKillingZone && !feature.Collision.IsEndZone)
                    {
                        if (feature.Distance < 0.0f)
                        {
                            // Slip vector
                            Vector2 normal = feature.Normal;

                            /// Temporary collision hack
                            Vector2 speed = p.velocity;
                            // Splits the stored velocity into normal and tangential parts, scales
                            // the tangential part by Slip, then moves back by half the result.
                            // With velocity (0, 10) and normal (0, 1), velN is (0, 10) and velT is
                            // zero, so the particle moves by (0, -5).
                            Vector2 velN = Vector2.Dot(speed, normal) * normal;
                            Vector2 velT = speed - velN;
                            Vector2 outSpeed = velN + feature.Collision.Slip * velT;
                            p.position -= outSpeed * 0.5f;

                            point = p.Position;
                            // Queries the moved point again; if it is still inside, subtracting
                            // the normal times the negative distance moves it along the normal by
                            // the remaining depth.
                            if (i.Intersect(ref point, out feature)
                                && feature.Distance < 0.0f)
                            {
                                p.position -= feature.Normal * feature.Distance;
                            }
                            nbColTmp++;
                        }
                        
                        /// Sticking zone
                        else if (feature.Collision.IsSticky && feature.Distance <= feature.Collision.DStick)
                        {
                            // Reached only when the distance is not negative and is within DStick.
                            // The pull is zero at the surface and at DStick and largest halfway:
                            // KStick 1, DStick 4 and distance 2 give 0.5 × 1 × 2 × 0.5 = 0.5
                            // against the normal.
                            Vector2 normal = feature.Normal;
                            float distance = feature.Distance;
                            Vector2 stickVel = 0.5f * feature.Collision.KStick * distance *
                                (1.0f - distance / feature.Collision.DStick) * normal;
                            p.position -= stickVel;
                        }
                    }
                }

                // Particles farther from the camera target than the screen diagonal lose 0.2 life
                // per second, so a full-life particle is deactivated after five seconds out there.
                float dist = Vector2.Distance(p.position, Scene.Camera.LookAt);
                if (dist > LetterBoxComponent.Diagonal)
                {
                    p.Life -= 0.2f * elapsed;
                    if (p.Life <= 0.0f)
                    {
                        p.IsActive = false;
                    }
                }
            }

            // Sound splash effect
            if (nbColTmp > nbCollision + fluids.Particles.Count / 20)
            {
                // A splash plays when penetrations rise by more than a twentieth of all particles,
                // inactive ones included. With 400 particles and 30 last frame, more than 50 are
                // needed now.
                SoundManager.Instance.PlaySplash();
            }

            nbCollision = nbColTmp;
            averageVelocity = velocity;

            // The magnitude of the mean velocity, scaled by 0.1; Math.Max prevents division by
            // zero when no particle is active. A sum of (300, 400) over 100 particles gives 500 /
            // 100 × 0.1 = 0.5. The fluid step then runs after all of this frame's corrections.
            SoundManager.Instance.FluidSpeed = (averageVelocity.Length() / Math.Max(nbActive, 1)) * 0.1f;
            
            // Update SPH particles
            fluids.Update(GameTime);
        }

        /// <summary>
        /// Converter for the property grid
        /// </summary>
        public class Converter : ExpandableObjectConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(PhysicsManager))
                    return true;

                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                // Shows a fixed caption instead of the type name in the property grid cell.
                if (destinationType == typeof(string) && value is PhysicsManager)
                    return "Edit physics properties";

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
