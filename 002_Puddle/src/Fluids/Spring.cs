/*
 * Springs move two particles toward a rest length by shifting their positions directly. SpringHash
 * gives pairs an order-free equality and hash by particle Index. Spring adds stiffness and rest
 * length to that pair.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.Fluids
{
    class SpringHash : IEqualityComparer<SpringHash>
    {
        protected Particle p1, p2;

        public Particle Particle1 { get { return p1; } set { p1 = value; } }
        public Particle Particle2 { get { return p2; } set { p2 = value; } }

        public SpringHash(Particle p1, Particle p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        #region IEqualityComparer<Spring> Members

        public bool Equals(SpringHash s1, SpringHash s2)
        {
            // A pair matches in either order, so A-B equals B-A.
            return (s1.p1.Index == s2.p1.Index && s1.p2.Index == s2.p2.Index)
                || (s1.p1.Index == s2.p2.Index && s1.p2.Index == s2.p1.Index);
        }

        public int GetHashCode(SpringHash s)
        {
            // Swapping p1 and p2 gives the same hash, because each Index is multiplied by both
            // constants.
            return s.p1.Index * 73856093
                ^ s.p2.Index * 19349663
                ^ s.p1.Index * 19349663
                ^ s.p2.Index * 73856093;
        }

        #endregion

    }

    class Spring : SpringHash
    {
        #region Variables

        private float k;
        private float restLength;

        #endregion

        #region Properties

        public float RestLength
        {
            get { return restLength; }
            set { restLength = value; }
        }
        #endregion

        public Spring(Particle p1, Particle p2, float k, float restLength)
            : base(p1, p2)
        {
            this.k = k;
            this.restLength = restLength;
        }

        public void Update(float timeStep, float influenceRadius)
        {
            Vector2 delta;
            Vector2.Subtract(ref p2.position, ref p1.position, out delta);

            float distance = delta.Length();

            // Near-coincident particles are skipped, which avoids dividing by zero when
            // normalizing.
            if (distance < 1e-5f)
                return;

            Vector2.Divide(ref delta, distance, out delta);

            // Half goes to each particle, so each moves 0.5 if k=1, dt=1, rest=1, radius=2,
            // distance=3.
            float displace = timeStep * timeStep * k * (1.0f - restLength / influenceRadius) * (restLength - distance) * 0.5f;

            Vector2.Multiply(ref delta, displace, out delta);

            // previousPosition is left unchanged, so the next Verlet step treats this shift as
            // velocity.
            Vector2.Subtract(ref p1.position, ref delta, out p1.position);
            Vector2.Add(ref p2.position, ref delta, out p2.position);
        }
    }
}
