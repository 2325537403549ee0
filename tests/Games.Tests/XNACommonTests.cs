/*
 * Tests for the shared XNACommon library, including the Mappy tile map loader and renderer,
 * sprite-sheet coordinates, two particle systems, the input controller, the camera track, render
 * properties and high scores. Map files are written as raw 32-bit integers into fresh temporary
 * directories. Storage goes through XDG_DATA_HOME pointed at a temporary folder. Some private
 * state is reached by reflection: a renderer's particle array, the keyboard's non-public SetKeys
 * (always cleared again in finally, since keyboard state is global) and the high score mutex. Work
 * done on the high score background thread is checked by polling with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNACommon;
using XNACommon.Particles;
using Xunit;

namespace Games.Tests
{
    public class XNACommonTests
    {
        static string TempDir()
        {
            // A new GUID-named directory per call keeps tests apart; nothing here deletes it.
            string lDir = Path.Combine(Path.GetTempPath(), "games-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lDir);
            return lDir;
        }

        /// <summary>
        /// BinaryWriter writes each int as 4 little-endian bytes, in the order the map header and
        /// tiles are read.
        /// </summary>
        static string WriteMap(params int[] laInts)
        {
            string lPath = Path.Combine(TempDir(), "map.xmp");
            using (BinaryWriter lWriter = new BinaryWriter(File.Create(lPath)))
            {
                foreach (int ln in laInts)
                {
                    lWriter.Write(ln);
                }
            }
            return lPath;
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart, so about 5 s in all, then returns one last check so
        /// a late success still counts.
        /// </summary>
        static bool WaitFor(Func<bool> lCondition)
        {
            for (int i = 0; i < 100 && !lCondition(); i++)
            {
                Thread.Sleep(50);
            }
            return lCondition();
        }

        [Fact]
        public void MapLoadsColumnMajorAndAnswersTiles()
        {
            // 2x3 map, 32px tiles, 2 layers, column-major
            XNAMappyLoader lLoader = new XNAMappyLoader();
            // The header gives a 2 by 3 map with 32 by 16 tiles; then come 2 x 3 x 2 = 12 tile
            // values. Column-major, (x,y) in layer l is item l*6 + x*3 + y. So (0,2,0) is item 2,
            // value 3; (1,0,0) is item 3, value 4; and (1,2,1) is item 11, value 12.
            lLoader.Load(WriteMap(2, 3, 32, 16, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12), 2, 1);

            Assert.True(lLoader.IsInitialised());
            Assert.Equal(3, lLoader.GetTileIndex(0, 2, 0));
            Assert.Equal(4, lLoader.GetTileIndex(1, 0, 0));
            Assert.Equal(12, lLoader.GetTileIndex(1, 2, 1));
            // A coordinate below 0 or past the width or height gives 0 rather than throwing.
            Assert.Equal(0, lLoader.GetTileIndex(-1, 0, 0));
            Assert.Equal(0, lLoader.GetTileIndex(0, -1, 0));
            Assert.Equal(0, lLoader.GetTileIndex(2, 0, 0));
            Assert.Equal(0, lLoader.GetTileIndex(0, 3, 0));
        }

        [Theory]
        [InlineData(0, 1, 32, 32, 1)]
        [InlineData(1, -1, 32, 32, 1)]
        [InlineData(1, 1, 0, 32, 1)]
        [InlineData(1, 1, 32, 0, 1)]
        [InlineData(1, 1, 32, 32, -5)]
        public void CorruptedMapIsRefused(int lnMapX, int lnMapY, int lnTileX, int lnTileY, int lnTile)
        {
            // Each data row has one bad header or tile value: zero width, negative height, zero
            // tile width, zero tile height, or a negative tile.
            string lPath = WriteMap(lnMapX, lnMapY, lnTileX, lnTileY, lnTile);
            // Assert.Throws matches the exact type, so the loader must throw a plain Exception
            // rather than a subclass.
            Exception lError = Assert.Throws<Exception>(() => new XNAMappyLoader().Load(lPath, 1, 1));
            Assert.Equal("Corrupted map file", lError.Message);
        }

        [Fact]
        public void UVCoordFindsEachCell()
        {
            XNAUVCoord lCoord = new XNAUVCoord(512, 256, 128, 128);
            // A 512 by 256 sheet of 128-pixel cells has 4 columns and 2 rows, numbered by row.
            // Cell 5 is row 1, column 1, at (128,128); cell 6 is column 2, at (256,128).
            Assert.Equal(new Rectangle(128, 128, 128, 128), lCoord.GetSprite(5));
            Assert.Equal(new Rectangle(256, 128, 128, 128), XNAUVCoord.GetSprite(512, 256, 128, 128, 6));
        }

        [Fact]
        public void ParticleRendererAgesBouncesAndKills()
        {
            ParticleRenderer lRenderer = new ParticleRenderer();
            lRenderer.Init(null, null, null);
            lRenderer.AddParticle(0, new Vector3(0f, 10f, 0f), new Vector3(0f, -40f, 0f), Vector3.One, 1f, 0f, 2, 0, 0f);
            lRenderer.SetBounceAt(0f);
            lRenderer.AddParticle(1, Vector3.Zero, Vector3.Zero, Vector3.One, 1f, 0f, 50, 0, -100f);
            // The private particles field is read through reflection after each update to check
            // positions and state.
            FieldInfo lField = typeof(ParticleRenderer).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance);

            lRenderer.Update(0.5f);
            particle[] laParts = (particle[])lField.GetValue(lRenderer);
            Assert.Equal(50, laParts[0].lifetime);
            // Particle 0 starts at y = 10 and moves at -40, so after 0.5 s it is at 10 - 20 = -10.
            Assert.Equal(-10f, laParts[0].pos.Y);

            lRenderer.Update(0.5f);
            laParts = (particle[])lField.GetValue(lRenderer);
            // went below the floor: put back on it, moving up at half speed
            Assert.Equal(20f, laParts[0].posdelta.Y);
            Assert.Equal(10f, laParts[0].pos.Y);
            // The -100 passed as the last argument lowers particle 1's alpha by 100 per second,
            // reaching 155 after 1 s.
            Assert.Equal(155f, laParts[1].alpha);

            lRenderer.Update(1.1f);
            laParts = (particle[])lField.GetValue(lRenderer);
            // After 2.1 s in all, particle 0 is gone and particle 1 is not; particle 1 is gone
            // once the total reaches 4.1 s.
            Assert.False(laParts[0].active);
            Assert.True(laParts[1].active);
            lRenderer.Update(2f);
            Assert.False(((particle[])lField.GetValue(lRenderer))[1].active);

            // short steps add up: a 1 s particle is gone after 1.1 s at 200 steps a second
            lRenderer.AddParticle(0, Vector3.Zero, Vector3.Zero, Vector3.One, 1f, 0f, 1, 0, 0f);
            for (int i = 0; i < 220; i++)
            {
                lRenderer.Update(0.005f);
            }
            Assert.False(((particle[])lField.GetValue(lRenderer))[0].active);
        }

        [Fact]
        public void InputControllerTellsPressedFromHeld()
        {
            // SetKeys is the keyboard's non-public static hook; the lists passed to it stand in
            // for the keys held down.
            MethodInfo lSetKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
            XNAInputController lInput = new XNAInputController();
            try
            {
                lSetKeys.Invoke(null, new object[] { new List<Keys> { Keys.A } });
                lInput.Update(0.1f);
                // Keyboard A counts as BUTTON_A for player 0 only; player 1 and player 7 report no
                // press.
                Assert.True(lInput.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 0));
                Assert.True(lInput.wasKeyboardButtonPressed(Keys.A));
                Assert.False(lInput.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 1));

                lInput.Update(0.1f);
                Assert.False(lInput.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 0));
                Assert.False(lInput.wasKeyboardButtonPressed(Keys.A));
                Assert.True(lInput.wasKeyboardButtonHeld(Keys.A));
                // After two updates of 0.1 s the button has been held 0.2 s, which is past the
                // 0.15 s threshold, so it counts as held.
                Assert.True(lInput.wasButtonHeld(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 0, 0.15f));
                Assert.False(lInput.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 7));

                lSetKeys.Invoke(null, new object[] { new List<Keys>() });
                lInput.Update(0.1f);
                // Releasing the key resets the held duration to 0.
                Assert.Equal(0f, lInput.getButtonHeldDuration(XNAInputController.XNAInputData.InputDataButtons.BUTTON_A, 0));
            }
            finally
            {
                lSetKeys.Invoke(null, new object[] { new List<Keys>() });
            }
        }

        [Fact]
        public void CameraTrackMovesNodeToNodeAndKeepsItsTrack()
        {
            // Storage containers opened from the selected device are created under this temporary
            // folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TempDir());
            StorageDevice lDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
            CameraTrackData lData = new CameraTrackData();
            lData.AddNode(Vector3.Zero, Vector3.Zero, 0f);
            lData.AddNode(new Vector3(100f, 0f, 0f), Vector3.UnitZ, 10f);
            lData.AddNode(new Vector3(100f, 50f, 0f), Vector3.UnitZ, 20f);
            // The four nodes hold positions and targets with increasing values in their third
            // argument; the last two share a position.
            lData.AddNode(new Vector3(100f, 50f, 0f), Vector3.UnitZ, 30f);
            using (StorageContainer lContainer = lDevice.OpenContainer("X-Fighter"))
            using (FileStream lStream = File.Create(Path.Combine(lContainer.Path, "track.xml")))
            {
                new XmlSerializer(typeof(CameraTrackData)).Serialize(lStream, lData);
            }

            CameraTrack lTrack = new CameraTrack();
            // A name never saved, so the load below must leave the default track in place.
            lTrack.mCameraTrackFileName = "none.xml";
            lTrack.Init(16f / 9f, null, null, lDevice);
            // nothing saved under that name yet: the track stays as it is
            lTrack.LoadFromDisk();
            lTrack.mCameraTrackFileName = "track.xml";
            lTrack.LoadFromDisk();
            GameTime lTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(2.5));
            lTrack.Update(lTime, Vector3.Zero, Vector3.Zero);
            lTrack.Update(lTime, Vector3.Zero, Vector3.Zero);
            // Two updates of 2.5 s put the camera a quarter of the way along the first leg, from
            // the origin toward (100,0,0).
            Assert.Equal(new Vector3(25f, 0f, 0f), lTrack.GetPos());
            for (int i = 0; i < 4; i++)
            {
                lTrack.Update(lTime, Vector3.Zero, Vector3.Zero);
            }
            // Four more updates reach the second leg, a quarter of the way from (100,0,0) toward
            // (100,50,0), facing the nodes' target +Z.
            Assert.Equal(new Vector3(100f, 12.5f, 0f), lTrack.GetPos());
            Assert.Equal(Vector3.UnitZ, lTrack.GetTarget());

            lTrack.mCameraTrackFileName = "copy.xml";
            // Saves the loaded track under a new name; the copy is then loaded from it and played
            // for the same six updates.
            lTrack.SaveToDisk();
            CameraTrack lCopy = new CameraTrack();
            lCopy.mCameraTrackFileName = "copy.xml";
            lCopy.Init(16f / 9f, null, null, lDevice);
            lCopy.LoadFromDisk();
            for (int i = 0; i < 6; i++)
            {
                lCopy.Update(lTime, Vector3.Zero, Vector3.Zero);
            }
            // Both tracks ending at the same point shows the saved file holds the nodes that were
            // played.
            Assert.Equal(lTrack.GetPos(), lCopy.GetPos());

            // rewound midway, it starts over
            lCopy.Rewind();
            lCopy.Update(lTime, Vector3.Zero, Vector3.Zero);
            lCopy.Update(lTime, Vector3.Zero, Vector3.Zero);
            // After Rewind, two updates give the same point as two updates on a freshly loaded
            // track.
            Assert.Equal(new Vector3(25f, 0f, 0f), lCopy.GetPos());

            // played past its end, the default track holds at its last node; the editor stepping on stays there too
            CameraTrack lDefault = new CameraTrack();
            lDefault.Init(16f / 9f, null, null, lDevice);
            for (int i = 0; i < 70; i++)
            {
                lDefault.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(10)), Vector3.Zero, Vector3.Zero);
            }
            // Seventy updates of 10 s run past the default track's end, which holds at (0,0,-200).
            Assert.Equal(new Vector3(0f, 0f, -200f), lDefault.GetPos());
            MethodInfo lSetKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
            lDefault.SetEditMode(true);
            try
            {
                lSetKeys.Invoke(null, new object[] { new List<Keys> { Keys.NumPad9 } });
                for (int i = 0; i < 3; i++)
                {
                    lDefault.Update(lTime, Vector3.Zero, Vector3.Zero);
                }
            }
            finally
            {
                lSetKeys.Invoke(null, new object[] { new List<Keys>() });
            }
            // In edit mode, three updates with NumPad9 held leave the camera at the last node.
            Assert.Equal(new Vector3(0f, 0f, -200f), lDefault.GetPos());
        }

        [Fact]
        public void MapRendererDrawsTheLayersTheMapHolds()
        {
            // DeviceGame gives the game a GraphicsDeviceManager, so the first frame creates the
            // graphics device that the SpriteBatch and textures need.
            using (DeviceGame lGame = new DeviceGame())
            {
                lGame.RunOneFrame();
                XNAMappyLoader lLoader = new XNAMappyLoader();
                lLoader.Load(WriteMap(1, 1, 32, 32, 1), 1, 1);
                XNAMappyRenderer lRenderer = new XNAMappyRenderer();
                lRenderer.Init(lLoader, new SpriteBatch(lGame.GraphicsDevice), new Texture2D(lGame.GraphicsDevice, 32, 32));
                lRenderer.RenderAll(0, 0);
                // The map has a single layer, so after drawing only the first layer flag is set;
                // the range takes a copy of the first two flags.
                Assert.Equal(new[] { true, false }, lRenderer.mbRenderThisLayer[0..2]);
            }
        }

        [Fact]
        public void RenderPropertiesFindTheCameraRight()
        {
            using (Game lGame = new Game())
            {
                // No frame is run here; the view is computed from the camera position and target
                // set below.
                XNARenderProperties lProps = new XNARenderProperties(16f / 9f, null, new GraphicsDeviceManager(lGame));
                lProps.mrTrackRate = 1f;
                lProps.SetCameraPos(new Vector3(500f, 0f, 900f));
                lProps.SetCameraTarget(new Vector3(500f, 0f, 0f));
                lProps.UpdateViewAndProjection();
                // A camera at z = 900 looking toward z = 0 has +X as its right vector once
                // normalized.
                Assert.Equal(Vector3.UnitX, Vector3.Normalize(lProps.mCameraRight));
            }
        }

        class DeviceGame : Game
        {
            public DeviceGame()
            {
                // The manager registers itself with the game when constructed, so the instance
                // does not need to be stored.
                new GraphicsDeviceManager(this);
            }
        }

        [Fact]
        public void ParticlesMoveFadeAndGiveBackTheirSlot()
        {
            using (DeviceGame lGame = new DeviceGame())
            {
                lGame.RunOneFrame();
                Texture2D lTexture = new Texture2D(lGame.GraphicsDevice, 4, 4);
                PG2DParticleSystem lSystem = new PG2DParticleSystem();
                lSystem.Init(16f / 9f, lGame.Content, new SpriteBatch(lGame.GraphicsDevice), 2);

                int lnSlot = lSystem.AddParticle(new Vector2(100f, 100f), new Vector2(10f, 0f), lTexture, false, false, 1f, 2f, Vector4.One);
                Assert.Equal(1f, lSystem.getNumUsedParticles());
                lSystem.Update(0.5f, Vector2.Zero);
                // Starting at x = 100 and moving at 10 per second, the particle is at 105 after
                // 0.5 s.
                Assert.Equal(105f, lSystem.maParticle[lnSlot].mPos.X);
                Assert.Equal(255f, lSystem.maParticle[lnSlot].mrAlpha);
                lSystem.Update(1f, Vector2.Zero);
                // By 1.5 s in all the alpha has fallen to half, and by 2.5 s the slot is free
                // again.
                Assert.Equal(127.5f, lSystem.maParticle[lnSlot].mrAlpha);
                lSystem.Render(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred);
                // Render counts the particles it draws as active.
                Assert.Equal(1, lSystem.mnActiveParticles);

                lSystem.Update(1f, Vector2.Zero);
                Assert.Equal(0f, lSystem.getNumUsedParticles());

                // a particle sent off screen is dropped when drawn
                lnSlot = lSystem.AddParticle(new Vector2(5000f, 0f), Vector2.Zero, lTexture, false, false, 1f, 2f, Vector4.One);
                lSystem.Update(0.1f, Vector2.Zero);
                lSystem.Render(SpriteBlendMode.Additive, SpriteSortMode.Deferred);
                // At x = 5000 the particle is outside the view, so drawing it frees its slot.
                Assert.False(lSystem.maParticle[lnSlot].mbActive);
                Assert.Equal(0f, lSystem.getNumUsedParticles());

                // gravity pulls; drawn scaled, a particle is kept where the camera shows it
                lnSlot = lSystem.AddParticle(new Vector2(5000f, 100f), Vector2.Zero, lTexture, true, false, 1f, 2f, Vector4.One);
                // A camera offset of -4800 brings x = 5000 back to 200, into view. The gravity
                // flag adds -5 to the Y momentum over this 1 s update.
                lSystem.Update(1f, new Vector2(-4800f, 0f));
                Assert.Equal(-5f, lSystem.maParticle[lnSlot].mMomentum.Y);
                lSystem.Render(SpriteBlendMode.Additive, 1f);
                Assert.True(lSystem.maParticle[lnSlot].mbActive);

                // a directional particle faces its way, straight down too
                lnSlot = lSystem.AddDirectionalExpandingParticle(Vector3.Zero, new Vector3(0f, 10f, 0f), lTexture, false, false, 1f, 2f, Vector4.One, 1f, 2f, 0f);
                // A velocity of (0,10,0) gives a rotation of pi/2.
                Assert.Equal(MathHelper.PiOver2, lSystem.maParticle[lnSlot].mrRotation);
            }
        }

        [Fact]
        public void HighScoresAsAGameDrivesThem()
        {
            string lDir = TempDir();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", lDir);
            using (Game lGame = new Game())
            {
                HighScores lScores = new HighScores(lGame, "ScoresTest", 2);
                // Table 1 is set to sort low scores first, while table 0 keeps high scores first.
                lScores.reverseTableSortOrder(1, true);
                try
                {
                    // trial mode: scores stay pending
                    lScores.AddHighScore("Ann", 50, 0);
                    Thread.Sleep(400);
                    // Guide starts in trial mode here, and in trial mode added scores do not reach
                    // the tables; finally puts trial mode back for later tests.
                    Assert.Equal(0, lScores.getNumHighScores(0));
                    Assert.Null(lScores.getHighScore(0, 0));

                    Guide.IsTrialMode = false;
                    lScores.AddHighScore("Bob", 100, 0);
                    lScores.AddHighScore("Cid", 80, 0);
                    lScores.AddHighScore("Ann", 60, 0);
                    lScores.AddHighScore("Bob", 30, 1);
                    lScores.AddHighScore("Cid", 70, 1);
                    lScores.AddHighScore("Ann", 10, 1);
                    // Adding runs on a background thread, so the counts are polled until both
                    // tables hold three entries.
                    Assert.True(WaitFor(() => lScores.getNumHighScores(0) == 3 && lScores.getNumHighScores(1) == 3));

                    Assert.Equal(new[] { "Bob", "Cid", "Ann" }, new[] { lScores.getHighScore(0, 0).Name, lScores.getHighScore(1, 0).Name, lScores.getHighScore(2, 0).Name });
                    Assert.Equal(new[] { 10, 30, 70 }, new[] { lScores.getHighScore(0, 1).Score, lScores.getHighScore(1, 1).Score, lScores.getHighScore(2, 1).Score });
                    // Positions count from 0. 70 falls between 80 and 60, at position 2, and 50
                    // comes after 60, at position 3.
                    Assert.Equal(2, lScores.GetGlobalPosition("Ann", 0));
                    Assert.Equal(-1, lScores.GetGlobalPosition("Dan", 0));
                    Assert.Equal(2, lScores.GetGlobalPosition(70, 0));
                    Assert.Equal(3, lScores.GetGlobalPosition(50, 0));
                    // 80 needs 20 more to reach 100, the score above it; 100 is already first, so
                    // it needs 0.
                    Assert.Equal(20, lScores.GetScoreUntilNextPosition(80, 0));
                    Assert.Equal(0, lScores.GetScoreUntilNextPosition(100, 0));

                    // a name keeps one entry, its best
                    lScores.AddHighScore("Ann", 90, 0);
                    Assert.True(WaitFor(() => lScores.getHighScore(1, 0).Name == "Ann"));
                    Assert.Equal(3, lScores.getNumHighScores(0));
                    // Ann's 90 replaces her 60, so she moves up to second and the count stays at
                    // 3.
                    Assert.Equal(90, lScores.getHighScore(1, 0).Score);

                    // a save that cannot write says so, and the next goes over an earlier, longer save
                    string lFile = Path.Combine(lDir, "ScoresTest", "highscores.sav");
                    // A directory made at the save file's path makes the save fail.
                    Directory.CreateDirectory(lFile);
                    // Setting this flag lets the background thread proceed with the requested
                    // save.
                    lScores.mbSafeToAccessDisk = true;
                    lScores.requestSave();
                    Assert.True(WaitFor(() => !lScores.mSaveRequested));
                    Assert.Equal("High score save failed", lScores.mDebugString);
                    Directory.Delete(lFile);
                    HighScoreList lOld = new HighScoreList();
                    lOld.mList.Add(new HighScore { Name = new string('x', 2000), Score = 1 });
                    using (FileStream lStream = File.Create(lFile))
                    {
                        // An earlier save, much longer than the current tables, is left at the
                        // file's path. The final load reads back the current tables from the next
                        // save, so nothing of this earlier file can be left past the new content.
                        new XmlSerializer(typeof(List<HighScoreList>)).Serialize(lStream, new List<HighScoreList> { lOld });
                    }
                    lScores.requestSave();
                    Assert.True(WaitFor(() => !lScores.mSaveRequested));

                    // low-first: a score between the first two goes between them
                    lScores.AddHighScore("Dan", 20, 1);
                    Assert.True(WaitFor(() => lScores.getNumHighScores(1) == 4));
                    // In the low-first table, Dan's 20 sits between 10 and 30.
                    Assert.Equal(new[] { 10, 20 }, new[] { lScores.getHighScore(0, 1).Score, lScores.getHighScore(1, 1).Score });

                    // the score thread waits while the tables are read
                    lock (typeof(HighScores).GetField("mScoreListsMutex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lScores))
                    {
                        // While the test holds the mutex, the background thread cannot add Eve, so
                        // the count stays at 3 until the lock is released.
                        lScores.AddHighScore("Eve", 5, 0);
                        Thread.Sleep(400);
                        Assert.Equal(3, lScores.getNumHighScores(0));
                    }
                    Assert.True(WaitFor(() => lScores.getNumHighScores(0) == 4));
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }

                HighScores lLoaded = new HighScores(lGame, "ScoresTest", 2);
                lLoaded.requestLoad();
                Thread.Sleep(300);
                // The load stays pending until disk access is allowed.
                Assert.True(lLoaded.mLoadRequested);
                lLoaded.mbSafeToAccessDisk = true;
                Assert.True(WaitFor(() => !lLoaded.mLoadRequested));
                Assert.Equal(3, lLoaded.getNumHighScores(0));
                Assert.Equal("Ann", lLoaded.getHighScore(1, 0).Name);
                // 70 at index 2 of table 1 shows the file holds the second save: Dan's 20 and
                // Eve's 5 were added after it and are not there.
                Assert.Equal(70, lLoaded.getHighScore(2, 1).Score);
            }
        }
    }
}
