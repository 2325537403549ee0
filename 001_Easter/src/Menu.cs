/*
 * Runs one on-screen menu of MenuItem entries, built on the game's SpriteBatch, fonts and sounds,
 * and drives its input, animation and screen fades. Items are added through the add* methods; each
 * add recomputes every item's position, so the layout depends on the item count and on mYOffset at
 * the time of the last add. Each frame the owner calls Update and then Draw. Update advances any
 * fade, reads keyboard and gamepad edges to move the selection or close the menu, and passes input
 * to every item. Draw fades the menu and its black overlay bars in and out using mTimeActive and
 * mTimeInactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Easter
{
    public class Menu
    {
        /// <summary>
        /// Only when true can the B or Start button disable the menu from inside Update; the back
        /// callback still runs either way.
        /// </summary>
        public bool mbAllowedToCloseSelf;
        private Game1 mGame;
        public bool mEnabled;
        private string mMenuTitle;
        private Vector2 mTitlePosition;
        /// <summary>
        /// Order of this list is the selection order; mSelectedItemIndex indexes into it.
        /// </summary>
        private List<MenuItem> maMenuItems;
        private int mSelectedItemIndex;
        /// <summary>
        /// Pixel step between item positions: a vertical offset per item, or, in horizontal mode, a
        /// multiplier on half the title length.
        /// </summary>
        public int mItemSpacing;
        public bool mDrawOverlayBars = true;

        // horizontal menu items will slide to center when selected
        private bool mHorizontalSelect;

        // time since the item was last changed... allow it to process
        private int mnTimeSinceMoved;

        /// <summary>
        /// Draws the bars at full extent every frame, even when the menu itself is hidden.
        /// </summary>
        public bool mForceOverlayBars;
        public bool mGameTipActive = true;
        /// <summary>
        /// 1x1 white pixel stretched and tinted to draw the bars, the tip strip and the fade
        /// overlay; created in LoadContent, which must run before Draw.
        /// </summary>
        private Texture2D mOverlayTexture;
        
        // input states from the previous frame
        private KeyboardState mInputStateLastFrame;
        private GamePadState mPadStateLastFrame;

        /// <summary>
        /// Fade state: a fade to black counts mFadeToBlackTimer up to mFadeToBlackDuration, then a
        /// fade from black counts it back down to zero over the same duration.
        /// </summary>
        public bool mFadingToBlack;
        public bool mFadingFromBlack;
        public float mFadeToBlackTimer;
        public float mFadeToBlackDuration;
        public Game1.VoidCallback mCallbackOnceFaded;

        /// <summary>
        /// Vertical shift added to the layout; read only by updateItemPositions, so it must be set
        /// before items are added.
        /// </summary>
        public int mYOffset;
        /// <summary>
        /// X position of the scrolling high score name; it starts 50 pixels past the right edge and
        /// moves left while the tip is shown.
        /// </summary>
        public int mCurrentTipXCoord;
        public float mTimeActive;
        public float mTimeInactive;
        /// <summary>
        /// Gamepad whose state Update reads; FadeToBlack copies it to the game.
        /// </summary>
        public PlayerIndex mActivePadIndex;
        public Game1.VoidCallback mBackPressedCallback;

        //* ****************************************************************
        //
        public Menu( Game1 game, string title, bool horizontalSelect )
        {
            mGame = game;
            mHorizontalSelect = horizontalSelect;
            mSelectedItemIndex = 0;
            if( !( horizontalSelect ) )
            {
                // Vertical menus step 70 pixels per row; horizontal menus use 50 as a multiplier
                // on title length.
                mItemSpacing = 70;
            }
            else
            {
                mItemSpacing = 50;
            }
            mMenuTitle = title;
            // Starting above the 3 second limit in Draw keeps a new menu hidden until it is
            // enabled.
            mTimeInactive = 10.0f;
            maMenuItems = new List<MenuItem>();
        }

        //* ****************************************************************
        // 
        public void LoadContent()
        {
            // One-pixel texture set to white so any tint color passed to SpriteBatch.Draw comes
            // out unchanged.
            mOverlayTexture=new Texture2D(mGame.GraphicsDevice,1,1,false,SurfaceFormat.Color);

            Color[] colorData=new Color[1];
            colorData[0]=Color.White;
            mOverlayTexture.SetData( colorData );
            
            // Places the tip text 50 pixels beyond the right edge of the back buffer so it scrolls
            // in from off screen.
            mCurrentTipXCoord = mGame.graphics.PreferredBackBufferWidth + 50;
        }

        //* ****************************************************************
        //
        public void enable( bool enable )
        {
            // Work is only done on a change of state, so enabling an already enabled menu keeps
            // its selection and timers.
            if( mEnabled != enable )
            {
                // activating the menu... reset the selected index and the time used for animations
                if( enable )
                {
                    mSelectedItemIndex = 0;
                    int count = 0;
                    mTimeActive = 0.0f;
                    foreach( MenuItem menuSelection in maMenuItems )
                    {
                        // Restarts each item's scale animation, with the first item flagged as the
                        // selected one to match the index reset above.
                        menuSelection.resetScaleTime( count == mSelectedItemIndex );
                        count++;
                    }
                }
            }

            mEnabled = enable;
        }

        //* ****************************************************************
        // out of the box support for simple items that have no callback were selected
        public void addSimpleMenuItem( string itemTitle )
        {
            // determine if this is the first item in the list
            bool b=( maMenuItems.Count() == 0 );
            // The flag tells the item whether it is the first in the list, which is also the
            // initially selected index.
            MenuItem item = new MenuItem( this, mGame, itemTitle, b );
            maMenuItems.Add( item );
            updateItemPositions();
        }

        //* ****************************************************************
        //
        public void addOnOffMenuItem( string itemTitle )
        {
            // determine if this is the first item in the list
            bool b=( maMenuItems.Count() == 0 );
            // Builds an on/off item, passing null as the last constructor argument.
            MenuItem item = new MenuOnOffSelectItem(this,mGame, itemTitle, b, null );
            maMenuItems.Add( item );
            updateItemPositions();
        }
        
        //* ****************************************************************
        //
        public void FadeToBlack( float duration, Game1.VoidCallback callbackOnceFaded )
        {
            // Hands the active pad to the game so the next screen keeps reading the same
            // controller.
            mGame.mActivePlayerIndex = mActivePadIndex;
            // The timer is not reset here; it continues from its current value, which is zero
            // after a completed fade from black.
            mFadingToBlack = true;
            mFadeToBlackDuration = duration;
            mCallbackOnceFaded = callbackOnceFaded;
        }

        //* ****************************************************************
        //
        public void Update( float timeStep )
        {
            // update any fade overlays
            if( mFadingFromBlack )
            {
                // Fades run before the enabled check, so they keep advancing while the menu is
                // hidden.
                mFadeToBlackTimer -= timeStep;
                if( mFadeToBlackTimer < 0.0f )
                {
                    mFadeToBlackTimer = 0.0f;
                    mFadingFromBlack = false;
                }
            }
            else if( mFadingToBlack )
            {
                mFadeToBlackTimer += timeStep;

                // Music volume drops one unit per second of fade; with a 0.5 second duration it
                // ends at 0.5, with 1 second it reaches 0.
                MediaPlayer.Volume = 1.0f-mFadeToBlackTimer;

                if( mFadeToBlackTimer > mFadeToBlackDuration )
                {
                    // Clamping keeps the overlay fully opaque on the frame the fade switches
                    // direction, and the fade back reuses the same duration.
                    mFadeToBlackTimer = mFadeToBlackDuration;
                    mFadingToBlack = false;
                    mFadingFromBlack = true;
                    if( mCallbackOnceFaded != null )
                    {
                        // The callback runs exactly once, on the frame the screen is fully black,
                        // and is cleared so a later fade cannot repeat it.
                        mCallbackOnceFaded();
                        mCallbackOnceFaded = null;
                    }
                }
            }

            // not enabled?  
            if( !( mEnabled ) )
            {
                // count the time the menu has been inactive
                if( mTimeInactive < 10.0f )
                {
                    // Stops adding once at least 10 seconds have passed, which keeps the value
                    // bounded; Draw only needs it up to 3.
                    mTimeInactive += timeStep;
                }
                // Returning here skips saving input states, so the previous-frame states stay from
                // the last frame the menu was enabled.
                return;
            }

            // get current input state
            KeyboardState stateThisFrame = Keyboard.GetState();
            // Only the pad at mActivePadIndex is read; the other controllers are ignored.
            GamePadState padStateThisFrame = GamePad.GetState(mActivePadIndex);

            // menu system is enabled... update state
            mnTimeSinceMoved++;
            // The counter goes up once per frame, not per second: after a move it is 0, so the
            // next 10 frames ignore navigation and the 11th can move again.
            if( mnTimeSinceMoved > 10 )
            {
                // change the selected index?
                if( mHorizontalSelect )
                {
                    // Each check needs the key down now and up last frame, so holding a key moves
                    // only once; keyboard and pad are checked separately, so pressing both in one
                    // frame moves two steps.
                    if( ( stateThisFrame.IsKeyDown( Keys.Right ) ) && ( mInputStateLastFrame.IsKeyUp( Keys.Right ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mSelectedItemIndex++;
                    }
                    else if( ( stateThisFrame.IsKeyDown( Keys.Left ) ) && ( mInputStateLastFrame.IsKeyUp( Keys.Left ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mSelectedItemIndex--;
                    }
                    if( ( padStateThisFrame.IsButtonDown( Buttons.DPadRight ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.DPadRight ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mSelectedItemIndex++;
                    }
                    else if( ( padStateThisFrame.IsButtonDown( Buttons.DPadLeft ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.DPadLeft ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mSelectedItemIndex--;
                    }
                }
                else
                {
                    // Vertical menus play the move sound on each step; horizontal ones play none.
                    if( ( stateThisFrame.IsKeyDown( Keys.Down ) ) && ( mInputStateLastFrame.IsKeyUp( Keys.Down ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex++;
                    }
                    else if( ( stateThisFrame.IsKeyDown( Keys.Up ) ) && ( mInputStateLastFrame.IsKeyUp( Keys.Up ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex--;
                    }
                    if( ( padStateThisFrame.IsButtonDown( Buttons.DPadDown ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.DPadDown ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex++;
                    }
                    else if( ( padStateThisFrame.IsButtonDown( Buttons.DPadUp ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.DPadUp ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex--;
                    }
                    // The stick counts as pressed when it crosses past half deflection this frame,
                    // giving the same single step per push as the D-pad; down moves to the next
                    // item.
                    if( ( padStateThisFrame.ThumbSticks.Left.Y < ( -0.5f ) ) && ( mPadStateLastFrame.ThumbSticks.Left.Y > ( -0.5f ) ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex++;
                    }
                    else if( ( padStateThisFrame.ThumbSticks.Left.Y > 0.5f ) && ( mPadStateLastFrame.ThumbSticks.Left.Y < 0.5f ) )
                    {
                        mnTimeSinceMoved = 0;
                        mGame.mRenderObjects.mSFXMenuMove.Play();
                        mSelectedItemIndex--;
                    }
                }

                // check if back was selected
                if( ( padStateThisFrame.IsButtonDown( Buttons.B ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.B ) ) )
                {
                    mnTimeSinceMoved = 0;
                    if( mBackPressedCallback != null )
                    {
                        mBackPressedCallback();
                    }
                }
                if( ( stateThisFrame.IsKeyDown( Keys.Back ) ) && ( mInputStateLastFrame.IsKeyUp( Keys.Back ) ) )
                {
                    mnTimeSinceMoved = 0;
                    if( mBackPressedCallback != null )
                    {
                        mBackPressedCallback();
                    }
                }

            }

            // Scroll speed is 150 pixels per second, truncated per frame: at 1/60 second that is
            // 2.5, so 2 pixels a frame.
            if( mGameTipActive )
                mCurrentTipXCoord -= ( int )( 150 * timeStep );
            else
                mCurrentTipXCoord = mGame.graphics.PreferredBackBufferWidth + 50;

            // update each item in the menu
            int index = 0;
            // allow closing once the menu has been active
            if( mTimeActive > 0.0f )
            {
                // b... toggle the menu... close it
                if( ( padStateThisFrame.IsButtonDown( Buttons.B ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.B ) ) )
                {
                    // Whether or not the menu may close, the press is consumed: input states are
                    // saved and item updates are skipped for this frame.
                    if( mbAllowedToCloseSelf )
                    {
                        enable( false );
                    }
                    mInputStateLastFrame = stateThisFrame;
                    mPadStateLastFrame = padStateThisFrame;
                    return;
                }

                // start... toggle the menu... close it
                if( ( padStateThisFrame.IsButtonDown( Buttons.Start ) ) && ( mPadStateLastFrame.IsButtonUp( Buttons.Start ) ) )
                {
                    if( mbAllowedToCloseSelf )
                    {
                        enable( false );
                    }
                    mInputStateLastFrame = stateThisFrame;
                    mPadStateLastFrame = padStateThisFrame;
                    return;
                }
            }

            // Past the end, a vertical menu wraps to the first item while a horizontal menu stops
            // on the last.
            if( mSelectedItemIndex >= maMenuItems.Count() )
            {
                // reset to last item
                if( mHorizontalSelect )
                {
                    mSelectedItemIndex = maMenuItems.Count() - 1;
                }
                else
                {
                    mSelectedItemIndex = 0;
                }
            }

            // Before the start, a vertical menu wraps to the last item while a horizontal menu
            // stops on the first.
            if( mSelectedItemIndex < 0 )
            {
                // reset to last item
                if( mHorizontalSelect )
                {
                    mSelectedItemIndex = 0;
                }
                else
                {
                    mSelectedItemIndex = maMenuItems.Count() - 1;
                }
            }

            index = 0;

            foreach( MenuItem menuSelection in maMenuItems )
            {
                // Each item gets both frames' input so it can detect its own presses, plus whether
                // it is currently selected.
                menuSelection.Update( timeStep, ( index == mSelectedItemIndex ), stateThisFrame, mInputStateLastFrame,
                                          padStateThisFrame, mPadStateLastFrame );

                index++;
            }

            // horizonal slide?
            if( mHorizontalSelect )
            {
                // Every item is shifted by the same amount so the row scrolls until the selected
                // item sits at the screen center; with a width of 1280 the center is 640.
                float difference = 0;
                if( maMenuItems[mSelectedItemIndex].mPosition.X < mGame.graphics.PreferredBackBufferWidth / 2 )
                {

                    // Slides at 1500 pixels per second: at 1/60 second that is 25 pixels, but an
                    // item at 630 would overshoot to 655, so the step is cut to 10.
                    difference = 1500.0f * timeStep;
                    // dont' overshoot
                    if( maMenuItems[mSelectedItemIndex].mPosition.X + difference > mGame.graphics.PreferredBackBufferWidth / 2 )
                    {
                        difference = mGame.graphics.PreferredBackBufferWidth / 2 - maMenuItems[mSelectedItemIndex].mPosition.X;
                    }
                }
                else if( maMenuItems[mSelectedItemIndex].mPosition.X > mGame.graphics.PreferredBackBufferWidth / 2 )
                {

                    difference = -1500.0f * timeStep;
                    // dont' overshoot
                    if( maMenuItems[mSelectedItemIndex].mPosition.X + difference < mGame.graphics.PreferredBackBufferWidth / 2 )
                    {
                        difference = mGame.graphics.PreferredBackBufferWidth / 2 - maMenuItems[mSelectedItemIndex].mPosition.X;
                    }
                }

                foreach( MenuItem item in maMenuItems )
                {
                    item.mPosition.X += difference;
                }
            }

            // allow the menu to not display after a few seconds of inactivity
            mTimeInactive = 0.0f;
            mTimeActive += timeStep;

            // save for comparison in the next frame
            mInputStateLastFrame = stateThisFrame;
            mPadStateLastFrame = padStateThisFrame;
        }

        //* ****************************************************************
        //
        public void Draw()
        {
            // once the menu has been inactive (disabled) for 3 seconds, stop using processing power to draw it
            if( mTimeInactive <= 3.0f )
            {
                // Draw keeps rendering for 3 seconds after the menu is disabled so the fade-out
                // can play.
                mGame.spriteBatch.Begin();

                // Fades in over 0.3 seconds of active time: at 0.15 seconds the fraction is 0.5.
                float alphaFraction = mTimeActive / 0.3f;
                // going away?
                if( mTimeInactive > 0.0f )
                {
                    // While disabled the fraction runs backwards instead: 0.15 seconds after
                    // closing it is 0.5, and after 0.3 seconds it goes negative.
                    alphaFraction = 1.0f - ( mTimeInactive / 0.3f );
                }

                // clamp
                if( alphaFraction >= 1.0f )
                {
                    alphaFraction = 1.0f;
                }
                if( alphaFraction < 0.0f )
                {
                    // Once fully faded out, the tip text is sent back off screen so it scrolls in
                    // again next time.
                    mCurrentTipXCoord = mGame.graphics.PreferredBackBufferWidth + 50;
                    alphaFraction = 0.0f;
                }

                // only display the menu if it's active or has been turned off recently
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mTitlePosition, mMenuTitle, Color.Red, 2.0f );
                foreach( MenuItem menuSelection in maMenuItems )
                {
                    menuSelection.Draw( alphaFraction );
                }

                if( mDrawOverlayBars )
                    DrawOverlayBars( alphaFraction );

                mGame.spriteBatch.End();
            }

            if( mForceOverlayBars )
            {
                mGame.spriteBatch.Begin();
                DrawOverlayBars( 1.0f );
                mGame.spriteBatch.End();
            }

            if( mFadingFromBlack || mFadingToBlack )
            {
                mGame.spriteBatch.Begin();
                Color color = Color.Black;
                // Overlay opacity follows the fade timer: half the duration gives alpha 127 or so,
                // the full duration gives 255.
                color.A = ( byte )( 255.0f * ( mFadeToBlackTimer / mFadeToBlackDuration ) );
                Rectangle rect = new Rectangle( 0, 0, mGame.graphics.PreferredBackBufferWidth, mGame.graphics.PreferredBackBufferWidth );
                mGame.spriteBatch.Draw( mOverlayTexture, rect, color );
                mGame.spriteBatch.End();
            }
        }

        //* ****************************************************************
        //
        private void DrawOverlayBars( float activeFraction )
        {
            // drawing overlays
            int topBarHeight = mGame.graphics.PreferredBackBufferHeight / 6;
            // With a 720-pixel buffer the top bar is 120 pixels tall and the bottom bar 80.
            int botBarHeight = mGame.graphics.PreferredBackBufferHeight / 9;

            // The top bar slides down from above: at fraction 0 it sits at y -120, fully off
            // screen; at 0.5 at -60; at 1 at 0.
            Rectangle bufferRect = new Rectangle( 0, -topBarHeight + ( int )( topBarHeight * activeFraction ),
                                                    mGame.graphics.PreferredBackBufferWidth, topBarHeight );
            mGame.spriteBatch.Draw( mOverlayTexture, bufferRect, Color.Black );

            if( mGameTipActive )
            {
                // draw the game tips
                Color translucentColor = Color.Black;
                translucentColor.A = 127;
                // The translucent tip strip is topBarHeight minus botBarHeight tall, 40 pixels at
                // 720, and at fraction 1 spans y 600 to 640, just above the bottom bar; at 0 it
                // starts at the bottom edge.
                Rectangle bufferSectionRect = new Rectangle( 0, topBarHeight - ( int )( topBarHeight * activeFraction ) +
                                                                mGame.graphics.PreferredBackBufferHeight - topBarHeight,
                                                                mGame.graphics.PreferredBackBufferWidth, topBarHeight - botBarHeight );
                mGame.spriteBatch.Draw( mOverlayTexture, bufferSectionRect, translucentColor );

                // draw the top highscore name
                Color white = Color.White;
                // The name fades with the bars; at fraction 1 it sits at y 625 in a 720-pixel
                // buffer, inside the tip strip.
                white.A = ( byte )( 255.0f * activeFraction );
                Vector2 highScorePos = new Vector2( mCurrentTipXCoord, ( 25 + mGame.graphics.PreferredBackBufferHeight - topBarHeight +
                                                       botBarHeight - ( int )( botBarHeight * activeFraction ) ) );
                // The name is drawn only if the game has a high score table and that lookup
                // returns an entry.
                if( mGame.mHighScores != null && mGame.mHighScores.getHighScore( 0, 1 ) != null )
                    mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, highScorePos, mGame.mHighScores.getHighScore( 0, 1 ).Name, white, 0.8f );
            }

            // The bottom bar rises from below: at fraction 0 its top is at the buffer bottom, 720;
            // at 1 it is at 640.
            bufferRect = new Rectangle( 0, botBarHeight - ( int )( botBarHeight * activeFraction ) +
                                           mGame.graphics.PreferredBackBufferHeight - botBarHeight,
                                           mGame.graphics.PreferredBackBufferWidth, botBarHeight );
            mGame.spriteBatch.Draw( mOverlayTexture, bufferRect, Color.Black );
        }

        //* ****************************************************************
        //
        private void updateItemPositions()
        {
            if( !( mHorizontalSelect ) )
            {
                int xpos = mGame.graphics.PreferredBackBufferWidth / 2;
                // Centers the column around mid-height using integer halving: with 3 items,
                // spacing 70 and height 720 the rows are at 290, 360 and 430, and the title 70
                // pixels above at 220.
                int ypos = mYOffset + ( mGame.graphics.PreferredBackBufferHeight / 2 - ( maMenuItems.Count / 2 ) * mItemSpacing );
                mTitlePosition = new Vector2( xpos, ypos-70.0f);
                foreach( MenuItem item in maMenuItems )
                {
                    item.setPosition( new Vector2( xpos, ypos ) );
                    ypos += mItemSpacing;
                }
            }
            else
            {
                // center it horizontally next to each other
                int xpos = mGame.graphics.PreferredBackBufferWidth / 2 - ( maMenuItems.Count / 2 ) * mItemSpacing;
                // The row sits one sixth of the height above the bottom, the same band the top bar
                // height uses.
                int ypos = mYOffset + ( mGame.graphics.PreferredBackBufferHeight - mGame.graphics.PreferredBackBufferHeight / 6 );
                // The title takes the row's starting left x, set before the loop moves xpos.
                mTitlePosition = new Vector2( xpos, ypos - 70.0f );
                foreach( MenuItem item in maMenuItems )
                {
                    // shift over by half the item width
                    xpos += ( item.mTitle.Length / 2 ) * mItemSpacing;
                    item.setPosition( new Vector2( xpos, ypos ) );
                    xpos += ( item.mTitle.Length / 2 ) * mItemSpacing;
                }
            }
        }

        public void addResetLevelCallBackButton( string itemTitle )
        {
            bool b=( maMenuItems.Count() == 0 );
            // Each button helper wires a game method as the callback and sets mFadeBeforeCallback
            // on the new MenuButton; they differ only in that method.
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.RestartLevel );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }

        public void addQuitLevelCallBackButton( string itemTitle )
        {
            bool b = ( maMenuItems.Count() == 0 );
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.QuitLevel );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }

        public void addReturnToTitleScreen( string itemTitle )
        {
            bool b = ( maMenuItems.Count() == 0 );
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.ReturnToTitleScreen );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }

        public void addStartGameCallbackButton( string itemTitle )
        {
            bool b = ( maMenuItems.Count() == 0 );
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.startNewGame );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }

        public void addLoadGameCallbackButton( string itemTitle )
        {
            bool b = ( maMenuItems.Count() == 0 );
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.loadExistingGame );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }

        public void addQuitGameCallbackButton( string itemTitle )
        {
            bool b = ( maMenuItems.Count() == 0 );
            MenuItem item = new MenuButton( this, mGame, itemTitle, b, mGame.quitGame );
            (( MenuButton )item).mFadeBeforeCallback = true;
            maMenuItems.Add( item );
            updateItemPositions();
        }
    }
}
