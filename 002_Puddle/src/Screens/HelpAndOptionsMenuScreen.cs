/*
 * Shows a help text above a menu of three entries: music volume, sound volume and Back. The two
 * volumes are static ints in tenths, so they survive leaving and reopening the screen. Selecting a
 * volume entry steps its value down, pushes both values to SoundManager and rewrites the entry
 * texts.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Puddle.ScreenSystem;
using Puddle.SoundSystem;
#endregion

namespace Puddle.Screens
{
    /// <summary>
    /// How to play, and the music and sound volumes
    /// </summary>
    class HelpAndOptionsMenuScreen : MenuScreen
    {
        private const string help =
            "Tilt the world with Left and Right (or the\n" +
            "triggers) to lead the puddle into the green\n" +
            "goal. Fire and acid eat it: lose too much\n" +
            "and the level is lost. Escape pauses.";

        // volumes in tenths, kept while the game runs
        private static int musicVolume = 10;
        private static int soundVolume = 10;

        private MenuEntry musicMenuEntry = new MenuEntry("");
        private MenuEntry soundMenuEntry = new MenuEntry("");

        public HelpAndOptionsMenuScreen()
            : base("Help & Options")
        {
            MenuEntry backMenuEntry = new MenuEntry("Back");

            // (v + 10) % 11 steps the value down by one and wraps: 7 gives 17 % 11 = 6, and 0
            // gives 10 % 11 = 10.
            musicMenuEntry.Selected += (sender, e) => { musicVolume = (musicVolume + 10) % 11; SetVolumes(); };
            soundMenuEntry.Selected += (sender, e) => { soundVolume = (soundVolume + 10) % 11; SetVolumes(); };
            // Back goes through OnCancel, so it leaves the screen the same way as a cancel press.
            backMenuEntry.Selected += (sender, e) => OnCancel(e.PlayerIndex);

            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(soundMenuEntry);
            MenuEntries.Add(backMenuEntry);
            // Only the texts are set here, so SoundManager gets the values on the first selection,
            // not when the screen opens.
            SetTexts();
        }

        /// <summary>
        /// Selecting a volume lowers it a tenth, from silence back to full
        /// </summary>
        private void SetVolumes()
        {
            // Tenths become a 0..1 level, so 7 gives 0.7. Both volumes are pushed whichever one
            // changed.
            SoundManager.Instance.MusicVolume = musicVolume / 10f;
            SoundManager.Instance.DefaultVolume = soundVolume / 10f;
            SetTexts();
        }

        private void SetTexts()
        {
            musicMenuEntry.Text = "Music volume: " + musicVolume;
            soundMenuEntry.Text = "Sound volume: " + soundVolume;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteFont font = ScreenManager.FontLittle;
            Vector2 size = font.MeasureString(help);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, LetterBoxComponent.Matrix);
            // The help text is centered on x 640 at y 190 in the letterbox coordinates and fades
            // with the transition. base.Draw then draws the title and entries over it.
            ScreenManager.SpriteBatch.DrawString(font, help, new Vector2(640 - size.X / 2, 190), Color.Black * (TransitionAlpha / 255f));
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
