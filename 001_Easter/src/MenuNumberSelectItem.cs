/*
 * Horizontal select item whose choices are integers, appended in consecutive runs by addChoices.
 * The base class index picks one of them. On a change, the chosen value (not its index) goes to
 * the callback, and Draw shows it after the title.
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
    class MenuNumberSelectItem : MenuHorizontalSelectItem
    {
        List<int> mValidChoices;

        public MenuNumberSelectItem( Menu parentMenu, Game1 game, string title, bool selected, Game1.SetIntegerValue callback  )
            : base( parentMenu, game, title, selected, callback )
        {
            mValidChoices = new List<int>();
        }

        // add a grouping of numbers for selection
        public void addChoices( int startIndex, int numItems )
        {
            // For example, addChoices(5, 3) appends 5, 6 and 7. Later calls extend the list and
            // keep duplicates, and a numItems of zero or less adds nothing.
            for( int i = startIndex; i < startIndex + numItems; i++ )
            {
                mValidChoices.Add( i );
            }

            mNumOptions = mValidChoices.Count();
        }

        // call any callback to notify anything dependent on this value of the change
        public override void onItemChange()
        {
            if( mIntegerValueCallback != null )
            {
                // The value at index 0 is never sent when the item is created; only later changes
                // reach the callback.
                mIntegerValueCallback( mValidChoices[mCurrentOptionIndex] );
            }
        }

        public override void Draw( float alphaFraction )
        {
            Color color = Color.White;

            if( mSelected )
            {
                color = Color.Red;
            }

            color.A = ( byte )( 255.0f * alphaFraction );

           
            // Indexes mValidChoices directly, so at least one addChoices call with a positive
            // count must come before the first Draw.
            mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle + ": " + mValidChoices[mCurrentOptionIndex], color, mFontScale );
        }
    }
}
