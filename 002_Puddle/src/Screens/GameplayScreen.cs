/*
 * Runs one level of the game: it loads a level scene from an XML file, steps its physics, and
 * judges from the fluid particles whether the player won or lost. It also turns tilt input into
 * the scene's tilt angle and draws the scene with a fading overlay and feedback images.
 * LoadContent must run before Update or Draw, because both use the scene it creates. Update and
 * HandleInput share gameState, freezeTimer and fadeTimer. Update moves gameState out of Playing.
 * HandleInput then either tilts the scene or, once the level has ended, loads the next level, the
 * same level again or the main menu. Draw reads fadeTimer to set the strength of the overlay and
 * the feedback images.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Puddle.ScreenSystem;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Puddle.SceneSystem;
using Puddle.Physics;
#endregion

namespace Puddle.Screens
{
    /// <summary>
    /// Screen que é exibida durante o jogo
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Flags

        /// <summary>
        /// Update checks for a win or loss, and HandleInput applies tilt, only in Playing. Finished
        /// and GameOver both advance fadeTimer and move the camera toward the end zones; they
        /// differ only in which feedback image is drawn and which screen the confirm input loads.
        /// </summary>
        public enum GameState
        {
            Playing,
            Finished,
            GameOver
        }  

        #endregion

        #region Fields

        /// <summary>
        /// The content manager is created in LoadContent on first use and unloaded in
        /// UnloadContent, so every asset loaded through it lives exactly as long as this screen.
        /// </summary>
        private ContentManager content;
        private SpriteFont gameFont;

        /// <summary>
        /// Assigned in LoadContent or MakeTestScene; Update, HandleInput and Draw all dereference
        /// it without checking for null.
        /// </summary>
        private Scene scene;
        /// <summary>
        /// Controls whether Update calls scene.Update; LoadContent sets it to the inverse of the
        /// scene's DebugEnabled flag.
        /// </summary>
        private bool isUpdating = false;

        /// <summary>
        /// Stretched to the full virtual screen size in Draw to make the dark overlay.
        /// </summary>
        private Texture2D pixel;
        private Texture2D feedbackVictory;
        private Texture2D feedbackGameOver;
        private Texture2D feedbackPressButton;

        private GameState gameState;
        private string levelName;

        /// <summary>
        /// Put before the debug text in Draw.
        /// </summary>
        private string padInfos = "";
        /// <summary>
        /// Rebuilt from empty on each active Update and drawn only when the scene has debug
        /// enabled.
        /// </summary>
        private string infos = "";

        /// <summary>
        /// The largest tilt allowed, 20 degrees, which is about 0.349 radians.
        /// </summary>
        private float tiltAngle = MathHelper.ToRadians(20.0f);
        /// <summary>
        /// The eased tilt that is actually given to the scene; it moves toward the target tilt a
        /// little on each input call.
        /// </summary>
        private float tiltCurrent = 0.0f;

        /// <summary>
        /// Seconds of the scene's FreezeTime still left. While it is above zero, tilt input does
        /// not change the scene. It counts down only in Playing.
        /// </summary>
        private float freezeTimer = 0.0f;
        /// <summary>
        /// After the level ends, fadeTimer rises from 0 up to this 4 seconds. When it reaches 4,
        /// the scene stops updating and the press-button prompt appears.
        /// </summary>
        private float fadeDelay = 4.0f;
        private float fadeTimer = 0.0f;

        /// <summary>
        /// The largest count of particles found in end zones so far, so the progress sound plays
        /// only when that count reaches a new high.
        /// </summary>
        private int particlesFinished = 0;
        /// <summary>
        /// True when the screen was opened from the main menu, which forces the first level in
        /// LoadContent.
        /// </summary>
        private bool fromMenu = false;

        #endregion

        #region Cosntructor

        public GameplayScreen( bool FromMenu )
        {
            // Both transitions take one second and feed TransitionPosition and TransitionAlpha,
            // which Draw uses to fade to black.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            fromMenu = FromMenu;
        }

        #endregion

        #region Initialization/Loading

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Creates the manager only once, so calling LoadContent again reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("Fonts/GameFont");

            // Obtém o nome da fase da propriedade. Se não existir, carrega a primeira fase do jogo (configurável por arquivo)
            levelName = ((PuddleGame)(ScreenManager.Game)).LevelName;

            // Starting from the menu, or having no stored level name, resets the run to the
            // configured first level and sets LevelNumber to 0.
            if (fromMenu || string.IsNullOrEmpty(levelName))
            {
                // The chained assignment writes the first level's name both to the game's
                // LevelName and to the local field.
                levelName = ((PuddleGame)(ScreenManager.Game)).LevelName = ((PuddleGame)(ScreenManager.Game)).Settings.FirstLevel;
                ((PuddleGame)(ScreenManager.Game)).LevelNumber = 0;
            }

            // For example, a level name of "a" loads "Content/Levels/a.xml".
            scene = Scene.LoadFromFile("Content/Levels/" + levelName + ".xml");
            scene.Load(ScreenManager.Game);

            // These three resets bring the per-level state back to its start, so a reloaded level
            // begins with a fresh freeze time and progress count.
            freezeTimer = scene.FreezeTime;
            isUpdating = !scene.DebugEnabled;
            particlesFinished = 0;

            pixel = content.Load<Texture2D>("pixel");
            feedbackVictory = content.Load<Texture2D>("Feedbacks/victory");
            feedbackGameOver = content.Load<Texture2D>("Feedbacks/gameover");
            feedbackPressButton = content.Load<Texture2D>("Feedbacks/pressbutton");

            // Envia a referência do scene para o SoundManager
            SoundSystem.SoundManager.Instance.Start( scene );

            // Resets the game's elapsed time after a long load, so the first Update does not get a
            // large delta that would use up freezeTimer at once.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Monta uma cena para teste do jogo
        /// </summary>
        public void MakeTestScene()
        {
            // Builds a scene in code instead of from a file and replaces any loaded scene. It
            // needs an ObjectManager registered as a game service.
            scene = new Scene();

            #region Hexagon Section

            Physics.Collision hexagon = new Physics.Collision();
            hexagon.Restitution = 0.1f;
            hexagon.Friction = 0.8f;

            hexagon.Vertices.Add(new Vector2(1, 25));
            hexagon.Vertices.Add(new Vector2(45, 001));
            hexagon.Vertices.Add(new Vector2(84, 025));
            hexagon.Vertices.Add(new Vector2(84, 072));
            hexagon.Vertices.Add(new Vector2(45, 092));
            hexagon.Vertices.Add(new Vector2(1, 072));

            Physics.Collision bounds = new Physics.Collision();
            bounds.Restitution = 0.1f;
            bounds.Friction = 0.8f;

            // bounds copies the hexagon's vertices and then shifts them by (-84,-92), so x goes
            // from 1..84 to -83..0 and y from 1..92 to -91..0.
            bounds.Vertices.AddRange(hexagon.Vertices);
            bounds.Vertices.Translate(new Vector2(-84, -92));

            SceneObject hexa = new SceneObject();
            hexa.IsDynamic = false;
            hexa.Collisions.Add(hexagon);

            Sprite hexa_sprite = new Sprite();
            hexa_sprite.AssetName = "test-anim";
            hexa_sprite.Tint = Color.White;
            hexa_sprite.Origin = new Vector2(57.5f, 86.5f);
            hexa_sprite.Frames = 41;
            hexa_sprite.FrameRate = 30.0f;
            hexa_sprite.Scale = new Vector2(2, 2);

            hexa.SpritesBackground.Add(hexa_sprite);
            #endregion

            #region Circle Section
            SceneObject circle = new SceneObject();
            circle.IsDynamic = true;
            // The same hexagon Collision instance is added to both this object and the hexa
            // object.
            circle.Collisions.Add(hexagon);
            circle.Collisions.Add(bounds);
            
            Sprite circle_sprite = new Sprite();
            circle_sprite.AssetName = "test-pixel";
            circle_sprite.Tint = Color.Chocolate;
			circle_sprite.Origin = new Vector2(0.5f, 0.5f);
			circle_sprite.Scale = new Vector2(100.0f, 50f);

            circle.SpritesForeground.Add(circle_sprite);
            #endregion

            #region Floor Section

            Physics.Collision floor = new Physics.Collision();
            floor.Restitution = 0.8f;
            floor.Friction = 0.8f;
            floor.Slip = 1.0f;

            floor.Vertices.Add(new Vector2(-600, -40));
            floor.Vertices.Add(new Vector2(-600, 40));
            floor.Vertices.Add(new Vector2(600, 40));
            floor.Vertices.Add(new Vector2(600, -40));
            floor.Vertices.Add(new Vector2(0, 0));

            SceneObject floor_object = new SceneObject();
            floor_object.Mass = 10;
            floor_object.IsDynamic = false;
            floor_object.Collisions.Add(floor);

            #endregion

            #region ObjectManager inserts

            // GetService returns null when no ObjectManager is registered, and the Add calls below
            // would then throw.
            ObjectManager objectManager = (ObjectManager)ScreenManager.Game.Services.GetService(typeof(ObjectManager));

            objectManager.Add( "hexa", hexa );
            objectManager.Add( "circle", circle );
            objectManager.Add( "floor", floor_object );

            #endregion 

            #region Scene setup

            // Each instance refers to its object through the ID string registered with
            // objectManager.Add just above.
            SceneInstance hexagon_instance = new SceneInstance();
            hexagon_instance.ObjectID = "hexa";
            hexagon_instance.OriginalPosition = new Vector2(40, 30);
            hexagon_instance.OriginalRotation = MathHelper.ToRadians(0);
            scene.Instances.Add(hexagon_instance);

            SceneInstance circle_instance = new SceneInstance();
            circle_instance.ObjectID = "circle";
            circle_instance.OriginalPosition = new Vector2(-50, -100);
            circle_instance.OriginalRotation = MathHelper.ToRadians(0);
            scene.Instances.Add(circle_instance);            
            
            SceneInstance floor_instance = new SceneInstance();
            floor_instance.ObjectID = "floor";
            floor_instance.OriginalPosition = new Vector2(0, 300);
            scene.Instances.Add(floor_instance);

            SceneFluid fluid = new SceneFluid();
            fluid.Vertices.Add(new Vector2(1, 25));
            fluid.Vertices.Add(new Vector2(45, 001));
            fluid.Vertices.Add(new Vector2(84, 025));
            fluid.Vertices.Add(new Vector2(84, 072));
            fluid.Vertices.Add(new Vector2(45, 092));
            fluid.Vertices.Add(new Vector2(1, 072));
            // The fluid uses the hexagon outline shifted by (40,-100), so it covers x 41..124 and
            // y -99..-8.
            fluid.Vertices.Translate( new Vector2(40, -100) );
            scene.Fluids.Add( fluid );

            scene.BackgroundID = "purple";
            // Called last, so the scene loads with all of its instances, its fluid and its
            // background already set.
            scene.Load(ScreenManager.Game);
            #endregion
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // The scene is unloaded before the content manager that shares this screen's lifetime.
            scene.Unload(ScreenManager.Game);
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // IsActive is false while a pause screen or another screen has focus, so game time and
            // win checks stop while paused.
            if (IsActive)
            {
                // Particles
                var particles = scene.PhysicsManager.Fluids.Particles.Where(p => p.IsActive);

                // Once fadeTimer reaches fadeDelay, four seconds after the end, the simulation
                // stops and the last frame stays on screen.
                if( isUpdating && fadeTimer < fadeDelay )
                {
                    scene.Update(gameTime);                   
                }

                infos = "";

                infos += String.Format("Level: {0} ({1})\n", levelName, ((PuddleGame)(ScreenManager.Game)).LevelNumber);
                infos += String.Format("Game State: {0}\n", gameState);
                infos += String.Format("Fade timer: {0}\n", fadeTimer);
                infos += String.Format("Particles: {0} (active: {1})\n", scene.PhysicsManager.Fluids.Particles.Count, particles.Count());

                // Verifica se algum robozinho terminou seu objetivo
                if (gameState == GameState.Playing)
                {
                    if (freezeTimer > 0.0f)
                    {
                        freezeTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        freezeTimer = Math.Max(0.0f, freezeTimer);
                    }

                    // Checks run only when the level has end zones and particles; this also keeps
                    // the ratios below from dividing by zero.
                    if (scene.EndZones.Count > 0 && scene.PhysicsManager.Fluids.Particles.Count > 0)
                    {
                        // Adds the EndRatio of every end-zone collision across all end zones; for
                        // example, two zones needing 0.3 each give 0.6.
                        var endRatio = scene.EndZones.Select(i => i.SceneObject.Collisions.Sum( (C) => { return C.IsEndZone ? C.EndRatio : 0.0f; } )).Sum();
                        // The share of all particles that are still active; for example, 50 active
                        // out of 100 gives 0.5. Against an endRatio of 0.6, that is a loss.
                        var progressRatio = (float)particles.Count() / scene.PhysicsManager.Fluids.Particles.Count;

                        infos += String.Format("Total End Ratio: {0}\n", endRatio);
                        infos += String.Format("Current Ratio: {0}\n", progressRatio);

                        // Initial sanity check. If endRatio is bigger than the active particle ratio, the level can no longer be won.
                        if( endRatio > progressRatio )
                        {
                            SoundSystem.SoundManager.Instance.PlayCue( "GameOver" );
                            SoundSystem.SoundManager.Instance.Stop();

                            gameState = GameState.GameOver;
                        }
                        else
                        {
                            // If the faster test goes without a problem, proceed for the slow test.
                            var successCount = 0;
                            var totalParticles = 0;

                            // A zone counts as complete only when each of its end-zone collisions
                            // holds enough particles. A zone with no end-zone collisions compares
                            // 0 with 0 and counts as complete.
                            foreach (var instance in scene.EndZones)
                            {
                                var collisions = instance.SceneObject.Collisions.Where(c => c.IsEndZone);
                                int successZones = 0;

                                foreach( var col in collisions )
                                {
                                    MyFeature resultZone;
                                    int inside = 0;

                                    foreach (var particle in particles)
                                    {
                                        // Moves the particle's world position into the instance's
                                        // local space, where the collision vertices are defined.
                                        var pos = Vector2.Transform(particle.Position, instance.InverseTransformMatrix);

                                        // A particle counts as inside only when Intersect reports
                                        // a hit with a negative distance.
                                        if (col.Intersect(ref pos, out resultZone) && resultZone.Distance < 0)
                                        {
                                            inside++;
                                        }
                                    }

                                    // Divides by the total particle count, active or not; for
                                    // example, 25 inside out of 100 gives 0.25, which passes an
                                    // EndRatio of 0.2.
                                    var zoneRatio = (float)inside / scene.PhysicsManager.Fluids.Particles.Count;

                                    if( zoneRatio >= col.EndRatio )
                                        successZones++;

                                    // Adds up across collisions, so a particle inside two end-zone
                                    // collisions is counted twice.
                                    totalParticles += inside;

                                    infos += String.Format("Collision Ratio {0} ({1})\n", zoneRatio, col.EndRatio );
                                }

                                infos += String.Format("Collision OK {0}/{1}\n", successZones, collisions.Count());

                                if (successZones == collisions.Count())
                                    successCount++;
                            }

                            var currentFinishedRatio = (float)totalParticles / scene.PhysicsManager.Fluids.Particles.Count;

                            // Envia Progress para SoundManager
                            if (particlesFinished < totalParticles)
                            {
                                particlesFinished = totalParticles;
                                SoundSystem.SoundManager.Instance.PlayProgress(currentFinishedRatio );
                            }

                            infos += String.Format("End zones: {0}/{1}\n", successCount, scene.EndZones.Count);

                            // Se houveram zonas suficientes, então o usuário ganhou
                            if (successCount == scene.EndZones.Count)
                            {
                                SoundSystem.SoundManager.Instance.PlayCue("Victory");
                                SoundSystem.SoundManager.Instance.Stop();

                                gameState = GameState.Finished;
                            }
                        }
                    }

                    Vector2 lookAt = Vector2.Zero;
                    foreach (var particle in particles)
                    {
                        lookAt += particle.Position;
                    }

                    // Math.Max keeps the divisor at least 1, so with no active particles lookAt
                    // stays at zero instead of becoming NaN.
                    lookAt /= (float)Math.Max(1, particles.Count());


                    if (particles.Count() > 0)
                    {
                        // Moves the camera 10% of the remaining distance toward the center of the
                        // active particles on each update. It does not move when no particles are
                        // active.
                        scene.Camera.LookAt += (lookAt - scene.Camera.LookAt) * 0.1f;
                    }
                }
                else
                {
                    // Rises by real seconds and is capped at fadeDelay, so it ends at exactly 4.
                    fadeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    fadeTimer = Math.Min(fadeDelay, fadeTimer);

                    Vector2 lookAt = Vector2.Zero;
                    foreach (var endZone in scene.EndZones)
                    {
                        Vector2 zoneCenter = Vector2.Zero;
                        int count = 0;
                        foreach (var C in endZone.SceneObject.Collisions)
                        {
                            if (C.IsEndZone)
                            {
                                zoneCenter += C.Vertices.GetCentroid();
                                count++;
                            }
                        }

                        // Averages the centroids of the zone's end-zone collisions; the divisor is
                        // at least 1, so a zone without any gives zero.
                        zoneCenter /= (float)Math.Max(1, count);

                        // The local center is added to the instance's Position.
                        lookAt += endZone.Position + zoneCenter;
                    }

                    // The camera aims at the average of all end-zone centers, again with a divisor
                    // of at least 1.
                    lookAt /= (float)Math.Max(1, scene.EndZones.Count);

                    if (scene.EndZones.Count > 0)
                    {
                        scene.Camera.LookAt += (lookAt - scene.Camera.LookAt) * 0.1f;
                    }                    
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;
            PlayerIndex pressedIndex;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamepadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamepadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            // Pausing comes first: on a frame with a pause request, no tilt or continue input is
            // handled.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else if (gameState == GameState.Playing)
            {
                float tilt = 0.0f;
                if( gamepadState.IsConnected )
                {
                    // Gives a value from -1 to 1: right trigger tilts positive, left trigger
                    // negative, and both fully pressed cancel out.
                    tilt = gamepadState.Triggers.Right - gamepadState.Triggers.Left;
                }
                else
                {
                    float tiltLeft = 0.0f;
                    if (keyboardState.IsKeyDown(Keys.Left))
                        tiltLeft = 1.0f;

                    float tiltRight = 0.0f;
                    if (keyboardState.IsKeyDown(Keys.Right))
                        tiltRight = 1.0f;

                    // Arrow keys give -1, 0 or 1; holding both arrows gives 0.
                    tilt = tiltRight - tiltLeft;  
                }
                

                // Scales the input to radians; for example, a full right trigger gives about
                // 0.349.
                float desiredTilt = tilt * tiltAngle;

                if (freezeTimer <= 0.0f)
                {
                    // Moves 3% of the gap on each call. From 0 toward 0.349, the first call gives
                    // about 0.0105, so the tilt builds up smoothly.
                    tiltCurrent += (desiredTilt - tiltCurrent) * 0.03f;

                    scene.TiltAngle = tiltCurrent;
                }
            }
            else if (gameState == GameState.Finished)
            {
                // The gamepad can continue only after the fade ends, but a new Enter press works
                // at any time in this state.
                if ((fadeTimer >= fadeDelay && Helper.GamePadContinue(gamepadState)) || (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out pressedIndex)))
                {
                    // With no next level named, the run ends at the main menu.
                    if (string.IsNullOrEmpty(scene.NextLevelName))
                    {
                        LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new MainMenuScreen());
                        return;
                    }

                    // Incrementa o contador de fases
                    ((PuddleGame)(ScreenManager.Game)).LevelName = scene.NextLevelName;
                    ((PuddleGame)(ScreenManager.Game)).LevelNumber += 1;

                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(false));
                }
            }
            else if (gameState == GameState.GameOver)
            {
                if ((fadeTimer >= fadeDelay && Helper.GamePadContinue(gamepadState)) || (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out pressedIndex)))
                {
                    // LevelName is left unchanged and fromMenu is false, so the same level loads
                    // again.
                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(false));
                }
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
			// Draw Scene
            scene.PreDraw(ScreenManager.Game, gameTime);
            // PreDraw is called before the clear and Draw after it.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.AntiqueWhite, 0, 0);
            scene.Draw(ScreenManager.Game, gameTime);

            // Fundo preto semi-transparente em cima de tudo. Aplica o efeito de fading no final da fase
            float ratio = fadeTimer / fadeDelay;
            // Drawing uses the letterbox matrix, so positions are in virtual-resolution units.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, LetterBoxComponent.Matrix);
            // The overlay reaches 50% black when ratio is 1. At layer depth 1.0 with BackToFront
            // sorting, it is drawn behind the feedback images at depth 0.
            ScreenManager.SpriteBatch.Draw(pixel, Vector2.Zero, null, new Color(Color.Black, ratio * 0.5f), 0, Vector2.Zero, new Vector2(LetterBoxComponent.VirtualWidth, LetterBoxComponent.VirtualHeight), SpriteEffects.None, 1.0f);

            // Alpha is ratio/0.5 until ratio reaches 0.5 and then stays full. At 1 second, ratio
            // is 0.25 and alpha is 0.5; full opacity comes at 2 seconds.
            if (gameState == GameState.Finished)
                ScreenManager.SpriteBatch.Draw(feedbackVictory, new Vector2(LetterBoxComponent.VirtualWidth, LetterBoxComponent.VirtualHeight) * 0.5f, null, new Color(Color.White, ((ratio < 0.5f) ? ratio / 0.5f : 1.0f)), 0, new Vector2(feedbackVictory.Width, feedbackVictory.Height) * 0.5f, 1.0f, SpriteEffects.None, 0);

            if (gameState == GameState.GameOver)
                ScreenManager.SpriteBatch.Draw(feedbackGameOver, new Vector2(LetterBoxComponent.VirtualWidth, LetterBoxComponent.VirtualHeight) * 0.5f, null, new Color(Color.White, ((ratio < 0.5f) ? ratio / 0.5f : 1.0f)), 0, new Vector2(feedbackGameOver.Width, feedbackGameOver.Height) * 0.5f, 1.0f, SpriteEffects.None, 0);

            // The prompt appears only after the fade ends and is centered on the fixed point
            // (640,540).
            if (fadeTimer >= fadeDelay)
                ScreenManager.SpriteBatch.Draw(feedbackPressButton, new Vector2(1280, 1080) * 0.5f, null, Color.White, 0, new Vector2(feedbackPressButton.Width, feedbackPressButton.Height) * 0.5f, 1.0f, SpriteEffects.None, 0);

            ScreenManager.SpriteBatch.End();

            // Debug
            if (scene.DebugEnabled)
            {
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, LetterBoxComponent.Matrix);
                // The text is drawn twice, 2 pixels apart, in white and black, so it stays
                // readable on both light and dark backgrounds.
                string StatusString = String.Format("{0}\n\n{1}", padInfos, infos);
                ScreenManager.SpriteBatch.DrawString(gameFont, StatusString, new Vector2(10, 20), Color.White);
                ScreenManager.SpriteBatch.DrawString(gameFont, StatusString, new Vector2(12, 22), Color.Black);
                ScreenManager.SpriteBatch.End();
            }

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
