// XNA 3.1 enums MonoGame lacks; the extensions in GraphicsExtensions.cs map them to MonoGame's states.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    // Ignored: MonoGame's SpriteBatch never saves device state.
    public enum SaveStateMode
    {
        /// <summary>
        /// XNA 3.1 also has SaveState; only None exists here.
        /// </summary>
        None,
    }
}
