/*
 * Popup menu over the gameplay with Resume and Quit to Main Menu. Adding it pauses the sound
 * through LoadContent. Resume and a cancel press both go through OnCancel, which resumes the sound
 * before exiting. Quit stops the sound and replaces all screens with the main menu.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Puddle.ScreenSystem;
using Puddle.SoundSystem;
#endregion

namespace Puddle.Screens
{
    /// <summary>
    /// Pause popup over the gameplay: the sound pauses while it is up
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            // As a popup it leaves the gameplay below uncovered and still drawn, though without
            // input.
            IsPopup = true;

            MenuEntry resumeMenuEntry = new MenuEntry("Resume");
            MenuEntry quitMenuEntry = new MenuEntry("Quit to Main Menu");
            resumeMenuEntry.Selected += (sender, e) => OnCancel(e.PlayerIndex);
            quitMenuEntry.Selected += QuitMenuEntrySelected;
            MenuEntries.Add(resumeMenuEntry);
            MenuEntries.Add(quitMenuEntry);
        }

        public override void LoadContent()
        {
            // ScreenManager.AddScreen calls this once the manager is initialized, so the sound
            // pauses when the popup opens.
            SoundManager.Instance.Pause();
        }

        /// <summary>
        /// Resumes the game
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            SoundManager.Instance.Resume();
            ExitScreen();
        }

        private void QuitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SoundManager.Instance.Stop();
            // Load exits every screen, this one and the gameplay included, and adds the main menu
            // once they are gone.
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            // At full transition this is 255 * 2 / 3 = 170 in integer math, so the game stays
            // faintly visible. The fade is drawn before the menu so the text sits on top.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }
    }
}
