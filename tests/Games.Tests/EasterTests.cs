/*
 * Drives one Easter game frame by frame to check its tower of levels, saving and loading, level
 * building, and the behaviour of eggs, rocks, fire, conveyors and enemies. EasterGame builds the
 * game once, with its data folder moved to a fresh temporary directory that holds a seeded
 * high-score file, and runs it out of the Loading state. Each EasterTests instance then clears the
 * held keys, sends the game back to the title and steps two frames. Tests advance the game with
 * Step and Until, press keys by writing into MonoGame's keyboard key list, and read private fields
 * through Get. Hand-built maps are written by Map in the loader's binary layout. The one test that
 * turns Guide.IsTrialMode off restores it in a finally block, because the game object and that
 * flag outlive each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Easter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XNACommon;
using Xunit;

namespace Games.Tests
{
    // One Easter game, loaded to its title once, serves every test; each test starts from the title.
    public class EasterGame : IDisposable
    {
        /// <summary>
        /// A GUID-named folder for each run, so saves and high scores from earlier runs or other
        /// fixtures do not leak in.
        /// </summary>
        public string mDir = Path.Combine(Path.GetTempPath(), "easter-tests-" + Guid.NewGuid().ToString("N"));
        public Game1 mGame;

        public EasterGame()
        {
            // Set before Game1 exists, so every container the game opens through StorageDevice is
            // a folder under mDir, such as the Easter folder written here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", mDir);
            // Seeds the high-score file as a list of two HighScoreLists, the first holding Eve
            // with 500, so LoadsAndReachesTheTitle can wait for that entry.
            HighScoreList lScores = new HighScoreList();
            lScores.mList.Add(new HighScore { Name = "Eve", Score = 500 });
            using (FileStream lStream = File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(mDir, "Easter")).FullName, "highscores.sav")))
            {
                new XmlSerializer(typeof(List<HighScoreList>)).Serialize(lStream, new List<HighScoreList> { lScores, new HighScoreList() });
            }
            mGame = new Game1();
            // The loop ends on the first frame in which the state has left Loading, so every test
            // starts from a game that has finished loading.
            while (mGame.meState == Game1.eGameState.Loading)
            {
                mGame.RunOneFrame();
            }
        }

        // The game is left to the end of the process: once it has played sound, disposing it leaves OpenAL
        // unable to start again for the games tested after it.
        public void Dispose()
        {
            Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
        }
    }

    public class EasterTests : IClassFixture<EasterGame>
    {
        /// <summary>
        /// MonoGame's Keyboard keeps the currently held keys in this private static list, which
        /// GetState reads. Adding a key here makes the game see it as held without any window
        /// input.
        /// </summary>
        static readonly List<Keys> saKeys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        readonly Game1 mGame;
        readonly string mSave;

        public EasterTests(EasterGame lFixture)
        {
            // The variable is process-wide and StorageDevice reads it on each OpenContainer call,
            // so it is pointed back at this fixture's folder in case another fixture changed it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", lFixture.mDir);
            mSave = Path.Combine(lFixture.mDir, "Easter", "SaveData.txt");
            mGame = lFixture.mGame;
            // Drops any keys a failed test left held before returning to the title; the two frames
            // run the title state before the test begins.
            saKeys.Clear();
            mGame.ReturnToTitleScreen();
            Step(2);
        }

        /// <summary>
        /// Looks the field up on the object's runtime type, public or not. A misspelled name, or a
        /// private field declared on a base class, makes GetField return null and the call throw
        /// NullReferenceException.
        /// </summary>
        static T Get<T>(object lObj, string lName)
        {
            return (T)lObj.GetType().GetField(lName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(lObj);
        }

        /// <summary>
        /// The tower is indexed [column, row]. The tests use columns 0-2 and rows 0-21, with row 21
        /// at the bottom and (1, 21) as the start slot.
        /// </summary>
        LevelData Slot(int lnX, int lnY)
        {
            return Get<LevelData[,]>(mGame.mProgression, "mProgressionData")[lnX, lnY];
        }

        int PlayerX => Get<int>(mGame.mProgression, "mnPlayerX");
        int PlayerY => Get<int>(mGame.mProgression, "mnPlayerY");

        void Step(int lnFrames)
        {
            for (int lI = 0; lI < lnFrames; lI++)
            {
                mGame.RunOneFrame();
            }
        }

        /// <summary>
        /// Stops as soon as lDone holds, so a condition already met costs no frames. If it still
        /// fails after lnMaxFrames frames, the final assert reports the timeout.
        /// </summary>
        void Until(Func<bool> lDone, int lnMaxFrames = 900)
        {
            for (int lI = 0; lI < lnMaxFrames && !lDone(); lI++)
            {
                mGame.RunOneFrame();
            }
            Assert.True(lDone());
        }

        // Lets the tower finish unlocking.
        void Settle()
        {
            // Waits until no slot's mrUnlockIn is zero or more. Tests that move the bunny onto
            // freshly unlocked slots call this first.
            Until(() => !Get<LevelData[,]>(mGame.mProgression, "mProgressionData").Cast<LevelData>().Any(l => l.mrUnlockIn >= 0));
        }

        // Holds a key through the game's own keyboard state for a few frames, then lets it go.
        void Press(Keys lKey)
        {
            // Three frames held and three released, so a later Press of the same key starts again
            // from a released state.
            saKeys.Add(lKey);
            Step(3);
            saKeys.Remove(lKey);
            Step(3);
        }

        IEnumerable<BasicPart> Parts(BasicPart.eBasicType leType)
        {
            // Parts whose body is gone, such as a collected egg, are left out, so counts reflect
            // only what is still in the world.
            return mGame.maParts.Where(p => p.mBody != null && p.meType == leType);
        }

        // A map from rows of the map generator's letters (layer 0 is a wall behind every '#', '<' and '>').
        static LevelData Map(string lName, params string[] laRows)
        {
            // A letter missing from this table throws KeyNotFoundException, and every row must be
            // as long as the first.
            Dictionary<char, int> lValues = new Dictionary<char, int> { { '.', 0 }, { 'S', 1 }, { 'T', 2 }, { '#', 3 }, { '=', 53 },
                { 'f', 93 }, { 'r', 112 }, { '<', 123 }, { '>', 126 }, { 'e', 129 }, { 'o', 150 }, { 'p', 161 }, { 'b', 163 } };
            string lPath = Path.Combine(Path.GetTempPath(), "easter-map-" + Guid.NewGuid().ToString("N") + ".xmp");
            using (BinaryWriter lWriter = new BinaryWriter(File.Create(lPath)))
            {
                // Header: width (the length of the first row), height (the number of rows), then
                // 128 twice.
                foreach (int ln in new[] { laRows[0].Length, laRows.Length, 128, 128 })
                {
                    lWriter.Write(ln);
                }
                for (int lLayer = 0; lLayer < 2; lLayer++)
                {
                    // Tiles are written column by column, each column starting at its top row. The
                    // value for row y of column x is therefore the (x * height + y)-th entry of
                    // its layer.
                    for (int lX = 0; lX < laRows[0].Length; lX++)
                    {
                        foreach (string lRow in laRows)
                        {
                            lWriter.Write(lLayer == 1 ? lValues[lRow[lX]] : "#<>".IndexOf(lRow[lX]) >= 0 ? 3 : 0);
                        }
                    }
                }
            }
            LevelData lLevel = new LevelData();
            lLevel.mLevelData = new XNAMappyLoader();
            lLevel.mLevelData.Load(lPath, 2, 1);
            lLevel.mName = lName;
            // Counts the loaded tiles, and eggs left starts at the full count, as on a level never
            // played.
            lLevel.CountEggs();
            lLevel.mnEggsLeftOnLevel = lLevel.mnTotalEggsOnLevel;
            return lLevel;
        }

        void Enter(LevelData lLevel)
        {
            mGame.mProgression.mCurrentLevel = lLevel;
            mGame.EnterLevel();
            Step(2);
        }

        [Fact]
        public void LoadsAndReachesTheTitle()
        {
            Assert.Equal(Game1.eGameState.Title, mGame.meState);
            Assert.True(mGame.mTitleMenu.mEnabled);
            Assert.Equal(22, mGame.mProgression.mnTowerHeight);
            Assert.NotEmpty(mGame.mHints);
            // Waits up to 900 frames for Eve, seeded by EasterGame, to appear in the global
            // high-score list.
            Until(() => mGame.mHighScores.GetGlobalPosition("Eve", 0) >= 0);
        }

        [Fact]
        public void StartNewGameOpensTheTowerWithOnlyTheStartSlotOpen()
        {
            mGame.startNewGame();
            Step(2);
            Assert.Equal(Game1.eGameState.Choose, mGame.meState);
            Assert.Equal(new[] { 1, 21 }, new[] { PlayerX, PlayerY });
            for (int lY = 0; lY < 22; lY++)
            {
                for (int lX = 0; lX < 3; lX++)
                {
                    // Slots without a level have no mLevelData and are skipped. Every other slot
                    // must be locked unless it is the start slot (1, 21).
                    if (Slot(lX, lY).mLevelData != null)
                    {
                        Assert.Equal(lX != 1 || lY != 21, Slot(lX, lY).mbLocked);
                    }
                }
            }
        }

        [Fact]
        public void LoadGameRestoresASavedTowerAndRefusesAMissingOne()
        {
            // With no save file, loading stays on the title and reports this in the status string.
            File.Delete(mSave);
            mGame.loadExistingGame();
            Assert.Equal(Game1.eGameState.Title, mGame.meState);
            Assert.Equal("No saved game found", mGame.mRenderObjects.mStatusString);

            mGame.startNewGame();
            mGame.mProgression.mCurrentLevel = Slot(1, 21);
            // Records (1, 21) as done with 0 eggs left, time 42 and score 420. This opens (2, 21),
            // so D moves the bunny there before the save is written.
            mGame.mProgression.LevelComplete(0, 42, 420);
            Settle();
            Press(Keys.D);
            Assert.Equal(2, PlayerX);
            mGame.mProgression.Save();

            mGame.ReturnToTitleScreen();
            mGame.startNewGame();
            // Clearing the score after a fresh start makes the 420 checked below come from the
            // loaded file, not from data left in the slot.
            Slot(1, 21).mnScoreAchieved = 0;
            Assert.True(Slot(2, 21).mbLocked);
            mGame.loadExistingGame();
            Assert.Equal(Game1.eGameState.Choose, mGame.meState);
            Assert.Equal("", mGame.mRenderObjects.mStatusString);
            Assert.Equal(new[] { 2, 21 }, new[] { PlayerX, PlayerY });
            Assert.Equal(new[] { 0, 42, 420 }, new[] { Slot(1, 21).mnEggsLeftOnLevel, Slot(1, 21).mnBestTime, Slot(1, 21).mnScoreAchieved });
            Assert.False(Slot(2, 21).mbLocked);
            // Row 19 stays locked, so loading opens no more than was saved.
            Assert.True(Slot(0, 19).mbLocked);
        }

        [Fact]
        public void TheTowerKeepsThePlayerOffLockedLevelsAndTrialRows()
        {
            mGame.startNewGame();
            Step(2);
            // (0, 21) is still locked, so A leaves the bunny in column 1.
            Press(Keys.A);
            Assert.Equal(1, PlayerX);

            // finishing the bottom row unlocks it and gives the eggs row 20 asks for
            for (int lX = 0; lX < 3; lX++)
            {
                mGame.mProgression.mCurrentLevel = Slot(lX, 21);
                mGame.mProgression.LevelComplete(0, 10, 100);
            }
            Settle();
            Press(Keys.A);
            Assert.Equal(0, PlayerX);
            // With all of row 21 done, W still keeps the bunny on row 21 while trial mode is on.
            Press(Keys.W);
            Assert.Equal(21, PlayerY);
            try
            {
                // Turning trial mode off lets W climb to row 20, while S cannot go below the
                // bottom row. The finally block restores the static flag even if an assert fails.
                Guide.IsTrialMode = false;
                Press(Keys.S);
                Assert.Equal(21, PlayerY);
                Press(Keys.W);
                Assert.Equal(20, PlayerY);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void CountEggsCountsEachTileClass()
        {
            // t = value - 1: eggs 128-143, bad guys 160-162, objects 112-120 and 145-153, conveyors 122-127 (x2),
            // fire 92-97, other t > 1 walls; values 0-2 are not counted
            LevelData lLevel = new LevelData();
            lLevel.mLevelData = new XNAMappyLoader();
            string lPath = Path.Combine(Path.GetTempPath(), "easter-count-" + Guid.NewGuid().ToString("N") + ".xmp");
            // Each of the 22 values lies just inside or just outside a range. Eggs: 129 and 144.
            // Bad guys: 161 and 163. Fire: 93 and 98. Walls (7): 3, 145, 164, 122, 155, 92 and 99.
            // Physics objects (8): 113, 121, 146 and 154, plus conveyors 123 and 128 at two each.
            // Values 0, 1 and 2 are not counted.
            int[] laLayer1 = { 0, 1, 2, 3, 129, 144, 145, 161, 163, 164, 113, 121, 122, 123, 128, 146, 154, 155, 92, 93, 98, 99 };
            using (BinaryWriter lWriter = new BinaryWriter(File.Create(lPath)))
            {
                // A map 22 columns wide and one row high: the header, then 22 zeros for layer 0,
                // then laLayer1, so column x holds laLayer1[x] in layer 1.
                foreach (int ln in new[] { laLayer1.Length, 1, 128, 128 }.Concat(new int[laLayer1.Length]).Concat(laLayer1))
                {
                    lWriter.Write(ln);
                }
            }
            lLevel.mLevelData.Load(lPath, 2, 1);
            lLevel.CountEggs();
            Assert.Equal(new[] { 2, 2, 2, 7, 8 }, new[] { lLevel.mnTotalEggsOnLevel, lLevel.mnBadGuysOnLevel, lLevel.mnFireOnLevel,
                lLevel.mnWallsAndThings, lLevel.mnPhysicsObjects });
            // 40 + 100 + 100 + 7 + 128 = 375.
            Assert.Equal(2 * 20 + 2 * 50 + 2 * 50 + 7 + 8 * 16, lLevel.mnEstimatedDifficulty);
        }

        [Fact]
        public void LevelCompleteKeepsTheBestOfEachRecord()
        {
            mGame.startNewGame();
            LevelData lLevel = Slot(1, 21);
            mGame.mProgression.mCurrentLevel = lLevel;
            lLevel.mnScoreAchieved = 0;
            // The second call is worse on every count (1 egg left, 80 against 50, 200 against
            // 300), so the first record stands. GetCurrentLevelScore then gives the higher of its
            // argument and the stored 300.
            mGame.mProgression.LevelComplete(0, 50, 300);
            mGame.mProgression.LevelComplete(1, 80, 200);
            Assert.Equal(new[] { 0, 50, 300 }, new[] { lLevel.mnEggsLeftOnLevel, lLevel.mnBestTime, lLevel.mnScoreAchieved });
            Assert.Equal(400, mGame.mProgression.GetCurrentLevelScore(400));
            Assert.Equal(300, mGame.mProgression.GetCurrentLevelScore(100));
        }

        [Fact]
        public void TheFirstLevelIsWonWithTheKeyboardAndRecorded()
        {
            mGame.startNewGame();
            Step(2);
            // Space on the start slot enters level (1, 21).
            Press(Keys.Space);
            Until(() => mGame.meState == Game1.eGameState.Level);
            LevelData lLevel = mGame.mProgression.mCurrentLevel;
            Assert.Same(Slot(1, 21), lLevel);
            Assert.NotNull(mGame.mPlayer);
            Step(20);
            // After 20 frames one egg of this level remains, and the next Space must clear it
            // within 120 frames.
            Assert.Equal(1, mGame.mnEggsLeft);

            Press(Keys.Space);
            Until(() => mGame.mnEggsLeft == 0, 120);
            Until(() => mGame.meState == Game1.eGameState.Choose);
            Assert.Equal(0, lLevel.mnEggsLeftOnLevel);
            // Completion records a best time under 10 and the game's score. It also opens both
            // neighbours on row 21 and writes the save file.
            Assert.True(lLevel.mnBestTime < 10);
            Assert.Equal(mGame.mnScore, lLevel.mnScoreAchieved);
            Assert.True(mGame.mnScore > 100);
            Settle();
            Assert.False(Slot(0, 21).mbLocked || Slot(2, 21).mbLocked);
            Assert.True(File.Exists(mSave));
        }

        [Fact]
        public void EnteringALevelBuildsThePartsItsTilesAskFor()
        {
            // The two e tiles give two Egg parts and mnEggsTotal 2. The r at column 5, row 1 puts
            // a rock in maRocks[5, 1], so that array is also indexed [column, row].
            Enter(Map("Parts",
                "###########",
                "#....r....#",
                "#.........#",
                "#S.e.eo.T.#",
                "#..f.=.p..#",
                "##<>#######",
                "###########"));
            Assert.Equal(Game1.eGameState.Level, mGame.meState);
            Assert.Equal(2, mGame.mnEggsTotal);
            Assert.Equal(new[] { 2, 1, 1, 1, 1, 1, 1 }, new[] { BasicPart.eBasicType.Egg, BasicPart.eBasicType.EggTarget,
                BasicPart.eBasicType.OnFire, BasicPart.eBasicType.LeftConveyor, BasicPart.eBasicType.RightConveyor,
                BasicPart.eBasicType.Rock, BasicPart.eBasicType.NoEgg }.Select(t => Parts(t).Count()));
            Assert.Single(mGame.maEnemies);
            Assert.NotNull(Get<Rock[,]>(mGame.mRockManager, "maRocks")[5, 1]);
            Assert.Same(mGame.mProgression.mCurrentLevel.mLevelData, mGame.mMappyLoader);
        }

        [Fact]
        public void AnEggOnTheTargetIsCollectedOnce()
        {
            Enter(Map("Collect",
                "##########",
                "#S.e.e.T.#",
                "##########"));
            BasicPart lEgg = Parts(BasicPart.eBasicType.Egg).First();
            // Moving the egg's body onto the target collects it within 10 frames: its body is
            // removed and one egg of two remains. mrEndGameTimer stays 0 because an egg is still
            // left.
            lEgg.mBody.Position = Parts(BasicPart.eBasicType.EggTarget).First().mBody.Position;
            Step(10);
            Assert.Null(lEgg.mBody);
            Assert.Equal(1, mGame.mnEggsLeft);
            Assert.Equal(0, mGame.mrEndGameTimer);
        }

        [Fact]
        public void FireBurnsTheBunnyAndLosesTheLevelExceptInTheCredits()
        {
            // The bunny S starts in column 3, above the fire f on row 4 of that column. The same
            // rows are loaded twice, first under the name Credits, which sets mbCreditsLevel, and
            // then as Hot.
            string[] laRows = { "###########", "#..S......#", "#.........#", "#.........#", "#..f.e.T.e#", "###########" };
            Enter(Map("Credits", laRows));
            Assert.True(mGame.mbCreditsLevel);
            Step(120);
            Assert.False(mGame.mPlayer.mbOnFire);

            LevelData lLevel = Map("Hot", laRows);
            Enter(lLevel);
            BasicPart lEgg = Parts(BasicPart.eBasicType.Egg).First();
            // One egg is collected first, so the loss on fire leaves 1 of 2 eggs both in the game
            // and in the level's record.
            lEgg.mBody.Position = Parts(BasicPart.eBasicType.EggTarget).First().mBody.Position;
            Until(() => mGame.mPlayer.mbOnFire, 120);
            Until(() => mGame.mrResultsTimer > 0);
            Assert.Equal(1, mGame.mnEggsLeft);
            Until(() => mGame.meState == Game1.eGameState.Choose);
            Assert.Equal(1, lLevel.mnEggsLeftOnLevel);
        }

        [Fact]
        public void ConveyorsPushEggsTheirWay()
        {
            Enter(Map("Belts",
                "##########",
                "#S.e..e..#",
                "##.<..>..#",
                "##########"));
            // Sorted by X, the egg in column 3 sits above '<' and the one in column 6 above '>'.
            // After 60 frames each must have moved more than 8 units in its belt's direction.
            BasicPart[] laEggs = Parts(BasicPart.eBasicType.Egg).OrderBy(p => p.mBody.Position.X).ToArray();
            float lrLeft = laEggs[0].mBody.Position.X, lrRight = laEggs[1].mBody.Position.X;
            Step(60);
            Assert.True(laEggs[0].mBody.Position.X < lrLeft - 8);
            Assert.True(laEggs[1].mBody.Position.X > lrRight + 8);
        }

        [Fact]
        public void ARockOverAnEmptyTileFalls()
        {
            Enter(Map("Rocks",
                "########",
                "#S.r.r.#",
                "#....#.#",
                "#......#",
                "#......#",
                "########"));
            // Rocks sit in columns 3 and 5 of row 1. Column 5 has a wall right below, so that rock
            // stays at Y 128, while column 3 is open down to row 4. With 128-unit rows, the
            // falling rock passes 160 within 60 frames and rests at 4 * 128 = 512 after 300 more,
            // registered only at (3, 4).
            Rock[,] laRocks = Get<Rock[,]>(mGame.mRockManager, "maRocks");
            Step(60);
            Assert.True(laRocks[3, 1].mPos.Y > 128 + 32);
            Assert.Equal(128, laRocks[5, 1].mPos.Y);
            Step(300);
            Assert.Equal(4 * 128, laRocks[3, 1].mPos.Y);
            Assert.True(mGame.mRockManager.IsRockAt(3, 4));
            Assert.False(mGame.mRockManager.IsRockAt(3, 2) || mGame.mRockManager.IsRockAt(3, 3));
        }

        [Fact]
        public void AnEggFarFromTheCameraIsHeardAtNoVolume()
        {
            Enter(Map("Far",
                "##########",
                "#S.e.e.T.#",
                "##########"));
            BasicPart lEgg = Parts(BasicPart.eBasicType.Egg).First();
            // At 3000 units to the right of its start, the egg's volume attenuation is 0 after one
            // frame.
            lEgg.mBody.Position += new Vector2(3000, 0);
            Step(1);
            Assert.Equal(0, lEgg.mrVolAtten);
        }

        [Fact]
        public void APlacedAgainBunnyAndADisposedBouncerLeaveNothingInTheWorld()
        {
            Enter(Map("Bouncer",
                "#########",
                "#S.....b#",
                "#########"));
            // The physics world's private joint list, read only to compare counts.
            System.Collections.IList laJoints = Get<System.Collections.IList>(mGame.mPhysics, "mJoints");
            int lnParts = mGame.maParts.Count(p => p.mBody != null), lnJoints = laJoints.Count;
            // Placing the bunny again at its own position must leave body and joint counts
            // unchanged. Disposing the bouncer then removes 7 bodies and 6 joints.
            mGame.mPlayer.PositionPlayer(mGame.mPlayer.mPart.mBody.Position);
            Assert.Equal(new[] { lnParts, lnJoints }, new[] { mGame.maParts.Count(p => p.mBody != null), laJoints.Count });
            mGame.maEnemies[0].Dispose();
            Assert.Equal(new[] { lnParts - 7, lnJoints - 6 }, new[] { mGame.maParts.Count(p => p.mBody != null), laJoints.Count });
        }

        [Fact]
        public void ThePauseMenuRestartsQuitsAndLeavesForTheTitle()
        {
            mGame.startNewGame();
            Step(2);
            Press(Keys.Space);
            Until(() => mGame.meState == Game1.eGameState.Level);
            LevelData lLevel = mGame.mProgression.mCurrentLevel;
            // The level's record before play, which quitting from the pause menu must leave
            // unchanged.
            int[] laRecord = { lLevel.mnEggsLeftOnLevel, lLevel.mnBestTime, lLevel.mnScoreAchieved };
            BasicPart lEgg = Parts(BasicPart.eBasicType.Egg).First();
            Vector2 lEggStart = lEgg.mBody.Position;
            // The egg is pushed 300 units away, so a restart can be seen to bring it back within
            // 16 units of its start.
            lEgg.mBody.Position += new Vector2(300, 0);
            Player lPlayer = mGame.mPlayer;

            // Enter picks a pause-menu item after 0, 1 or 2 Down presses. The first item restarts
            // with a new Player, the second quits to the tower, and the third returns to the
            // title.
            Press(Keys.Escape);
            Assert.True(mGame.mPauseMenu.mEnabled);
            Step(40);
            Press(Keys.Enter);
            Until(() => mGame.mPlayer != lPlayer && !mGame.mPauseMenu.mEnabled);
            Assert.True(Vector2.Distance(lEggStart, Parts(BasicPart.eBasicType.Egg).First().mBody.Position) < 16);

            Press(Keys.Escape);
            Step(40);
            Press(Keys.Down);
            Press(Keys.Enter);
            Until(() => mGame.meState == Game1.eGameState.Choose);
            Assert.Equal(laRecord, new[] { lLevel.mnEggsLeftOnLevel, lLevel.mnBestTime, lLevel.mnScoreAchieved });
            // Quitting does not complete the level, so (0, 21) stays locked.
            Assert.True(Slot(0, 21).mbLocked);

            Press(Keys.Space);
            Until(() => mGame.meState == Game1.eGameState.Level);
            Press(Keys.Escape);
            Step(40);
            Press(Keys.Down);
            Step(12);
            Press(Keys.Down);
            Press(Keys.Enter);
            Until(() => mGame.meState == Game1.eGameState.Title);
        }
    }
}
