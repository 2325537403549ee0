/*
 * Select item whose choices are strings appended with addString. The base class index picks one.
 * The callback receives that index rather than the string, while Draw shows the title followed by
 * the current string.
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
    class MenuStringSelectItem:MenuHorizontalSelectItem
    {
        private List<string> mStrings;

        public MenuStringSelectItem( Menu parentMenu, Game1 game, string title, bool selected, Game1.SetIntegerValue callback  )
             : base( parentMenu, game, title, selected, callback )
        {
            mCurrentOptionIndex = 0;
            mStrings = new List<string>();
        }

        public void addString(string newString)
        {
            mStrings.Add( newString );
            // The count is refreshed on every add, so strings added later extend the range that
            // Left/Right can reach.
            mNumOptions = mStrings.Count();
        }

        public override void Draw( float alphaFraction )
        {
            // With no strings added, Draw returns early and never indexes the empty list.
            if( mNumOptions == 0 )
                return;

            Color color = Color.White;

            if( mSelected )
            {
                color = Color.Red;
            }

            color.A = ( byte )( 255.0f * alphaFraction );

            if( mCurrentOptionIndex == 0 )
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle + ": " + mStrings[mCurrentOptionIndex], color, mFontScale );
            }
            else
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle + ": " + mStrings[mCurrentOptionIndex], color, mFontScale );
            }
        }

        public override void onItemChange()
        {
            if( mIntegerValueCallback != null )
            {
                // The receiver gets the position in the order the strings were added, so it must
                // know that order to map the index back to a string.
                mIntegerValueCallback( mCurrentOptionIndex );
            }
        }
    }
}
