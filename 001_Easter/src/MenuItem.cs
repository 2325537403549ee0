/*
 * Base menu entry that grows its text scale from 1.0 toward mMaxFontScale over mFontScaleTime
 * seconds when it becomes selected, and shrinks it back when it loses selection. It also turns an
 * Enter or A edge press into the virtual onItemPressed. The owning menu calls Update each frame
 * with this item's selection state, then Draw with a fade alpha. Subclasses override onItemPressed
 * and Draw, and may extend Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Easter
{
    class MenuItem
    {
        public string mTitle;
        protected bool mSelected;
        protected Game1 mGame;
        protected float mFontScale;
        public Vector2 mPosition;
        protected Menu mParentMenu;
        private float mTimeSinceStateChange;
        private int mUpdatesSinceStateChange;
        private float mFontScaleTime=0.2f;
        /// <summary>
        /// Counts Update calls, not seconds, since the last press; it starts at 0, so presses are
        /// ignored for the first 30 updates.
        /// </summary>
        private int mnTimeSincePressed;
        private float mMaxFontScale=1.7f;

        public MenuItem( Menu parentMenu, Game1 game, string title, bool topItem )
        {
            mParentMenu = parentMenu;
            mGame = game;
            mTitle = title;
            mFontScale = 1.0f;
            resetScaleTime( topItem );
        }

        public void resetScaleTime( bool currentlySelected )
        {
            mUpdatesSinceStateChange = 0;
            // Setting the timer to the full duration makes the next Update compute a fraction of
            // at least 1, so the scale jumps straight to its end value without animating.
            mTimeSinceStateChange = mFontScaleTime;
            mSelected = currentlySelected;
        }

        public void setPosition( Vector2 position )
        {
            mPosition = position;
        }

        public virtual void Update( float timeStep, bool selected, KeyboardState stateThisFrame, KeyboardState stateLastFrame,
                                    GamePadState padStateThisFrame, GamePadState padStateLastFrame )
        {
           // reset the processing time of the selected item
           if( selected != mSelected )
           {
               // On the frame the selection changes, the scale keeps its old value; the animation
               // starts with the next Update.
               mTimeSinceStateChange=0.0f;
               mUpdatesSinceStateChange = 0;
           }
           else
           {

                mTimeSinceStateChange += timeStep;
                // With timeStep 0.05, two updates after a change the time is 0.1 and the fraction
                // is 0.5. The scale is then 1 + 0.7 × 0.5 = 1.35 when gaining selection, or 1.7 −
                // 0.35 = 1.35 when losing it.
                float fraction = mTimeSinceStateChange / mFontScaleTime;

                if( fraction > 1.0f )
                    fraction = 1.0f;

                // is this item the selected one now
                if( mSelected )
                {
                    mFontScale = 1.0f + ( mMaxFontScale - 1.0f ) * fraction;
                }
                else
                {
                    mFontScale = mMaxFontScale - ( mMaxFontScale - 1.0f ) * fraction;
                }
           }

           mSelected = selected;

           mnTimeSincePressed++;
            // check if enter or A is pressed for this item
           if( mSelected && mUpdatesSinceStateChange > 0 && mnTimeSincePressed > 30)
           {
               if( ( stateThisFrame.IsKeyDown( Keys.Enter ) ) && ( stateLastFrame.IsKeyUp( Keys.Enter ) ) )
               {
                   mnTimeSincePressed = 0;
                   onItemPressed();
               }

               if( (padStateThisFrame.IsButtonDown( Buttons.A ) ) && ( padStateLastFrame.IsButtonUp( Buttons.A ) ) )
               {
                   mnTimeSincePressed = 0;
                   onItemPressed();
               }
           }
           mUpdatesSinceStateChange++;
        }


        public virtual void onItemPressed()
        {
        }

        public virtual void Draw( float alphaFraction )
        {
            Color color = Color.Red;
            if( !( mSelected ) )
            {
                color = Color.White;
            }

            // alphaFraction is expected in 0 to 1; for example, 0.5 gives 127.5, which the cast
            // truncates to 127.
            color.A = ( byte )( 255.0f * alphaFraction );

            if( mSelected )
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle, color, mFontScale );
            }
            else
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle, color, mFontScale );
            }
        }
    }
}
