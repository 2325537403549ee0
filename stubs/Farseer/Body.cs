// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Dynamics): a rigid body whose Position is its
// centre of mass. Only the members the games call, plus what the simulator needs internally.
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Mathematics;
#endregion

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body : IDisposable
    {
        float mrMass = 1;
        internal float mrInertia = 1;   // moment of inertia, scaled along with Mass
        internal Vector2 mForce;
        internal float mrTorque;
        internal bool mbDisposed;
        internal PhysicsSimulator mSimulator;

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public bool IsStatic { get; set; }

        public float Mass
        {
            get { return mrMass; }
            set
            {
                if (value <= 0) throw new ArgumentException("Mass must be positive.");
                mrInertia *= value / mrMass;
                mrMass = value;
            }
        }

        internal float InverseMass
        {
            get { return IsStatic ? 0 : 1 / mrMass; }
        }

        internal float InverseInertia
        {
            get { return IsStatic ? 0 : 1 / mrInertia; }
        }

        public void ApplyForce(Vector2 lForce)
        {
            mForce += lForce;
        }

        public void ApplyTorque(float lrTorque)
        {
            mrTorque += lrTorque;
        }

        public void ApplyForceAtWorldPoint(Vector2 lForce, Vector2 lPoint)
        {
            mForce += lForce;
            mrTorque += Polygon.Cross(lPoint - Position, lForce);
        }

        // Velocity of the body's material at a world point.
        internal Vector2 VelocityAt(Vector2 lArm)
        {
            return LinearVelocity + new Vector2(-AngularVelocity * lArm.Y, AngularVelocity * lArm.X);
        }

        // Applies an impulse at an arm (world point minus Position).
        internal void ApplyImpulse(Vector2 lImpulse, Vector2 lArm)
        {
            LinearVelocity += lImpulse * InverseMass;
            AngularVelocity += Polygon.Cross(lArm, lImpulse) * InverseInertia;
        }

        public void Dispose()
        {
            mbDisposed = true;
            mSimulator?.Remove(this);
        }
    }
}
