#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Puddle;
#endregion

namespace Puddle.Fluids
{
    /// <summary>
    /// Particle with Verlet physics for position : http://en.wikipedia.org/wiki/Verlet_integration
    /// </summary>
    public class Particle : ISpatialPosition 
    {
        /// <summary>
        /// Position in space for the actual time
        /// </summary>
        public Vector2 position;

        /// <summary>
        /// Position in space for the previous time
        /// </summary>
        public Vector2 previousPosition;

        /// <summary>
        /// Velocity between positions in the past
        /// </summary>
        public Vector2 velocity;

        /// <summary>
        /// Acceleration vector for the particle
        /// </summary>
        private Vector2 acceleration;

        /// <summary>
        /// Whether the particle is active or not
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Damping parameter
        /// </summary>
        private float damping;

        /// <summary>
        /// Mass of the particle
        /// </summary>
        private float mass;

        /// <summary>
        /// SPH density of the particle
        /// </summary>
        private float density;

        /// <summary>
        /// Life of the particle, range between [0,1]
        /// </summary>
        private float life;
        
        /// <summary>
        /// Index of the particle in the simulation
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Density of the particle, used for SPH
        /// </summary>
        public float Density { get { return density; } set { density = value; } }

        /// <summary>
        /// Sets the life of the particle 0 means dead
        /// </summary>
        public float Life { get { return life; } set { life = MathHelper.Clamp(value, 0.0f, 1.0f); } }

        /// <summary>
        /// Is the particle alive and will be updated ?
        /// </summary>
        public bool IsActive { get { return isActive; } set { isActive = value; } }

        public Particle() : this(new Vector2(0.0f)) { }

        public Particle(Vector2 position)
        {
            this.position = position;
            previousPosition.X = position.X;
            previousPosition.Y = position.Y;

            velocity.X = 0.0f;
            velocity.Y = 0.0f;

            acceleration.X = 0.0f;
            acceleration.Y = 0.0f;

            damping = 1.0f;

            mass = 1.0f;

            life = 1.0f;

            Index = 0;
        }

        /// <summary>
        /// Position of the particle
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;

                previousPosition.X = value.X;
                previousPosition.Y = value.Y;

                velocity.X = 0;
                velocity.Y = 0;

                acceleration.X = 0;
                acceleration.Y = 0;
            }
        }

        /// <summary>
        /// Applies a force to the particle
        /// </summary>
        /// <param name="f">Force vector</param>
        public void ApplyForce(Vector2 f)
        {
            acceleration.X += f.X * mass;
            acceleration.Y += f.Y * mass;
        }

        /// <summary>
        /// Apply velocity to the particle
        /// </summary>
        /// <param name="f"></param>
        public void ApplyVelocity(Vector2 f)
        {
            previousPosition.X -= f.X;
            previousPosition.Y -= f.Y;
        }

        /// <summary>
        /// Update the actual position vector through damped Verlet integration
        /// </summary>
        /// <param name="timeStep">Size of the timestep between updates</param>
        public void Update(float timeStep)
        {
            float ddt = timeStep * timeStep;
            float tmpX = damping * (position.X - previousPosition.X + acceleration.X * ddt);
            float tmpY = damping * (position.Y - previousPosition.Y + acceleration.Y * ddt);

            previousPosition.X = position.X;
            previousPosition.Y = position.Y;

            position.X += tmpX;
            position.Y += tmpY;

            acceleration.X = 0.0f;
            acceleration.Y = 0.0f;
        }

        public void UpdateVelocity(float timeStep)
        {
            velocity.X = (position.X - previousPosition.X) / timeStep;
            velocity.Y = (position.Y - previousPosition.Y) / timeStep;
        }
    }
}
