// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Dynamics.Springs): springs apply a torque
// before each step. Only the members the games call.
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace FarseerGames.FarseerPhysics.Dynamics.Springs
{
    public abstract class Spring : IDisposable
    {
        internal PhysicsSimulator mSimulator;
        internal Body mBody;

        internal abstract void Apply(float lrDt);

        public void Dispose()
        {
            mSimulator?.Remove(this);
        }
    }

    // Turns a body toward TargetAngle: (k * error - damping * spin) * TorqueMultiplier, limited to MaxTorque
    // and to what reaches the target within the step, so a stiff spring does not overshoot.
    public class FixedAngleSpring : Spring
    {
        float mrSpringConstant, mrDamping;

        public float TargetAngle { get; set; }
        public float MaxTorque { get; set; } = float.MaxValue;
        public float TorqueMultiplier { get; set; } = 1;

        internal FixedAngleSpring(Body lBody, float lrSpringConstant, float lrDamping)
        {
            mBody = lBody;
            mrSpringConstant = lrSpringConstant;
            mrDamping = lrDamping;
            TargetAngle = lBody.Rotation;
        }

        internal override void Apply(float lrDt)
        {
            float lrError = TargetAngle - mBody.Rotation;
            float lrTorque = (mrSpringConstant * lrError - mrDamping * mBody.AngularVelocity) * TorqueMultiplier;
            lrTorque = MathHelper.Clamp(lrTorque, -MaxTorque, MaxTorque);
            // Farseer's spring has no such cap; it applies the clamped torque as computed.
            float lrExact = mBody.mrInertia * (lrError / lrDt - mBody.AngularVelocity) / lrDt;
            if (Math.Abs(lrTorque) > Math.Abs(lrExact))
            {
                lrTorque = lrExact;
            }
            mBody.ApplyTorque(lrTorque);
        }
    }
}
