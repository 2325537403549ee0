/*
 * Two-option select item: index 0 is drawn as On and index 1 as Off. It starts on Off. Each change
 * passes the raw index to the callback, so the receiver gets 0 for On and 1 for Off.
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
    class MenuOnOffSelectItem : MenuHorizontalSelectItem
    {
        public MenuOnOffSelectItem( Menu parentMenu, Game1 game, string title, bool selected, Game1.SetIntegerValue callback )
             : base( parentMenu, game, title, selected, callback )
        {
            mNumOptions = 2;
            // This starting Off state is not sent to the callback, so the receiver must already
            // match it; only later Left/Right changes are reported.
            mCurrentOptionIndex = 1;
        }

        public override void Draw( float alphaFraction )
        {
            Color color = Color.White;
            
            if( mSelected )
            {
                color=Color.Red;
            }

            color.A = ( byte )( 255.0f * alphaFraction );

            if( mCurrentOptionIndex == 0 )
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle + ": On", color, mFontScale );
            }
            else
            {
                mGame.DrawStringWithShadow( mGame.mRenderObjects.mFont, mPosition, mTitle + ": Off", color, mFontScale );
            }
        }

        public override void onItemChange()
        {
            if( mIntegerValueCallback != null )
            {
                // Note the inverted mapping against the usual convention: 0 means On here.
                mIntegerValueCallback(mCurrentOptionIndex);
            }
        }
    }
}
