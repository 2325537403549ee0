#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.Fluids
{
    /// <summary>
    /// Abstract class for forces to interact with other particles which lies within the influence radius.
    /// </summary>
    abstract class ParticleForce
    {
        /// <summary>
        /// Whether the attract is active or not
        /// </summary>
        protected bool active;

        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
            }
        }

        public ParticleForce(bool active)
        {
            this.active = active;
        }

        /// <summary>
        /// Applies the spring force to each particles
        /// </summary>
        /// <param name="p1">First particle of the spring</param>
        /// <param name="p2">Second particle of the spring</param>
        abstract public void Apply(Particle p1, Particle p2);
    }

    /// <summary>
    /// Per-particle force that needs no neighbour. GlobalForce derives from it, and each Apply call
    /// acts on one particle only.
    /// </summary>
    abstract class GlobalParticleForce
    {
        /// <summary>
        /// Whether the attract is active or not
        /// </summary>
        protected bool active;

        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
            }
        }

        public GlobalParticleForce(bool active)
        {
            this.active = active;
        }

        /// <summary>
        /// Applies the force to a particle
        /// </summary>
        /// <param name="p1">Particle to apply the force to</param>
        abstract public void Apply(Particle p1);
    }

    /// <summary>
    /// Abstract class for global forces to interact all particles.
    /// </summary>
    abstract class Force
    {
        /// <summary>
        /// Whether the attract is active or not
        /// </summary>
        protected bool active;

        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
            }
        }

        public Force(bool active)
        {
            this.active = active;
        }

        /// <summary>
        /// Applies the spring force to each particles
        /// </summary>
        /// <param name="p">Particle to apply the force as an acceleration</param>
        abstract public void Apply(Particle p);
    }

    /// <summary>
    /// Gravity-like force to attract or reject particles from its reference position
    /// </summary>
    class FieldForce : Force
    {
        /// <summary>
        /// Position of the field in space
        /// </summary>
        protected Vector2 position;

        /// <summary>
        /// Strength of the force
        /// </summary>
        protected float strength;

        /// <summary>
        /// Radius of the field
        /// </summary>
        protected float radius;

        /// <summary>
        /// Whether the field is attracting or repulsing
        /// </summary>
        protected bool attract;

        public Vector2 Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        public bool Attract
        {
            get
            {
                return attract;
            }
            set
            {
                attract = value;
            }
        }

        /// <summary>
        /// New fields start active.
        /// </summary>
        public FieldForce(Vector2 position, float strength, float radius) : this(position, strength, radius, true) { }

        public FieldForce(Vector2 position, float strength, float radius, bool active) : base(active)
        {
            this.position = position;
            this.strength = strength;
            this.radius = radius;
            // Every constructor sets attract to true, so a repulsing field needs the Attract
            // setter afterwards.
            this.attract = true;
        }

        public override void Apply(Particle p)
        {
            Vector2 dir;
            // The vector points from the particle toward the field position, so a positive
            // displace pulls the particle in.
            Vector2.Subtract(ref position, ref p.position, out dir);

            float distance = dir.Length();

            // Falls off linearly to zero at the edge of the field. For example, strength 10,
            // radius 20 and distance 5 give 10 * 15 / 20 = 7.5. Any distance of radius or more
            // gives 0.
            float displace = strength * MathHelper.Clamp(radius - distance, 0.0f, radius) / radius;

            dir.Normalize();
            Vector2.Multiply(ref dir, displace, out dir);
            // The sign flip happens after scaling, so repulsion has the same magnitude as
            // attraction.
            Vector2.Multiply(ref dir, attract ? 1 : -1, out dir);

            p.ApplyForce(dir);
        }
    }

    class GlobalForce : GlobalParticleForce
    {
        private Vector2 direction;

        public Vector2 Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public GlobalForce(Vector2 direction) : this(direction, true) { }

        public GlobalForce(Vector2 direction, bool active) : base(active)
        {
            this.direction = direction;
        }
        public override void Apply(Particle p1)
        {
            // The same direction is applied unscaled on every call, so its magnitude is a
            // per-update amount and not per second.
            p1.ApplyForce(direction);
        }
    }
}
