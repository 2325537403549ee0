/*
 * Base for menu items whose value is one of mNumOptions indexed choices, stepped with the
 * Left/Right keys or the D-pad. Each Update counts only edge presses (down this frame, up last
 * frame), then wraps or clamps the index. If the index changed, it calls the onItemChange hook,
 * which subclasses override to report the new value through mIntegerValueCallback. base.Update
 * then runs the MenuItem scaling animation and press handling.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Easter
{
    class MenuHorizontalSelectItem : MenuItem
    {
        /// <summary>
        /// Left at 0 here, so each subclass must set it, directly or as choices are added.
        /// </summary>
        protected int mNumOptions;
        public int mCurrentOptionIndex;
        /// <summary>
        /// Seconds the index has stayed unchanged while selected; it is reset to zero on a change
        /// and otherwise grows by timeStep.
        /// </summary>
        protected float mTimeSinceHorzontalStateChange;
        protected Game1.SetIntegerValue mIntegerValueCallback;

        // should option wrap around the left/right boundaries
        public bool mWrapValues;

        public MenuHorizontalSelectItem( Menu parentMenu, Game1 game, string title, bool selected, Game1.SetIntegerValue callback )
             : base( parentMenu, game, title, selected )
        {
            mCurrentOptionIndex = 0;
            mTimeSinceHorzontalStateChange = 0.0f;
            mIntegerValueCallback = callback;
        }

        public virtual void onItemChange()
        {
        }

        public override void Update( float timeStep, bool selected, KeyboardState stateThisFrame, KeyboardState stateLastFrame,
                                      GamePadState padStateThisFrame, GamePadState padStateLastFrame )
        {
            // Kept so the change test below can compare against the index as it was before this
            // frame's presses.
            int indexBeforeChange = mCurrentOptionIndex;

            // process item-specific left/right navigation if selected
            if( mSelected )
            {
                // change the value of the currently selected item?
                if( ( stateThisFrame.IsKeyDown( Keys.Left ) ) && ( stateLastFrame.IsKeyUp( Keys.Left ) ) )
                {
                    mCurrentOptionIndex--;
                }
                if( ( stateThisFrame.IsKeyDown( Keys.Right ) ) && ( stateLastFrame.IsKeyUp( Keys.Right ) ) )
                {
                    mCurrentOptionIndex++;
                }
                if( ( padStateThisFrame.IsButtonDown( Buttons.DPadLeft ) ) && ( padStateLastFrame.IsButtonUp( Buttons.DPadLeft ) ) )
                {
                    mCurrentOptionIndex--;
                    // Only the D-pad branches play the move sound; the keyboard arrows change the
                    // index without it.
                    mGame.mRenderObjects.mSFXMenuMove.Play();
                }
                if( ( padStateThisFrame.IsButtonDown( Buttons.DPadRight ) ) && ( padStateLastFrame.IsButtonUp( Buttons.DPadRight ) ) )
                {
                    mCurrentOptionIndex++;
                    mGame.mRenderObjects.mSFXMenuMove.Play();
                }
                    
                // allow option to wrap or limit itself
                if( mCurrentOptionIndex >= mNumOptions )
                {
                    if (mWrapValues)
                    {
                        mCurrentOptionIndex = 0;
                    }
                    else
                    {
                        mCurrentOptionIndex = mNumOptions - 1;
                    }
                }
                if( mCurrentOptionIndex < 0 )
                {
                    if( mWrapValues )
                    {
                        mCurrentOptionIndex = mNumOptions - 1;
                    }
                    else
                    {
                        mCurrentOptionIndex = 0;
                    }
                }

                // notify subclasses if this item's value has changed
                if( mCurrentOptionIndex != indexBeforeChange )
                {
                    mTimeSinceHorzontalStateChange = 0.0f;
                    onItemChange();
                }
                else
                {
                    mTimeSinceHorzontalStateChange += timeStep;
                }
            }

            // Runs after the block above, and base.Update assigns mSelected from selected, so the
            // test above used last frame's selection state.
            base.Update( timeStep, selected, stateThisFrame, stateLastFrame, padStateThisFrame, padStateLastFrame );
        }
    }
}
