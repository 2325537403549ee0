/*
 * Draws a credits screen that lists each name with its roles and puts a contact line below them;
 * cancelling closes it. Draw sets the list's top back to a fixed start each frame, steps down one
 * row per entry, and then places the contact line under the last row.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Puddle.Screens
{
    class CreditsScreen : MenuScreen
    {
        /// <summary>
        /// Maps each name to its roles text; Add throws if the same name is added twice.
        /// </summary>
        Dictionary<string, string> peoples;
        Vector2 position = new Vector2(390, 250);
        Vector2 positionContact = new Vector2(450, 0);
        public CreditsScreen()
            : base("Credits")
        {
            peoples = new Dictionary<string, string>();
            peoples.Add("Jean \"Pixel\" Dupont", "Developer, Game Designer");
            peoples.Add("Paul \"Byte\" Durand", "Developer, Game Designer");
            peoples.Add("Marc \"Brush\" Leroy", "Graphics Designer, Game Designer");
            peoples.Add("Luc \"Sketch\" Moreau", "Graphics Designer, Game Designer");
            peoples.Add("Hugo \"Echo\" Bernard", "Sound Designer, Game Designer");
            peoples.Add("Louis \"Map\" Petit", "Producer, Game Designer, Level Designer");

            CanSelect = false;
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
            base.OnCancel(playerIndex);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, LetterBoxComponent.Matrix);
            // The Y value is a field that the loop below moves down, so it must be reset here or
            // the list would slide lower every frame.
            position.Y = 250;
            foreach (KeyValuePair<string, string> people in peoples)
            {
                ScreenManager.SpriteBatch.DrawString(ScreenManager.FontLittle, people.Key, position, Color.Black, 0,
                    Vector2.UnitY * 18, 1, SpriteEffects.None, 0);
                // The roles text starts where the name ends, measured in FontLittle: a 200-pixel
                // name puts it at X 590.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.FontBold, " - " + people.Value,
                    position + Vector2.Multiply(Vector2.UnitX, ScreenManager.FontLittle.MeasureString(people.Key).X),
                    Color.Black, 0, Vector2.UnitY * 14, 1, SpriteEffects.None, 0);

                // Each row steps down half of Font's line spacing; with a spacing of 40, six rows
                // end at Y 370, so the contact line sits at 400.
                position.Y += ScreenManager.Font.LineSpacing * .5f;
            }
            positionContact.Y = position.Y + 30;
            ScreenManager.SpriteBatch.DrawString(ScreenManager.FontBold, "contact: team@game-studio.example", positionContact, Color.Black, 0,
                            Vector2.Zero, 1, SpriteEffects.None, 0);

            // The batch is ended here, before base.Draw runs.
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
