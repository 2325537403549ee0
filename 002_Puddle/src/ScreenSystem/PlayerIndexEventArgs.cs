#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// Tells which player raised an event
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndex PlayerIndex { get; private set; }

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }
    }
}
