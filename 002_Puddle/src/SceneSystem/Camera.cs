#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// The scene's view
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// World point shown at the centre of the screen
        /// </summary>
        public Vector2 LookAt { get; set; }
    }
}
