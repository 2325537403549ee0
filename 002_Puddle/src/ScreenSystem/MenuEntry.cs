/*
 * Holds the text a menu shows for one line and raises Selected with the player who chose it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// A line of a menu, raising Selected when chosen
    /// </summary>
    public class MenuEntry
    {
        public string Text { get; set; }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // With no handler attached the event is null, and selecting the entry does nothing.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
    }
}
