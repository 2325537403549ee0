/*
 * Menu entry that runs a stored callback when the base MenuItem reports an Enter or A press. If
 * mDisableParentMenuOnSelect is set, the parent menu is switched off first; the callback then runs
 * at once or is handed to the parent menu's FadeToBlack, depending on mFadeBeforeCallback.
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
    class MenuButton : MenuItem
    {
        private Game1.VoidCallback mCallback;
        public bool mFadeBeforeCallback;
        public bool mDisableParentMenuOnSelect;

        public MenuButton( Menu parentMenu, Game1 game, string title, bool selected, Game1.VoidCallback callback )
            : base( parentMenu, game, title, selected )
        {
            mCallback=callback;
        }

        public override void onItemPressed()
        {
            // With a null callback a press does nothing at all, and the parent menu is left
            // enabled even if mDisableParentMenuOnSelect is set.
            if( mCallback != null )
            {
                if( mDisableParentMenuOnSelect )
                {
                    mParentMenu.mEnabled = false;
                }

                if( mFadeBeforeCallback )
                {
                    mParentMenu.FadeToBlack( 1.0f, mCallback );
                }
                else
                {
                    mCallback();
                }
            }
        }
    }
}
