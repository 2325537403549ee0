/*
 * Base for the menus: keeps a title, a list of MenuEntry objects and one selected index.
 * HandleInput moves the index with wrap-around, passes a select press to the chosen entry's
 * OnSelectEntry, and sends a cancel press to OnCancel, which subclasses override. Draw lays out
 * the title and entries, sliding and fading them with the screen's transition.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Puddle.ScreenSystem;
#endregion

namespace Puddle.Screens
{
    /// <summary>
    /// A titled list of entries: Up/Down move, Enter/A selects, Escape/B cancels
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        private string menuTitle;
        /// <summary>
        /// Index into MenuEntries. Only HandleInput moves it, and it wraps the index inside
        /// 0..Count-1.
        /// </summary>
        private int selectedEntry = 0;

        #endregion

        #region Properties

        public IList<MenuEntry> MenuEntries { get; private set; }

        /// <summary>
        /// False for screens that only show something (no entry gets selected)
        /// </summary>
        public bool CanSelect { get; set; }

        #endregion

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            MenuEntries = new List<MenuEntry>();
            CanSelect = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // With no entries, or with CanSelect off, navigation and select are skipped but cancel
            // still works.
            if (CanSelect && MenuEntries.Count > 0)
            {
                if (input.IsMenuUp(ControllingPlayer))
                    selectedEntry = (selectedEntry + MenuEntries.Count - 1) % MenuEntries.Count;

                if (input.IsMenuDown(ControllingPlayer))
                    selectedEntry = (selectedEntry + 1) % MenuEntries.Count;

                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    MenuEntries[selectedEntry].OnSelectEntry(playerIndex);
                    // Returning here keeps a select from also being read as a cancel in the same
                    // frame.
                    return;
                }
            }

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        /// <summary>
        /// Leaves the menu
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the title and the entries, sliding in and out with the transition
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            // Squaring TransitionPosition eases the slide: at 0.5 the offset is 0.25 * 256 = 64
            // units, and at 0 (active) there is none. The offset is negative while the screen
            // comes on and positive while it goes off.
            float offset = (float)Math.Pow(TransitionPosition, 2) * (ScreenState == ScreenState.TransitionOn ? -256 : 256);
            float alpha = TransitionAlpha / 255f;
            Color textColor = IsPopup ? Color.White : Color.Black;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, LetterBoxComponent.Matrix);

            // The title is drawn at scale 1.5, so its measured size is scaled by the same amount
            // to center it on x 640.
            Vector2 titleSize = font.MeasureString(menuTitle) * 1.5f;
            spriteBatch.DrawString(font, menuTitle, new Vector2(640 - titleSize.X / 2, 100 + offset), (IsPopup ? Color.LightSteelBlue : Color.DarkSlateBlue) * alpha,
                0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);

            Vector2 position = new Vector2(640, 400);
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // No entry is highlighted when CanSelect is off.
                bool selected = CanSelect && i == selectedEntry;
                Vector2 size = font.MeasureString(MenuEntries[i].Text);
                spriteBatch.DrawString(font, MenuEntries[i].Text, new Vector2(position.X - size.X / 2 + offset, position.Y),
                    (selected ? Color.OrangeRed : textColor) * alpha);
                // Entries run down from y 400, spaced 1.2 font lines apart.
                position.Y += font.LineSpacing * 1.2f;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
