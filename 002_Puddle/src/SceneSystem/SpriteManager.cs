#region Using Statements
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Puddle.SceneSystem
{
    /// <summary>
    /// Loads the sprites' textures (Content/name.png). Nothing is cached: sprites dispose their textures on unload.
    /// </summary>
    public class SpriteManager
    {
        private Game game;

        public SpriteManager(Game game)
        {
            this.game = game;
        }

        public Texture2D Load(string assetName)
        {
            using (Stream stream = TitleContainer.OpenStream("Content/" + assetName + ".png"))
            {
                return Texture2D.FromStream(game.GraphicsDevice, stream);
            }
        }
    }
}
