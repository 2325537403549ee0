#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// A layer of the game (menu, gameplay, pause...) held by the ScreenManager. It transitions on when added,
    /// off when covered or exiting, and is removed once it has transitioned off after ExitScreen.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        private float transitionPosition = 1.0f;
        private bool otherScreenHasFocus;

        #endregion

        #region Properties

        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 1 while hidden, going to 0 as the screen transitions on
        /// </summary>
        public float TransitionPosition { get { return transitionPosition; } }

        /// <summary>
        /// 255 when fully on, 0 when off
        /// </summary>
        public byte TransitionAlpha { get { return (byte)(255 - transitionPosition * 255); } }

        public ScreenState ScreenState { get; private set; }

        /// <summary>
        /// Set by ExitScreen: the screen transitions off, then goes
        /// </summary>
        public bool IsExiting { get; private set; }

        /// <summary>
        /// A popup leaves the screens under it visible
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// Whether the screen is on and gets the input
        /// </summary>
        public bool IsActive
        {
            get { return !otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); }
        }

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player the screen listens to; null means any player
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        #endregion

        #region Methods

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs the transitions; called whatever the screen's state
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position; false once it has arrived
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            transitionPosition += delta * direction;

            if (transitionPosition <= 0 || transitionPosition >= 1)
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Input for the top active screen only
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Transitions the screen off, then removes it
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }

        #endregion
    }
}
