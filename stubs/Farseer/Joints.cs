// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics.Dynamics.Joints): joints solved as velocity
// impulses with a positional bias; Softness makes them give. Only the members the games call.
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Mathematics;
#endregion

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint : IDisposable
    {
        /// <summary>
        /// BiasFactor is one shared constant here that no joint can change. In Farseer 2.x, each
        /// joint has its own settable BiasFactor property, which starts at 0.2.
        /// </summary>
        internal const float BiasFactor = 0.2f;   // share of the position error corrected each step
        internal PhysicsSimulator mSimulator;
        internal Body[] maBodies;

        public float Softness { get; set; }

        internal static Vector2 Rotate(Vector2 lV, float lrAngle)
        {
            float lrC = (float)Math.Cos(lrAngle);
            float lrS = (float)Math.Sin(lrAngle);
            return new Vector2(lrC * lV.X - lrS * lV.Y, lrS * lV.X + lrC * lV.Y);
        }

        // Once a step, before Solve.
        internal abstract void PreStep(float lrInvDt);

        // Several times a step.
        internal abstract void Solve();

        public void Dispose()
        {
            mSimulator?.Remove(this);
        }
    }

    // Holds a point of each body together (a hinge).
    public class RevoluteJoint : Joint
    {
        Vector2 mLocalA, mLocalB, mArmA, mArmB, mBias, mImpulse;
        float mrK11, mrK12, mrK22;    // inverse of the effective mass matrix

        internal RevoluteJoint(Body lBodyA, Body lBodyB, Vector2 lAnchor)
        {
            maBodies = new[] { lBodyA, lBodyB };
            mLocalA = Rotate(lAnchor - lBodyA.Position, -lBodyA.Rotation);
            mLocalB = Rotate(lAnchor - lBodyB.Position, -lBodyB.Rotation);
        }

        internal override void PreStep(float lrInvDt)
        {
            Body lA = maBodies[0], lB = maBodies[1];
            mArmA = Rotate(mLocalA, lA.Rotation);
            mArmB = Rotate(mLocalB, lB.Rotation);
            float lrM = lA.InverseMass + lB.InverseMass;
            float lrIA = lA.InverseInertia, lrIB = lB.InverseInertia;
            float lrK11 = lrM + lrIA * mArmA.Y * mArmA.Y + lrIB * mArmB.Y * mArmB.Y + Softness;
            float lrK12 = -lrIA * mArmA.X * mArmA.Y - lrIB * mArmB.X * mArmB.Y;
            float lrK22 = lrM + lrIA * mArmA.X * mArmA.X + lrIB * mArmB.X * mArmB.X + Softness;
            float lrDet = lrK11 * lrK22 - lrK12 * lrK12;
            lrDet = lrDet == 0 ? 0 : 1 / lrDet;
            mrK11 = lrK22 * lrDet;
            mrK12 = -lrK12 * lrDet;
            mrK22 = lrK11 * lrDet;
            mBias = -BiasFactor * lrInvDt * (lB.Position + mArmB - lA.Position - mArmA);
            mImpulse = Vector2.Zero;
        }

        internal override void Solve()
        {
            Body lA = maBodies[0], lB = maBodies[1];
            Vector2 lV = mBias - (lB.VelocityAt(mArmB) - lA.VelocityAt(mArmA)) - Softness * mImpulse;
            Vector2 lImpulse = new Vector2(mrK11 * lV.X + mrK12 * lV.Y, mrK12 * lV.X + mrK22 * lV.Y);
            mImpulse += lImpulse;
            lA.ApplyImpulse(-lImpulse, mArmA);
            lB.ApplyImpulse(lImpulse, mArmB);
        }
    }

    // Keeps a point of each body at TargetDistance from each other.
    public class PinJoint : Joint
    {
        Vector2 mLocalA, mLocalB, mArmA, mArmB, mAxis;
        float mrMass, mrBias, mrImpulse;

        public float TargetDistance { get; set; }

        internal PinJoint(Body lBodyA, Vector2 lAnchorA, Body lBodyB, Vector2 lAnchorB)
        {
            maBodies = new[] { lBodyA, lBodyB };
            mLocalA = lAnchorA;
            mLocalB = lAnchorB;
            TargetDistance = Vector2.Distance(lBodyA.Position + Rotate(lAnchorA, lBodyA.Rotation), lBodyB.Position + Rotate(lAnchorB, lBodyB.Rotation));
        }

        internal override void PreStep(float lrInvDt)
        {
            Body lA = maBodies[0], lB = maBodies[1];
            mArmA = Rotate(mLocalA, lA.Rotation);
            mArmB = Rotate(mLocalB, lB.Rotation);
            Vector2 lD = lB.Position + mArmB - lA.Position - mArmA;
            float lrLength = lD.Length();
            mAxis = lrLength > 1e-4f ? lD / lrLength : Vector2.UnitX;
            float lrCA = Polygon.Cross(mArmA, mAxis), lrCB = Polygon.Cross(mArmB, mAxis);
            float lrK = lA.InverseMass + lB.InverseMass + lA.InverseInertia * lrCA * lrCA + lB.InverseInertia * lrCB * lrCB + Softness;
            mrMass = lrK == 0 ? 0 : 1 / lrK;
            mrBias = -BiasFactor * lrInvDt * (lrLength - TargetDistance);
            mrImpulse = 0;
        }

        internal override void Solve()
        {
            Body lA = maBodies[0], lB = maBodies[1];
            float lrSpeed = Vector2.Dot(lB.VelocityAt(mArmB) - lA.VelocityAt(mArmA), mAxis);
            float lrImpulse = mrMass * (mrBias - lrSpeed - Softness * mrImpulse);
            mrImpulse += lrImpulse;
            lA.ApplyImpulse(-lrImpulse * mAxis, mArmA);
            lB.ApplyImpulse(lrImpulse * mAxis, mArmB);
        }
    }

    // Turns a body toward TargetAngle with at most MaxImpulse a step; Softness (0..1) weakens it.
    public class FixedAngleJoint : Joint
    {
        float mrMass, mrBias, mrImpulse;

        public float TargetAngle { get; set; }
        public float MaxImpulse { get; set; } = float.MaxValue;

        internal FixedAngleJoint(Body lBody)
        {
            maBodies = new[] { lBody };
            TargetAngle = lBody.Rotation;
        }

        internal override void PreStep(float lrInvDt)
        {
            Body lBody = maBodies[0];
            mrMass = lBody.InverseInertia == 0 ? 0 : Math.Max(0, 1 - Softness) / lBody.InverseInertia;
            mrBias = BiasFactor * lrInvDt * (TargetAngle - lBody.Rotation);
            mrImpulse = 0;
        }

        internal override void Solve()
        {
            Body lBody = maBodies[0];
            float lrOld = mrImpulse;
            mrImpulse = MathHelper.Clamp(mrImpulse + mrMass * (mrBias - lBody.AngularVelocity), -MaxImpulse, MaxImpulse);
            lBody.AngularVelocity += (mrImpulse - lrOld) * lBody.InverseInertia;
        }
    }
}
