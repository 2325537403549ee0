// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics, .Controllers): a small 2D rigid-body simulator
// for convex polygons. Each step: springs, then forces and gravity (semi-implicit Euler, forces cleared), then
// overlapping geom pairs are found, their OnCollision handlers asked, contacts and joints solved as impulses
// (friction from FrictionCoefficient), bodies moved, and dynamic bodies pushed out of what they overlap.
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Mathematics;
#endregion

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        const int Iterations = 8;
        const float Slop = 0.5f;                // overlap left in place so resting contacts persist
        const float CorrectionFactor = 0.8f;    // share of the remaining overlap pushed out each step

        List<Body> mBodies = new List<Body>();
        List<Geom> mGeoms = new List<Geom>();
        List<Joint> mJoints = new List<Joint>();
        List<Spring> mSprings = new List<Spring>();
        List<Arbiter> mArbiters = new List<Arbiter>();

        public Vector2 Gravity { get; set; }
        public InactivityController InactivityController { get; } = new InactivityController();
        /// <summary>
        /// Only stored and never read by any step here, whereas Farseer uses it to record timings
        /// for the stages of Update.
        /// </summary>
        public bool EnableDiagnostics { get; set; }

        public void Add(Body lBody)
        {
            if (lBody.mSimulator == this) return;
            lBody.mSimulator = this;
            lBody.mbDisposed = false;
            mBodies.Add(lBody);
        }

        public void Add(Geom lGeom)
        {
            if (lGeom.mSimulator == this) return;
            lGeom.mSimulator = this;
            mGeoms.Add(lGeom);
        }

        public void Add(Joint lJoint)
        {
            if (lJoint.mSimulator == this) return;
            lJoint.mSimulator = this;
            mJoints.Add(lJoint);
        }

        internal void Add(Spring lSpring)
        {
            lSpring.mSimulator = this;
            mSprings.Add(lSpring);
        }

        internal void Remove(Body lBody)
        {
            mBodies.Remove(lBody);
            lBody.mSimulator = null;
        }

        internal void Remove(Geom lGeom)
        {
            mGeoms.Remove(lGeom);
            lGeom.mSimulator = null;
        }

        internal void Remove(Joint lJoint)
        {
            mJoints.Remove(lJoint);
            lJoint.mSimulator = null;
        }

        internal void Remove(Spring lSpring)
        {
            mSprings.Remove(lSpring);
            lSpring.mSimulator = null;
        }

        public void Clear()
        {
            foreach (Body lBody in mBodies) lBody.mSimulator = null;
            foreach (Geom lGeom in mGeoms) lGeom.mSimulator = null;
            foreach (Joint lJoint in mJoints) lJoint.mSimulator = null;
            foreach (Spring lSpring in mSprings) lSpring.mSimulator = null;
            mBodies.Clear();
            mGeoms.Clear();
            mJoints.Clear();
            mSprings.Clear();
        }

        // Advances the world by lrDt seconds.
        public void Update(float lrDt)
        {
            if (lrDt <= 0) return;
            float lrInvDt = 1 / lrDt;

            // what hangs on a disposed body goes with it
            mGeoms.RemoveAll(lG => lG.mBody.mbDisposed);
            mJoints.RemoveAll(lJ => Array.Exists(lJ.maBodies, lB => lB.mbDisposed));
            mSprings.RemoveAll(lS => lS.mBody.mbDisposed);

            foreach (Spring lSpring in mSprings) lSpring.Apply(lrDt);
            foreach (Body lBody in mBodies)
            {
                if (!lBody.IsStatic)
                {
                    lBody.LinearVelocity += (Gravity + lBody.mForce * lBody.InverseMass) * lrDt;
                    lBody.AngularVelocity += lBody.mrTorque * lBody.InverseInertia * lrDt;
                }
                lBody.mForce = Vector2.Zero;
                lBody.mrTorque = 0;
            }

            FindContacts();
            foreach (Joint lJoint in mJoints) lJoint.PreStep(lrInvDt);
            for (int lI = 0; lI < Iterations; lI++)
            {
                foreach (Joint lJoint in mJoints) lJoint.Solve();
                foreach (Arbiter lArbiter in mArbiters) lArbiter.Solve();
            }

            foreach (Body lBody in mBodies)
            {
                if (lBody.IsStatic) continue;
                lBody.Position += lBody.LinearVelocity * lrDt;
                lBody.Rotation += lBody.AngularVelocity * lrDt;
            }
            foreach (Arbiter lArbiter in mArbiters) lArbiter.PushApart();
            foreach (Geom lGeom in mGeoms) lGeom.UpdatePosition();
        }

        // Pairs of enabled geoms on different bodies, not both static, not in the same non-zero CollisionGroup.
        void FindContacts()
        {
            mArbiters.Clear();
            List<Geom> lDynamic = new List<Geom>();
            List<Geom> lStatic = new List<Geom>();
            foreach (Geom lGeom in mGeoms)
            {
                lGeom.UpdatePosition();
                if (lGeom.CollisionEnabled) (lGeom.mBody.IsStatic ? lStatic : lDynamic).Add(lGeom);
            }
            // Every dynamic geom is paired with every later dynamic geom and with every static
            // one, with only an AABB test to cut pairs, whereas Farseer picks candidate pairs with
            // a broad-phase collider first.
            for (int lI = 0; lI < lDynamic.Count; lI++)
            {
                for (int lJ = lI + 1; lJ < lDynamic.Count; lJ++) Collide(lDynamic[lI], lDynamic[lJ]);
                foreach (Geom lGeom in lStatic) Collide(lDynamic[lI], lGeom);
            }
        }

        void Collide(Geom lA, Geom lB)
        {
            if (lA.mBody == lB.mBody || (lA.CollisionGroup != 0 && lA.CollisionGroup == lB.CollisionGroup)) return;
            if (lA.mSimulator != this || lB.mSimulator != this || !lA.CollisionEnabled || !lB.CollisionEnabled) return;
            if (!AABB.Intersect(lA.AABB, lB.AABB)) return;
            // Overlap is tested on the two world outlines directly, whereas Farseer tests each
            // geom's vertices against the other's distance grid.
            if (!Polygon.Overlap(lA.maWorld, lB.maWorld, out Vector2 lNormal, out float lrDepth)) return;

            // corners of each inside the other; else the deepest corner of B
            ContactList lContacts = new ContactList();
            foreach (Vector2 lV in lB.maWorld)
            {
                if (Polygon.Contains(lA.maWorld, lV)) lContacts.Add(new Contact { Position = lV });
            }
            foreach (Vector2 lV in lA.maWorld)
            {
                if (Polygon.Contains(lB.maWorld, lV)) lContacts.Add(new Contact { Position = lV });
            }
            if (lContacts.Count == 0)
            {
                Vector2 lDeepest = lB.maWorld[0];
                foreach (Vector2 lV in lB.maWorld)
                {
                    if (Vector2.Dot(lV, lNormal) < Vector2.Dot(lDeepest, lNormal)) lDeepest = lV;
                }
                lContacts.Add(new Contact { Position = lDeepest + lNormal * (lrDepth / 2) });
            }

            bool lbResolve = lA.OnCollision == null || lA.OnCollision(lA, lB, lContacts);
            lbResolve &= lB.OnCollision == null || lB.OnCollision(lB, lA, lContacts);
            if (lbResolve && !lA.mBody.mbDisposed && !lB.mBody.mbDisposed)
            {
                mArbiters.Add(new Arbiter(lA, lB, lNormal, lrDepth, lContacts));
            }
        }

        // The contacts of one touching pair; lNormal is the way B leaves A.
        class Arbiter
        {
            Body mA, mB;
            Vector2 mNormal, mTangent;
            float mrDepth, mrFriction;
            Vector2[] maArmA, maArmB;
            float[] maMassNormal, maMassTangent, maNormalImpulse, maTangentImpulse;

            internal Arbiter(Geom lA, Geom lB, Vector2 lNormal, float lrDepth, ContactList lContacts)
            {
                mA = lA.mBody;
                mB = lB.mBody;
                mNormal = lNormal;
                mTangent = new Vector2(lNormal.Y, -lNormal.X);
                mrDepth = lrDepth;
                mrFriction = (float)Math.Sqrt(Math.Max(0, lA.FrictionCoefficient * lB.FrictionCoefficient));
                int lnCount = lContacts.Count;
                maArmA = new Vector2[lnCount];
                maArmB = new Vector2[lnCount];
                maMassNormal = new float[lnCount];
                maMassTangent = new float[lnCount];
                maNormalImpulse = new float[lnCount];
                maTangentImpulse = new float[lnCount];
                for (int lI = 0; lI < lnCount; lI++)
                {
                    maArmA[lI] = lContacts[lI].Position - mA.Position;
                    maArmB[lI] = lContacts[lI].Position - mB.Position;
                    maMassNormal[lI] = EffectiveMass(maArmA[lI], maArmB[lI], mNormal);
                    maMassTangent[lI] = EffectiveMass(maArmA[lI], maArmB[lI], mTangent);
                }
            }

            float EffectiveMass(Vector2 lArmA, Vector2 lArmB, Vector2 lDir)
            {
                float lrCA = Polygon.Cross(lArmA, lDir), lrCB = Polygon.Cross(lArmB, lDir);
                float lrK = mA.InverseMass + mB.InverseMass + mA.InverseInertia * lrCA * lrCA + mB.InverseInertia * lrCB * lrCB;
                return lrK > 0 ? 1 / lrK : 0;
            }

            // Removes approach speed along the normal (accumulated impulse >= 0) and damps sliding.
            internal void Solve()
            {
                for (int lI = 0; lI < maArmA.Length; lI++)
                {
                    Vector2 lRel = mB.VelocityAt(maArmB[lI]) - mA.VelocityAt(maArmA[lI]);
                    float lrOld = maNormalImpulse[lI];
                    maNormalImpulse[lI] = Math.Max(lrOld - maMassNormal[lI] * Vector2.Dot(lRel, mNormal), 0);
                    Apply((maNormalImpulse[lI] - lrOld) * mNormal, lI);

                    lRel = mB.VelocityAt(maArmB[lI]) - mA.VelocityAt(maArmA[lI]);
                    float lrMax = mrFriction * maNormalImpulse[lI];
                    lrOld = maTangentImpulse[lI];
                    maTangentImpulse[lI] = MathHelper.Clamp(lrOld - maMassTangent[lI] * Vector2.Dot(lRel, mTangent), -lrMax, lrMax);
                    Apply((maTangentImpulse[lI] - lrOld) * mTangent, lI);
                }
            }

            void Apply(Vector2 lImpulse, int lnContact)
            {
                mA.ApplyImpulse(-lImpulse, maArmA[lnContact]);
                mB.ApplyImpulse(lImpulse, maArmB[lnContact]);
            }

            // Moves the dynamic body/bodies out along the normal, shared by inverse mass.
            internal void PushApart()
            {
                float lrTotal = mA.InverseMass + mB.InverseMass;
                float lrPush = Math.Max(mrDepth - Slop, 0) * CorrectionFactor;
                if (lrTotal == 0 || lrPush == 0) return;
                mA.Position -= mNormal * (lrPush * mA.InverseMass / lrTotal);
                mB.Position += mNormal * (lrPush * mB.InverseMass / lrTotal);
            }
        }
    }
}

namespace FarseerGames.FarseerPhysics.Controllers
{
    // Settings only: every body stays active.
    public class InactivityController
    {
        public float ActivationDistance { get; set; }
        public float MaxIdleTime { get; set; }
        public bool Enabled { get; set; }
    }
}
