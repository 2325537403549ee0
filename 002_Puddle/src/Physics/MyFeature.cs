#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.Physics
{
    /// <summary>
    /// Where a point is against a collision shape
    /// </summary>
    public struct MyFeature
    {
        /// <summary>
        /// Signed distance to the outline: negative inside
        /// </summary>
        public float Distance { get; set; }

        /// <summary>
        /// Outward unit normal at the nearest point of the outline
        /// </summary>
        public Vector2 Normal { get; set; }

        /// <summary>
        /// The shape the point was tested against
        /// </summary>
        public Collision Collision { get; set; }
    }
}
