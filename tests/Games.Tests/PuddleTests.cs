/*
 * Tests for the Puddle game that share one running game and drive it two ways. Some build scenes
 * directly and step their physics frame by frame. Others write level XML, load it through the
 * loading screen, and send synthesized key presses to the screens on top. MakeScene registers
 * objects in the game's ObjectManager service before the scene loads them, and each scene test
 * unloads its scene when done. WaitFor advances whole game frames until the wanted screen arrives,
 * because screen changes and level loading span several frames.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using Puddle;
using Puddle.Fluids;
using Puddle.Physics;
using Puddle.SceneSystem;
using Puddle.Screens;
using Puddle.ScreenSystem;
using Puddle.SoundSystem;
using Xunit;

namespace Games.Tests
{
    // SoundManager allows one instance per process, so the Puddle tests share one game.
    public class PuddleFixture : IDisposable
    {
        /// <summary>
        /// Created once for the whole test class; the frame run in the constructor gives the game
        /// its components and services before any test looks up the ScreenManager or ObjectManager.
        /// </summary>
        public PuddleGame Game = new PuddleGame();

        public PuddleFixture()
        {
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            // xUnit calls this once, after the last test of the class has run.
            Game.Dispose();
        }
    }

    public class PuddleTests : IClassFixture<PuddleFixture>
    {
        /// <summary>
        /// Each Step passes this 1/60 s elapsed time to the scene, so 60 steps make one simulated
        /// second and 125 steps about 2.08 s.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        PuddleGame mGame;
        ScreenManager mScreens;

        public PuddleTests(PuddleFixture lFixture)
        {
            mGame = lFixture.Game;
            // Single throws unless the game holds exactly one ScreenManager component, so a
            // missing or doubled manager fails here.
            mScreens = mGame.Components.OfType<ScreenManager>().Single();
        }

        // Keys newly down for every player.
        static InputState Press(params Keys[] laKeys)
        {
            InputState lInput = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                // Only the current keyboard states are set; the previous states stay as a new
                // InputState leaves them, which is what lets the keys read as newly pressed.
                lInput.CurrentKeyboardStates[i] = new KeyboardState(laKeys);
            }
            return lInput;
        }

        // Steps the game until a screen of type T is on top (transitions and loading take frames).
        T WaitFor<T>(GameScreen lNotThis = null) where T : GameScreen
        {
            // Stops once the top screen is a T other than lNotThis, so a caller can wait for a
            // fresh screen of the same type to replace the old one. The 400-frame cap turns a
            // screen that never arrives into the assertion failure below instead of a hang.
            for (int i = 0; i < 400 && !(mScreens.GetScreens().Last() is T && mScreens.GetScreens().Last() != lNotThis); i++)
            {
                mGame.RunOneFrame();
            }
            // Assert.IsType demands exactly T, not a subclass.
            return Assert.IsType<T>(mScreens.GetScreens().Last());
        }

        static Collision Box(float lrX0, float lrY0, float lrX1, float lrY1)
        {
            Collision lBox = new Collision();
            // Corners go (x0,y0), (x1,y0), (x1,y1), (x0,y1), one fixed winding; the Intersect test
            // reverses it to check the other.
            lBox.Vertices.AddRange(new[] { new Vector2(lrX0, lrY0), new Vector2(lrX1, lrY0), new Vector2(lrX1, lrY1), new Vector2(lrX0, lrY1) });
            return lBox;
        }

        // A scene of one object per shape (placed at the origin) and one fluid per rectangle.
        Scene MakeScene(float lrGravityFactor, Collision[] laShapes, params Collision[] laFluids)
        {
            ObjectManager lObjects = (ObjectManager)mGame.Services.GetService(typeof(ObjectManager));
            Scene lScene = new Scene();
            lScene.PhysicsManager.GravityFactor = lrGravityFactor;
            for (int i = 0; i < laShapes.Length; i++)
            {
                SceneObject lObject = new SceneObject();
                lObject.Collisions.Add(laShapes[i]);
                lObjects.Add("test" + i, lObject);
                // Each instance refers to its object by the same "test"+index ID, so shape i ends
                // up in instance i.
                lScene.Instances.Add(new SceneInstance() { ObjectID = "test" + i });
            }
            foreach (Collision lFluid in laFluids)
            {
                SceneFluid lSceneFluid = new SceneFluid();
                // Only the rectangle's vertices are used; Box serves here just as a way to build a
                // rectangle.
                lSceneFluid.Vertices.AddRange(lFluid.Vertices);
                lScene.Fluids.Add(lSceneFluid);
            }
            // Loading builds the particles and physics for the scene; each test that uses this
            // helper unloads the scene at its end.
            lScene.Load(mGame);
            return lScene;
        }

        static Vector2 Mean(Scene lScene)
        {
            var laActive = lScene.PhysicsManager.Fluids.Particles.Where(p => p.IsActive).ToList();
            // Averages only active particles; with none active, the count is 0 and the float
            // division gives NaN components.
            return laActive.Aggregate(Vector2.Zero, (s, p) => s + p.Position) / laActive.Count;
        }

        static void Step(Scene lScene, int lnFrames)
        {
            for (int i = 0; i < lnFrames; i++)
            {
                lScene.Update(Frame);
            }
        }

        [Fact]
        public void LevelFileLoadsIntoSceneAsWritten()
        {
            // The path is relative to the working directory; the written test levels go to the
            // same Content/Levels folder.
            Scene lScene = Scene.LoadFromFile("Content/Levels/Level1.xml");
            Assert.Equal(new[] { "basin", "fire", "goal" }, lScene.Instances.Select(i => i.ObjectID));
            Assert.Equal(new Vector2(1480, 280), lScene.Instances[2].OriginalPosition);
            Assert.Equal(new Vector2(1050, 450), lScene.Fluids[0].Vertices[2]);
            Assert.Equal("Level2", lScene.NextLevelName);
            Assert.Equal(30, lScene.PhysicsManager.Fluids.InfluenceRadius);

            lScene.Load(mGame);
            // Of the three instances, only the goal at index 2 becomes an end zone.
            Assert.Same(lScene.Instances[2], Assert.Single(lScene.EndZones));
            // the fluid's 300 x 150 rectangle filled at half the influence radius
            Assert.Equal(200, lScene.PhysicsManager.Fluids.Particles.Count);
            Assert.All(lScene.PhysicsManager.Fluids.Particles, p => Assert.InRange(p.Position.X, 750, 1050));
            lScene.Unload(mGame);
        }

        [Fact]
        public void EachShapeOfAnObjectCollidesWhereItIsDrawn()
        {
            SceneObject lObject = new SceneObject();
            lObject.Collisions.Add(Box(0, 0, 10, 10));
            lObject.Collisions.Add(Box(100, 0, 110, 10));
            SceneInstance lInstance = new SceneInstance() { OriginalPosition = new Vector2(500, 0) };
            lInstance.Load(lObject, new PhysicsSimulator());

            // The second box spans 100..110 in the object, so at the instance position (500,0) it
            // lies at 600..610. The probe 604..606 only overlaps it if Geoms[1] is offset by the
            // instance position.
            Vector2 lMin = new Vector2(604, 4), lMax = new Vector2(606, 6);
            AABB lDrawn = new AABB();
            lDrawn.Update(ref lMin, ref lMax);
            Assert.True(AABB.Intersect(lInstance.Geoms[1].AABB, lDrawn));
        }

        [Fact]
        public void AnAttractingFieldPullsParticlesIn()
        {
            Particle lParticle = new Particle(new Vector2(10, 0));
            new FieldForce(Vector2.Zero, 100, 50).Apply(lParticle);
            lParticle.Update(1);
            // The field is centred at the origin, so a particle starting at x = 10 has to move
            // toward smaller x after one update.
            Assert.True(lParticle.Position.X < 10);
        }

        [Fact]
        public void FluidFallsAndRestsOnTheFloor()
        {
            // Y grows downward: the floor's top is at y = 300 and the fluid starts 100 to 200
            // above it. After 400 steps (about 6.7 s) every particle must be active and lie
            // between y = 200 and just below the floor top, with a small mean speed.
            Scene lScene = MakeScene(0.15f, new[] { Box(-600, 300, 600, 400) }, Box(-100, 100, 100, 200));
            Step(lScene, 400);

            var laParticles = lScene.PhysicsManager.Fluids.Particles;
            Assert.All(laParticles, p => Assert.True(p.IsActive && p.Position.Y < 302 && p.Position.Y > 200));
            Assert.InRange(Mean(lScene).Y, 250, 300);
            Assert.True(laParticles.Average(p => p.velocity.Length()) < 0.5f);
            lScene.Unload(mGame);
        }

        [Fact]
        public void TiltingTurnsGravity()
        {
            Scene lScene = MakeScene(0.15f, new[] { Box(-600, 300, 600, 400) }, Box(-100, 200, 100, 300));
            // The fluid starts on the floor and is given 100 steps to settle, so the X shift
            // measured afterwards comes from the tilt alone.
            Step(lScene, 100);
            float lrStart = Mean(lScene).X;

            lScene.TiltAngle = MathHelper.ToRadians(20);
            Step(lScene, 150);
            // A mean shift of more than 50 to the right over 150 steps shows gravity gained a
            // positive X part at 20 degrees.
            Assert.True(Mean(lScene).X > lrStart + 50);
            lScene.Unload(mGame);
        }

        [Fact]
        public void KillingZonesKillAtOnceOrOverTime()
        {
            Collision lFire = Box(-200, -100, 0, 100);
            lFire.IsKillingZone = true;
            lFire.KillingType = KillingType.Fire;
            Collision lAcid = Box(100, -100, 300, 100);
            lAcid.IsKillingZone = true;
            lAcid.KillingType = KillingType.Acid;
            lAcid.KillingRate = 0.5f;
            // Zero gravity keeps each fluid inside the zone it starts in. Fire covers x from -200
            // to 0 and acid covers 100 to 300.
            Scene lScene = MakeScene(0, new[] { lFire, lAcid }, Box(-150, -50, -50, 50), Box(150, -50, 250, 50));
            var laParticles = lScene.PhysicsManager.Fluids.Particles;
            // Particles are split by position before any step, while every particle still sits in
            // its own zone.
            var laBurnt = laParticles.Where(p => p.Position.X < 0).ToList();
            var laEaten = laParticles.Where(p => p.Position.X > 0).ToList();

            // each death plays "Kill" + the zone's type: a cue the sound bank lacks would throw
            Step(lScene, 1);
            Assert.All(laBurnt, p => Assert.False(p.IsActive));
            // One step is enough for fire to deactivate its particles, while acid has only lowered
            // Life below 1.
            Assert.All(laEaten, p => Assert.True(p.IsActive && p.Life < 1));

            // 0.5 a second: two seconds
            Step(lScene, 125);
            Assert.All(laEaten, p => Assert.False(p.IsActive));
            lScene.Unload(mGame);
        }

        // Writes a level of the goal and fire objects with the fluid in one of them.
        static void WriteLevel(string lName, bool lbInFire, string lNext)
        {
            // The fluid corners come from x offsets 0,1,1,0 times 150 and y values 20,20,100,100.
            // Outside the fire that gives (20,20), (170,20), (170,100) and (20,100), which sit at
            // the goal at the origin; inside the fire each x is 500 larger. Gravity is 0, so the
            // fluid stays where it is placed.
            string lXml = "<Scene><Instances>" +
                "<SceneInstance><ObjectID>goal</ObjectID><OriginalPosition><X>0</X><Y>0</Y></OriginalPosition></SceneInstance>" +
                "<SceneInstance><ObjectID>fire</ObjectID><OriginalPosition><X>500</X><Y>0</Y></OriginalPosition></SceneInstance>" +
                "</Instances><Fluids><SceneFluid><Vertices>" +
                string.Concat(new[] { 0, 1, 1, 0 }.Select((x, i) => string.Format("<Vector2><X>{0}</X><Y>{1}</Y></Vector2>",
                    (lbInFire ? 520 : 20) + x * 150, i < 2 ? 20 : 100))) +
                "</Vertices></SceneFluid></Fluids><PhysicsManager GravityFactor=\"0\" />" +
                "<NextLevelName>" + lNext + "</NextLevelName></Scene>";
            // Written under the test assembly's directory, in the Content/Levels folder that level
            // files are read from.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Content/Levels/" + lName + ".xml"), lXml);
        }

        GameplayScreen Play(string lLevel, bool lbFromMenu = false)
        {
            // The level name is set before the screen is created, because the screen loads the
            // level it names.
            mGame.LevelName = lLevel;
            LoadingScreen.Load(mScreens, false, PlayerIndex.One, new GameplayScreen(lbFromMenu));
            GameplayScreen lScreen = WaitFor<GameplayScreen>();
            // One more frame lets the new top screen update before the test sends it input.
            mGame.RunOneFrame();
            return lScreen;
        }

        [Fact]
        public void EnoughFluidInTheEndZoneWinsAndEnterLoadsTheNextLevelThenTheMenu()
        {
            WriteLevel("TestWin", false, "TestLast");
            // TestLast names no next level, so finishing it returns to the main menu.
            WriteLevel("TestLast", false, "");
            GameplayScreen lScreen = Play("TestWin");
            int lnLevel = mGame.LevelNumber;

            lScreen.HandleInput(Press(Keys.Enter));
            // The old screen is passed so that only a newly loaded GameplayScreen ends the wait.
            lScreen = WaitFor<GameplayScreen>(lScreen);
            mGame.RunOneFrame();
            Assert.Equal("TestLast", mGame.LevelName);
            Assert.Equal(lnLevel + 1, mGame.LevelNumber);

            lScreen.HandleInput(Press(Keys.Enter));
            WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void TooLittleFluidLeftLosesAndEnterRetries()
        {
            // Play from the menu loads the first level, though a later level was reached before
            WriteLevel("TestLose", true, "TestWin");
            string lFirst = mGame.Settings.FirstLevel;
            // The game is shared by all tests, so FirstLevel is restored in finally whatever
            // happens.
            mGame.Settings.FirstLevel = "TestLose";
            try
            {
                GameplayScreen lScreen = Play("TestWin", true);

                lScreen.HandleInput(Press(Keys.Enter));
                // A retry loads a new screen instead of reusing the one that lost.
                Assert.NotSame(lScreen, WaitFor<GameplayScreen>(lScreen));
                Assert.Equal("TestLose", mGame.LevelName);
            }
            finally
            {
                mGame.Settings.FirstLevel = lFirst;
            }
        }

        [Fact]
        public void IntersectGivesSignedDistanceAndOutwardNormalOnBothWindingsAndConcaveShapes()
        {
            // Declared outside the loop because the out argument is reused by every Intersect call
            // below.
            MyFeature lFeature;
            foreach (bool lbReversed in new[] { false, true })
            {
                Collision lSquare = Box(0, 0, 10, 10);
                if (lbReversed)
                {
                    lSquare.Vertices.Reverse();
                }
                Vector2 lInside = new Vector2(2, 5), lOutside = new Vector2(15, 5);
                Assert.True(lSquare.Intersect(ref lInside, out lFeature));
                // (2,5) is 2 from the edge x = 0 and farther from the others, so the distance is
                // -2, the normal is -X, and reversing the winding must not flip either.
                Assert.Equal(-2, lFeature.Distance, 4);
                Assert.Equal(-Vector2.UnitX, lFeature.Normal);
                Assert.Same(lSquare, lFeature.Collision);
                Assert.False(lSquare.Intersect(ref lOutside, out lFeature));
                // Outside, (15,5) is 5 from the edge x = 10, so the distance is +5 with normal +X.
                Assert.Equal(5, lFeature.Distance, 4);
                Assert.Equal(Vector2.UnitX, lFeature.Normal);

                // on the edge: the edge's outward normal
                Vector2 lOnEdge = new Vector2(5, 0);
                lSquare.Intersect(ref lOnEdge, out lFeature);
                Assert.Equal(-Vector2.UnitY, lFeature.Normal);

                // within sticking distance
                lSquare.DStick = 6;
                // A DStick of 6 is larger than that distance of 5, so the outside point now counts
                // as touching.
                Assert.True(lSquare.Intersect(ref lOutside, out lFeature));
            }

            Collision lL = new Collision();
            lL.Vertices.AddRange(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 4), new Vector2(4, 4), new Vector2(4, 10), new Vector2(0, 10) });
            Vector2 lNotch = new Vector2(7, 7), lArm = new Vector2(1, 8);
            Assert.False(lL.Intersect(ref lNotch, out lFeature));
            // In the notch, (7,7) lies 3 from both the edge x = 4 and the edge y = 4, and it is
            // outside the L even though it is inside its bounding box.
            Assert.Equal(3, lFeature.Distance, 4);
            Assert.True(lL.Intersect(ref lArm, out lFeature));
            // (1,8) in the upright arm is nearest to the edge x = 0, at depth 1.
            Assert.Equal(-1, lFeature.Distance, 4);
            Assert.Equal(-Vector2.UnitX, lFeature.Normal);
        }

        [Fact]
        public void MenuReachesPlayHelpAndOptionsCreditsAndExit()
        {
            LoadingScreen.Load(mScreens, false, null, new PressStartScreen());
            WaitFor<PressStartScreen>().HandleInput(Press(Keys.Enter));
            // lMenu stays the same instance below the screens opened from it and keeps its
            // selection between visits.
            MainMenuScreen lMenu = WaitFor<MainMenuScreen>();

            lMenu.HandleInput(Press(Keys.Down));
            lMenu.HandleInput(Press(Keys.Enter));
            // Down from the first entry, Play, selects the second entry, Help and Options.
            HelpAndOptionsMenuScreen lHelp = WaitFor<HelpAndOptionsMenuScreen>();
            // each press lowers the music a tenth, from silence back to full
            lHelp.HandleInput(Press(Keys.Enter));
            Assert.Equal("Music volume: 9", lHelp.MenuEntries[0].Text);
            for (int i = 0; i < 9; i++)
            {
                lHelp.HandleInput(Press(Keys.Enter));
            }
            // From 10, the first press gives 9 and nine more reach 0; the next press wraps back to
            // 10.
            Assert.Equal("Music volume: 0", lHelp.MenuEntries[0].Text);
            lHelp.HandleInput(Press(Keys.Enter));
            Assert.Equal("Music volume: 10", lHelp.MenuEntries[0].Text);
            lHelp.HandleInput(Press(Keys.Escape));
            WaitFor<MainMenuScreen>().HandleInput(Press(Keys.Down));
            // Back on the menu, the selection is still Help and Options, so one Down reaches
            // Credits.
            lMenu.HandleInput(Press(Keys.Enter));
            WaitFor<CreditsScreen>().HandleInput(Press(Keys.Escape));
            WaitFor<MainMenuScreen>().HandleInput(Press(Keys.Up));
            lMenu.HandleInput(Press(Keys.Up));
            // Two Ups from Credits return to Play.
            lMenu.HandleInput(Press(Keys.Enter));
            WaitFor<GameplayScreen>();

            // back to the menu: Exit is the entry above Play
            LoadingScreen.Load(mScreens, false, PlayerIndex.One, new MainMenuScreen());
            lMenu = WaitFor<MainMenuScreen>();
            bool lbExiting = false;
            // The handler records that selecting Exit raised the game's Exiting event during the
            // next frame.
            mGame.Exiting += (s, e) => lbExiting = true;
            lMenu.HandleInput(Press(Keys.Up));
            lMenu.HandleInput(Press(Keys.Enter));
            mGame.RunOneFrame();
            Assert.True(lbExiting);
        }

        [Fact]
        public void PauseAndResumeStopAndRestartTheSound()
        {
            Scene lScene = new Scene();
            lScene.Sounds.Add(new SoundInstance() { CueName = "Music" });
            // Starting the scene's sounds creates the cue that the pause screen pauses and the
            // test checks.
            SoundManager.Instance.Start(lScene);
            var lCue = lScene.Sounds[0].Cue;

            PauseMenuScreen lPause = new PauseMenuScreen();
            mScreens.AddScreen(lPause, PlayerIndex.One);
            // Adding the pause screen pauses the cue at once, and Enter on its first entry resumes
            // it.
            Assert.True(lCue.IsPaused);
            lPause.HandleInput(Press(Keys.Enter));
            Assert.False(lCue.IsPaused);

            lPause = new PauseMenuScreen();
            mScreens.AddScreen(lPause, PlayerIndex.One);
            lPause.HandleInput(Press(Keys.Down));
            // The second entry stops the sound and leads back to the main menu.
            lPause.HandleInput(Press(Keys.Enter));
            Assert.True(lCue.IsStopped || lCue.IsStopping);
            WaitFor<MainMenuScreen>();
        }
    }
}
