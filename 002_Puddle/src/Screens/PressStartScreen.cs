/*
 * Title screen that waits for a menu select press from any player. It hands the game to the main
 * menu through LoadingScreen, with that player as the controlling one. Draw shows the title three
 * times larger and a pulsing prompt, both fading with the transition.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Puddle.ScreenSystem;
#endregion

namespace Puddle.Screens
{
    /// <summary>
    /// Title screen: the player who presses Start (or Enter) gets the main menu
    /// </summary>
    class PressStartScreen : GameScreen
    {
        public PressStartScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Passing null accepts every player, and the out value is the player who pressed; a
            // keyboard press reports PlayerIndex.One. IsMenuSelect also accepts Space and A.
            if (input.IsMenuSelect(null, out playerIndex))
                LoadingScreen.Load(ScreenManager, false, playerIndex, new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            float alpha = TransitionAlpha / 255f;
            // The blink ranges from 0.2 to 1.0 on a sine at 4 radians per second, a cycle of about
            // 1.57 seconds.
            float blink = 0.6f + 0.4f * (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4);
            const string title = "Puddle";
            const string message = "Press Start or Enter";

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, LetterBoxComponent.Matrix);
            // The size is scaled by the same 3 as the drawing, so subtracting half of it centers
            // the title on (640, 260).
            Vector2 size = ScreenManager.Font.MeasureString(title) * 3;
            spriteBatch.DrawString(ScreenManager.Font, title, new Vector2(640, 260) - size / 2, Color.SteelBlue * alpha,
                0, Vector2.Zero, 3, SpriteEffects.None, 0);
            size = ScreenManager.Font.MeasureString(message);
            spriteBatch.DrawString(ScreenManager.Font, message, new Vector2(640, 500) - size / 2, Color.Black * (alpha * blink));
            spriteBatch.End();
        }
    }
}
