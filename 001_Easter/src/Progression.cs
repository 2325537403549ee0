/*
 * Builds and runs the level-select tower. The level files in the content folder are parsed a few
 * frames apart, ordered by estimated difficulty and placed into a three-column grid whose bottom
 * rows take the easiest levels, and the player then moves up that grid to pick a level. ParseMaps
 * must finish (return true) before Load, Render or Update run, because they all index the
 * mProgressionData, mnMinEggs and tower size it creates. LevelComplete records a finished level's
 * best results, starts timed unlocks of the tiles around it and saves; Update counts those timers
 * down and handles input, scrolling and high-score upkeep, while Render draws the grid, the
 * per-row egg requirements and the sliding score panel. CountUpCollectedEggs rebuilds the egg and
 * score totals from the grid after every load or result, and mnUpdates is the shared frame counter
 * behind pacing, animation and periodic work.
 */
using System;
using System.Linq;
using XNACommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace Easter
{
    public class Progression
    {
        /// <summary>
        /// Owning game; it supplies storage, render resources, physics parts, hints, the high-score
        /// table and the active player index used throughout.
        /// </summary>
        Game1 mGame;

        /// <summary>
        /// Levels in the order their files were listed, filled one per ParseMaps step; each tower
        /// tile shares the loaded map of the level placed on it.
        /// </summary>
        LevelData[] maLevelData;

        /// <summary>
        /// The progression tower for the game.
        /// </summary>
        LevelData[,] mProgressionData;

        /// <summary>
        /// Per-row count of collected eggs needed before a row's tiles can be entered. The bottom
        /// row needs 0, and each row above adds half of its own eggs to the figure of the row
        /// below, so the values grow toward row 0.
        /// </summary>
        int[] mnMinEggs;

        /// <summary>
        /// Tile the player last launched from Update, which LevelComplete writes results into. When
        /// it is null, LevelComplete returns early and GetCurrentLevelScore returns its argument.
        /// </summary>
        public LevelData mCurrentLevel;

        /// <summary>
        /// Save game data
        /// </summary>
        StorageDevice mDevice;


        /// <summary>
        /// Random number generator
        /// </summary>
        Random mRand;

        /// <summary>
        /// Vertical offset of the high-score panel. Update eases it toward 0 while scores are shown
        /// and raises it to a cap of 700 when they are hidden, and the panel and button prompts in
        /// Render are drawn relative to it.
        /// </summary>
        float mrScoreHeight;


        /// <summary>
        /// Fixed at 3 in the constructor. The row setup in ParseMaps and the texture choice in
        /// Render address columns 0 to 2 directly, so changing this value alone is not enough.
        /// </summary>
        int mnTowerWidth;
        /// <summary>
        /// Row count: row mnTowerHeight - 1 is the bottom, where the player starts, and row 0 is
        /// the top.
        /// </summary>
        public int mnTowerHeight;
        /// <summary>
        /// Set on selection to mnTowerHeight - 1 - mnPlayerY, so with 10 rows a pick on row 9 gives
        /// 0 and a pick on row 2 gives 7.
        /// </summary>
        public int mnLevelHeight; // How far from the bottom the player is.

        /// <summary>
        /// Flipped by the Y input only when the panel is fully in or fully out; it decides whether
        /// Update shrinks or grows mrScoreHeight.
        /// </summary>
        bool mbShowingScores;

        public int mnCurrentRank; // The current players rank

        /// <summary>
        /// Filled together with mnCurrentRank and mnTotalHighScores from table 0 by
        /// UpdateGlobalRankings, which RenderHighScores calls on every frame it draws.
        /// </summary>
        public int mnScoreUntilNextRank;

        public int mnTotalHighScores; // How many high scores there are in total

        /// <summary>
        /// Sum of every tile's best score, rebuilt by CountUpCollectedEggs; RenderHighScores raises
        /// a 0 to 1 before showing it.
        /// </summary>
        public int mnTotalScore; // The players current Score

        /// <summary>
        /// Replaced by a random pick from the game's hint list every 600 updates and after each
        /// completed level.
        /// </summary>
        public string mHintString;

        /// <summary>
        /// Cursor position as [column, row] into mProgressionData. It starts at the bottom middle,
        /// and Save and Load store and restore it.
        /// </summary>
        int mnPlayerX;
        int mnPlayerY;
        /// <summary>
        /// False while any unlock countdown runs, which freezes cursor movement and selection until
        /// every pending tile has opened.
        /// </summary>
        bool mbCanMove;
        /// <summary>
        /// Accumulated step time; it drives the background shader's time parameter.
        /// </summary>
        float mrTimer;
        /// <summary>
        /// Frame counter shared by parse pacing, hint rotation, high-score upkeep, egg spawning and
        /// animation; ParseMaps and DoInitialParse reset it.
        /// </summary>
        int mnUpdates;
        /// <summary>
        /// Makes one stick push or key press move the cursor a single tile; it clears only on a
        /// frame with no direction held.
        /// </summary>
        bool mbMovedLastFrame;


        /// <summary>
        /// Row chosen by the latest GetFreeTowerSlot call. AssignThisTower copies it straight after
        /// that call, so the two steps must stay in that order.
        /// </summary>
        int mnAssignedHeight;

        /// <summary>
        /// Eggs taken across all tiles (total minus left); Update and Render compare it with
        /// mnMinEggs to open rows.
        /// </summary>
        int mnTotalEggsCollected;

        /// <summary>
        /// Eggs still left across all tiles; added to mnTotalEggsCollected, it gives the overall
        /// total shown on screen.
        /// </summary>
        int mnEggsToCollect;

        /// <summary>
        /// Copies of the totals made by CountUpCollectedEggs. mnPhysicsCollectedEggs is the budget
        /// that AddNewEgg spends one egg at a time.
        /// </summary>
        int mnPhysicsCollectEggs;
        int mnPhysicsCollectedEggs;

        /// <summary>
        /// Camera offset in pixels, subtracted from every tile's y. Update closes a thirtieth of
        /// the remaining gap each frame.
        /// </summary>
        float mrScrollHeight;

        /// <summary>
        /// Marks that the first ParseMaps call has done its setup, so later calls go straight to
        /// loading files.
        /// </summary>
        bool mbInitalParse;

        /// <summary>
        /// Progress text, updated for each file while parsing.
        /// </summary>
        public string mStatusString;

        /// <summary>
        /// While parsing, this is the index of the next file to load; once every file is loaded it
        /// equals the level count.
        /// </summary>
        public int mNumTotalLevels;

        /// <summary>
        /// Level files found by DoInitialParse; the length of this list sets how many loading steps
        /// ParseMaps takes.
        /// </summary>
        FileInfo[] mInfo;

        /// <summary>
        /// Only sets defaults here; the tower and its arrays exist only after ParseMaps returns
        /// true.
        /// </summary>
        public Progression(Game1 lGame)
        {
            mHintString = "Welcome to Easter";
            mGame = lGame;

            XNALog.Init("Easter");

            mStatusString = "Initialising...";
            mDevice = null;

            mnTowerWidth = 3;

            // A fixed seed makes the hint choices and the draws in GetFreeTowerSlot repeat
            // identically on every run.
            mRand = new Random(150276);
        }

        /// <summary>
        /// Writes the cursor and per-tile progress to SaveData.txt in the game's storage container.
        /// The layout is tower height, cursor x and cursor y, then for each row from the top, and
        /// each column left to right, the eggs left, locked flag, best time and score. Load reads
        /// back in exactly this order, so any change must be made in both methods. Egg totals are
        /// not written; they come from the parsed levels.
        /// </summary>
        public void Save()
        {
            XNALog.debug("******************************************************************************************\n");
            XNALog.debug("About to save progression\n");

            // With no connected device the call returns quietly and the progress is not kept.
            if (!mGame.mStorageDevice.IsConnected)
            {
                return;
            }

            StorageContainer container =
 mGame.mStorageDevice.OpenContainer("Easter");


            string filename = Path.Combine(container.Path, "SaveData.txt");

            BinaryWriter writer;

            // I deliberately saving each piece of data manually, it helps me keep less data!
            Stream stream = new FileStream(filename, FileMode.Create);
            // FileMode.Create on the line above truncates any earlier save, so the file holds only
            // this snapshot.
            writer = new BinaryWriter(stream);

            writer.Write(this.mnTowerHeight);
            writer.Write(this.mnPlayerX);
            writer.Write(this.mnPlayerY);

            for (int y = 0; y < mnTowerHeight; y++)
            {
                for (int x = 0; x < mnTowerWidth; x++)
                {
                    writer.Write(this.mProgressionData[x, y].mnEggsLeftOnLevel);
                    
                    // Make sure that the player isn't saved in a locked state
                    bool bLocked = mProgressionData[x, y].mbLocked;
                    // LevelComplete gives tiles it is about to open a countdown of 0 or more and
                    // then calls Save at once, so those tiles are written as unlocked. On other
                    // assigned tiles the value is negative (-999.9 from assignment, or just below
                    // 0 after a countdown) and the real flag is kept.
                    if (this.mProgressionData[x, y].mrUnlockIn >= 0)
                    {
                        XNALog.debug("Found about-to-be-unlocked tile, overrriding to UNLOCKED\n");
                        bLocked = false;
                    }
                    writer.Write(bLocked);

                    writer.Write(this.mProgressionData[x, y].mnBestTime);
                    writer.Write(this.mProgressionData[x, y].mnScoreAchieved);

                }
            }
            
            // Closing the writer flushes and closes the underlying file stream before the
            // container is disposed.
            writer.Close();

            XNALog.debug("Saved ok!\n");

            container.Dispose();
        }

        /// <summary>
        /// Restores progress written by Save into the tower that is already built, and returns true
        /// on success. It returns false and leaves the grid as it was when the device is
        /// disconnected, the file cannot be opened, or the stored tower height differs from the
        /// current one. That height check is the only test that the saved records line up with the
        /// parsed levels, so ParseMaps must have finished first.
        /// </summary>
        public bool Load()
        {
            if (!mGame.mStorageDevice.IsConnected)
            {
                return false;
            }


            StorageContainer container =
               mGame.mStorageDevice.OpenContainer("Easter");


            string filename = Path.Combine(container.Path, "SaveData.txt");

            BinaryReader reader;
            Stream stream;
            // Any failure to open the file, such as no save existing yet, counts as no save.
            try
            {
                // Open the file for reading.
                stream = new FileStream(filename, FileMode.Open);
            }
            catch (Exception)
            {
                container.Dispose();
                return false;
            }

            reader = new BinaryReader(stream);

            // Example: a save made with 12 level files (4 rows) is rejected if 13 files now give 5
            // rows, because every record after this point would land on a different tile.
            int TowerHeight = reader.ReadInt32();

            // Do a sanity check!
            if (TowerHeight != this.mnTowerHeight)
            {
                XNALog.debug("Warning, level data has CHANGED since game was saved!!\n");
                stream.Close();
                container.Dispose();
                return false;
            }

            this.mnPlayerX = reader.ReadInt32();
            this.mnPlayerY = reader.ReadInt32();

            for (int y = 0; y < mnTowerHeight; y++)
            {
                for (int x = 0; x < mnTowerWidth; x++)
                {

                    this.mProgressionData[x, y].mnEggsLeftOnLevel = reader.ReadInt32();
                    // The locked flag read here is the one Save may have forced to false for tiles
                    // that were mid-unlock.
                    this.mProgressionData[x, y].mbLocked = reader.ReadBoolean();
                    this.mProgressionData[x, y].mnBestTime = reader.ReadInt32();
                    this.mProgressionData[x, y].mnScoreAchieved = reader.ReadInt32();

                }

            }
            // Ensure that total eggs to collect and total eggs collected match level data. 
            
            stream.Close();

            // Rebuilds the egg totals, the total score and the egg-drop budget from the records
            // just loaded.
            CountUpCollectedEggs();


            container.Dispose();

            return true;
        }

        /// <summary>
        /// Goes through levels, and parses them. 
        /// Poorly structured, but recursion is a pain!
        /// </summary>
        public bool ParseMaps()
        {
            // Sort out initial variables first!
            if (!mbInitalParse)
            {
                // First call only: DoInitialParse lists the level files, sizes maLevelData and
                // returns 0 to start the file counter.
                this.mnUpdates = 0;
                this.mNumTotalLevels = 0;
                mbInitalParse = true;

                mNumTotalLevels = DoInitialParse();

            }
            // ParseMaps returns false until every file is loaded and the tower is built, so the
            // caller keeps calling it; this counter paces that work.
            mnUpdates++;

            // Use to slow down the loop
            if (mnUpdates % 5 != 0)
            {
                // Only every fifth call does work. The first call returns here with mnUpdates at
                // 1, and files load on the calls where mnUpdates reaches 5, 10, 15 and so on. With
                // N files, the tower is built on the call where mnUpdates reaches 5(N+1).
                return false;
            }



            // Should really do this recursively but can't be bothered!
            if (mNumTotalLevels < mInfo.Length)
            {
                // One file per step lets the loading screen refresh between steps and show this
                // status.
                mStatusString = "Parsing level " + mNumTotalLevels.ToString() + "/" + mInfo.Length.ToString();

                FileInfo fi = mInfo[mNumTotalLevels];
                XNALog.debug("Found [" + fi.Name + "]\n");
                maLevelData[mNumTotalLevels] = new LevelData();
                maLevelData[mNumTotalLevels].mLevelData = new XNAMappyLoader();
                maLevelData[mNumTotalLevels].mLevelData.Load("Content//ArcadeLevels//" + fi.Name, 2, 1);
                maLevelData[mNumTotalLevels].CountEggs();
                // Hmm, should I assign score here once, or repeatedly, as the game runs , to give instant updates?
                maLevelData[mNumTotalLevels].mName = fi.Name.Substring(0, fi.Name.Length - 4);
                // The name stored just above drops the last four characters of the file name, so
                // "Meadow.xmp" becomes "Meadow".
                maLevelData[mNumTotalLevels].mbLoaded = true;
                // mbAssigned false marks the level as still waiting for a tower slot in the
                // placement loop below.
                maLevelData[mNumTotalLevels].mbAssigned = false;
                maLevelData[mNumTotalLevels].mbSlotFree = false;


                mNumTotalLevels++;
                return false;
            }

            // Find hardest, and store it
            int hardest = FindHardestDifficulty(this.mNumTotalLevels);

            // The row count is N / 3 plus N % 3, which always gives at least N slots. 10 levels
            // give 3 + 1 = 4 rows (12 slots), 11 give 3 + 2 = 5 rows (15 slots), and 9 give
            // exactly 3 rows. Slots left over stay free.
            int lnTowerHeight = (mNumTotalLevels / mnTowerWidth) + (mNumTotalLevels % mnTowerWidth);
            this.mnTowerHeight = lnTowerHeight;
            mProgressionData = new LevelData[mnTowerWidth, lnTowerHeight];
            mnMinEggs = new int[lnTowerHeight];






            // Define free states
            int linkHeight;
            // Every slot starts as an empty LevelData marked free with unlock level 0; only these
            // three columns are created.
            for (linkHeight = 0; linkHeight < lnTowerHeight; linkHeight++)
            {

                this.mnMinEggs[linkHeight] = 0;

                this.mProgressionData[0, linkHeight] = new LevelData();
                this.mProgressionData[1, linkHeight] = new LevelData();
                this.mProgressionData[2, linkHeight] = new LevelData();

                this.mProgressionData[0, linkHeight].mbSlotFree = true;
                this.mProgressionData[1, linkHeight].mbSlotFree = true;
                this.mProgressionData[2, linkHeight].mbSlotFree = true;

                this.mProgressionData[0, linkHeight].mnUnlockLevel = 0;
                this.mProgressionData[1, linkHeight].mnUnlockLevel = 0;
                this.mProgressionData[2, linkHeight].mnUnlockLevel = 0;
            }

            int n;
            int max = 9999999;
  

            // Gotta be a neater way to write this!

            int mindificulty = 0;

            // Go through adding levels from most easy to most difficult!
            int lowestSlot;

            int lrEase;

            // Levels are placed from easiest to hardest. Each pass picks the unassigned level with
            // the lowest difficulty that is not below the last one placed, with ties going to the
            // earliest file, and places it; the loop stops when a pass finds nothing. Levels rated
            // below 0, or at 9999999 and above, are never picked and get no tile.
            do
            {
                max = 9999999;
                lowestSlot = -1;
                for (n = 0; n < this.mNumTotalLevels; n++)
                {

                    if (!maLevelData[n].mbAssigned)
                    {
                        lrEase = maLevelData[n].mnEstimatedDifficulty;

                        if (lrEase < max && lrEase >= mindificulty)
                        {
                            max = lrEase;
                            lowestSlot = n;
                        }
                    }

                }
                // Found our lowest slot at change
                if (lowestSlot != -1)
                {
                    if (!maLevelData[lowestSlot].mbAssigned)
                    {
                        AssignThisTower(hardest, lnTowerHeight, lowestSlot);
                        // Because mindificulty becomes the value just placed, other levels with
                        // the same difficulty stay eligible on later passes.
                        mindificulty = max;
                    }
                    else
                    {
                        throw (new Exception("Error, level has been assigned"));
                    }
                }

            } while (lowestSlot != -1);

            // Go through filling our levels with goodies!



            this.mnMinEggs[0] = 0;

            // Row requirements build from the bottom up. The bottom row keeps 0, and each higher
            // row needs half of its own three tiles' eggs (rounded down) plus the figure of the
            // row below. With four rows whose rows 0 to 2 hold 9, 15 and 20 eggs, row 2 needs 10,
            // row 1 needs 7 + 10 = 17 and row 0 needs 4 + 17 = 21.
            for (linkHeight = lnTowerHeight - 2; linkHeight >= 0; linkHeight--)
            {
                mnMinEggs[linkHeight] = mProgressionData[0, linkHeight].mnTotalEggsOnLevel +
                                        mProgressionData[1, linkHeight].mnTotalEggsOnLevel +
                                        mProgressionData[2, linkHeight].mnTotalEggsOnLevel;

                // Half the amount of eggs for the extra.
                mnMinEggs[linkHeight] = (int)(((float)mnMinEggs[linkHeight] / 2));

                mnMinEggs[linkHeight] += mnMinEggs[linkHeight + 1];
            }

            CountUpCollectedEggs();
            // The cursor starts in the middle column of the bottom row, and only that tile is
            // unlocked so the first level can be chosen.
            this.mnPlayerX = this.mnTowerWidth / 2;
            this.mnPlayerY = this.mnTowerHeight - 1;



            this.mProgressionData[this.mnPlayerX, this.mnPlayerY].mbLocked = false;

            return true;
        }

        /// <summary>
        /// Small function to do the first parsing!
        /// </summary>
        int DoInitialParse()
        {
            // Resets the screen state: the score panel off screen, movement allowed, and the timer
            // and frame counter at zero.
            mrScoreHeight = 720.0f;
            mbShowingScores = false;
            mbCanMove = true;
            mrTimer = 0.0f;
            this.mnUpdates = 0;

            // first work out way around, and see how many things we have to do...
            // First define our files directory, which we will loop through!

            // Set up our info.
            DirectoryInfo dirInfo;
            // Only files ending in .xmp in the title's Content/ArcadeLevels folder become levels.
            // Their listed order gives the file index that breaks ties during placement.
            String path = Path.Combine(StorageContainer.TitleLocation, "Content//ArcadeLevels");
            dirInfo = new DirectoryInfo(path);
            mInfo = dirInfo.GetFiles("*.xmp");

            // Array to store our data
            maLevelData = new LevelData[mInfo.GetLength(0)];



            // Poorly structured - sorry!
            return 0;
        }

        /// <summary>
        /// Moves level i onto a free tile chosen by GetFreeTowerSlot. The tile shares the level's
        /// loaded map and name, recounts its eggs, starts locked with no unlock pending, records
        /// the chosen row as mnEggsNeededToUnlock and starts with all its eggs left. The source
        /// level is marked assigned so the placement loop skips it.
        /// </summary>
        void AssignThisTower(int lnHardest, int lnTowerHeight, int i)
        {
            // Find a Free Tower slot
            LevelData lSlot = GetFreeTowerSlot(lnTowerHeight, lnHardest, maLevelData[i].mnEstimatedDifficulty, lnTowerHeight - 1);

            lSlot.mbSlotFree = false;
            lSlot.mLevelData = maLevelData[i].mLevelData;
            lSlot.mName = maLevelData[i].mName;

            maLevelData[i].mbAssigned = true;
            lSlot.CountEggs();
            
            // Locked up tower tiles
            lSlot.mbLocked = true;
            // A negative value means no countdown; Update and Save only act on tiles whose value
            // is 0 or more.
            lSlot.mrUnlockIn = -999.9f;

            lSlot.mnEggsNeededToUnlock = this.mnAssignedHeight;

            // Need to buff them up now!
            lSlot.mnEggsLeftOnLevel = maLevelData[i].mnTotalEggsOnLevel;
        }

        /// <summary>
        /// Returns the hardest difficulty level assigned so far
        /// </summary>

        int FindHardestDifficulty(int lNum)
        {
            // Returns the highest difficulty among the first lNum levels, or -1 when lNum is 0 or
            // less.
            int hardest = -1;

            int i;
            lNum--;
            for (i = 0; i <= lNum; i++)
            {
                if (maLevelData[i].mnEstimatedDifficulty > hardest)
                {
                    hardest = maLevelData[i].mnEstimatedDifficulty;
                }
            }

            return hardest;
        }

        /// <summary>
        /// Loop until we have found a free tower slot
        /// </summary>
        LevelData GetFreeTowerSlot(int lnHeight, int lnHardest, int lnThisDifficulty, int lnStartHeight)
        {
            // First define our tower height based on difficulty
            int randomHeight = mRand.Next(lnHeight);

            // Lewh get a start location for our level
            float timed = ((float)lnThisDifficulty / (float)lnHardest);

            // The target row is (int)(difficulty / hardest * height) + lnStartHeight, clamped to
            // the tower; the random draw above is replaced but still advances mRand. With a
            // positive hardest value, the first try lands on the bottom row. Each full row lowers
            // lnStartHeight by one and retries. Example: height 4, hardest 100 and difficulty 50
            // give 2 + 3 = 5, clamped to row 3. If row 3 is full, 2 + 2 and 2 + 1 still clamp to
            // row 3, and 2 + 0 tries row 2.
            timed = timed * lnHeight;
            randomHeight = (int)(timed);

            randomHeight += lnStartHeight;

            // Make sure the height is in bounds
            if (randomHeight < 0)
            {
                randomHeight = 0;
            }
            if (randomHeight >= lnHeight)
            {
                randomHeight = lnHeight - 1;
            }

            int i;
            // Loop to get our tower
            for (i = 0; i < mnTowerWidth; i++)
            {
                // Columns are scanned from left to right, so each row fills from column 0.
                if (mProgressionData[i, randomHeight].mbSlotFree == true)
                {
                    this.mnAssignedHeight = randomHeight;
                    return mProgressionData[i, randomHeight];
                }
            }

            // Ok it's recursive if we can't find a free one

            lnStartHeight--;
            // Each retry moves the target up one row at most and stops at row 0. Because the tower
            // always has at least as many slots as levels, a free slot exists while levels remain.
            return GetFreeTowerSlot(lnHeight, lnHardest, lnThisDifficulty, lnStartHeight);

        }


        void GetNewHintString()
        {
            // Next(0, Count) picks an index from 0 to Count - 1, so the hint list must not be
            // empty.
            mHintString = mGame.mHints[ mRand.Next(0, mGame.mHints.Count) ];
        }

        /// <summary>
        /// Called when you've finished a level. Updates the player's progress,
        /// then saves it.
        /// </summary>
        public void LevelComplete(int lEggsLeft, int lnTime, int lnScore)
        {
            // Get a new hint string now
            GetNewHintString();


            if (mCurrentLevel == null)
            {
                // Just leave if we've exited using the back button
                return;
            }

            // The timer is reset and the panel pushed to 700, its hidden position, so the screen
            // reopens with scores closed.
            mrTimer = 0.0f;
            mbShowingScores = false;
            mrScoreHeight = 700.0f;

            // A negative egg count returns after that reset, recording no results and unlocking
            // nothing.
            if (lEggsLeft < 0)
            {
                return;
            }

            // Each stored figure only improves: eggs left and best time keep the lower value and
            // score keeps the higher, so a worse replay changes nothing.
            int n;

            

            // Make sure that current playerx/y has updated stats!
            if (lEggsLeft < mCurrentLevel.mnEggsLeftOnLevel)
            {
                mCurrentLevel.mnEggsLeftOnLevel = lEggsLeft;
                
            }

            if (lnTime < mCurrentLevel.mnBestTime)
            {
                mCurrentLevel.mnBestTime = lnTime;
            }

            if (lnScore > mCurrentLevel.mnScoreAchieved)
            {
                mCurrentLevel.mnScoreAchieved = lnScore;
            }

            // Totals are rebuilt now, so rows gated by mnMinEggs open to the new egg count at
            // once.
            CountUpCollectedEggs();

            // Unlock towers around the player, in a slightly tasty fashion.
            int n2 = 0;

            this.mbCanMove = true;
            // Every locked tile in the 3 by 3 block around the cursor gets a staggered countdown
            // of n2 / 2 and an unlock level of n2, counting columns left to right and, within each
            // column, rows from top to bottom. With all eight neighbours locked, the up-left tile
            // opens after 0.5, the one below it after 1.0 and the last after 4.0. Update has
            // sounds only for levels 1 to 5. Row requirements are not checked here.
            for (n = this.mnPlayerX - 1; n <= this.mnPlayerX + 1; n++)
            {
                for (int linkHeight = this.mnPlayerY - 1; linkHeight <= this.mnPlayerY + 1; linkHeight++)
                {
                    if (n >= 0 && n < mnTowerWidth && linkHeight >= 0 && linkHeight < mnTowerHeight)
                    {
                        // Locked up then unlock 
                        if (this.mProgressionData[n, linkHeight].mbLocked)
                        {
                            n2++;
                            this.mProgressionData[n, linkHeight].mrUnlockIn = ((float)n2 / 2.0f);

                            mbCanMove = false;
                            this.mProgressionData[n, linkHeight].mnUnlockLevel = n2;
                        }
                    }
                }
            }

            if (mGame.mHighScores != null)
            {
                // The table is kept off the disk while Save writes the progress file, then let
                // back on only to make its own save request.
                mGame.mHighScores.mbSafeToAccessDisk = false;
            }
            Save();

            // Only do gamerservices here - if they made high scores do it!
            if ((mGame.mHighScores != null) && (mGame.mbGamerServicesActive == true))
            {
                mGame.mHighScores.mbSafeToAccessDisk = true;
                mGame.mHighScores.mActivePlayerIndex = mGame.mActivePlayerIndex;
                mGame.mHighScores.requestSave();
            }
        }

        public void EnteringGame()
        {
        }

        public void EnteringChoose()
        {
            // Places eight static, low-friction jar parts, two per pass, stepping down about 270
            // pixels each time. The first of each pair sits at x 304, close to the x of 320 where
            // AddNewEgg drops eggs.
            BasicPart l;
            for (int i = 0; i < 4; i++)
            {
                l = mGame.GetFreePart();
                l.GeneratePart(mGame.mRenderObjects.mEggJar);
                l.mBody.Position = new Vector2(304.0f, i * 272);
                l.mBody.IsStatic = true;
                l.mbAutoRender = true;
                l.mGeom.FrictionCoefficient = 0.01f;

                l = mGame.GetFreePart();
                l.GeneratePart(mGame.mRenderObjects.mEggJar2);
                l.mBody.Position = new Vector2(124.0f, 128 + i * 270);
                l.mBody.IsStatic = true;
                l.mbAutoRender = true;
                l.mGeom.FrictionCoefficient = 0.01f;
            }

        }

        void CountUpCollectedEggs()
        {// Ensure that total eggs to collect and total eggs collected match level data. 
            // Recomputes every total from the grid, so it must follow any change to eggs left, egg
            // totals or scores. Example: a tile with 12 eggs and 3 left adds 3 to mnEggsToCollect
            // and 9 to mnTotalEggsCollected. Resetting the physics budget to the collected count
            // makes AddNewEgg start dropping eggs again from that count.
            mnTotalEggsCollected = 0;
            mnEggsToCollect = 0;
            mnTotalScore = 0;
            for (int linkHeight = 0; linkHeight < this.mnTowerHeight; linkHeight++)
            {
                for (int n = 0; n < this.mnTowerWidth; n++)
                {
                    this.mnEggsToCollect += this.mProgressionData[n, linkHeight].mnEggsLeftOnLevel;
                    this.mnTotalEggsCollected += this.mProgressionData[n, linkHeight].mnTotalEggsOnLevel -
                                                 this.mProgressionData[n, linkHeight].mnEggsLeftOnLevel;

                    this.mnTotalScore += this.mProgressionData[n, linkHeight].mnScoreAchieved;
                }

            }

            mnPhysicsCollectEggs = mnEggsToCollect;
            mnPhysicsCollectedEggs = mnTotalEggsCollected;

        }


        /// <summary>
        /// Debug function to check work!
        /// </summary>
        void DebugTower(int lnHeight)
        {
            // Logs one line per row from the top, showing XXX for a free slot and the difficulty
            // for an occupied one.
            XNALog.debug("\nDrawing tower\n");
            for (int y = 0; y < lnHeight; y++)
            {
                for (int i = 0; i < this.mnTowerWidth; i++)
                {
                    if (this.mProgressionData[i, y].mbSlotFree)
                    {
                        XNALog.debug("XXX | ");
                    }
                    else
                    {
                        XNALog.debug(mProgressionData[i, y].mnEstimatedDifficulty.ToString() + " | ");
                    }
                }
                XNALog.debug("\n");
            }
            XNALog.debug("-------");
        }
        public void RenderBackground()
        {
            // Sets the shader's colour to white and its time to mrTimer / 50, then draws the
            // backdrop over the whole screen through the effect's first pass. The sprite batch is
            // begun with no blending and ended before the pass and the effect end, and that
            // nesting must be kept.
            mGame.mRenderObjects.mEffectTrippy.Parameters["xCol"].SetValue(Vector4.One);
            mGame.mRenderObjects.mEffectTrippy.Parameters["xTime"].SetValue(this.mrTimer / 50.0f);

            mGame.spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);

            mGame.mRenderObjects.mEffectTrippy.Begin();
            mGame.mRenderObjects.mEffectTrippy.CurrentTechnique.Passes[0].Begin();
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mProgressionBack, new Rectangle(0, 0, XGraphics.mnScreenWidth, XGraphics.mnScreenHeight), Color.White);
            mGame.spriteBatch.End();
            mGame.mRenderObjects.mEffectTrippy.CurrentTechnique.Passes[0].End();
            mGame.mRenderObjects.mEffectTrippy.End();

        }

        /// <summary>
        /// Render function
        /// </summary>
        public void Render()
        {
            // Render expects the caller's sprite batch to be open. The glow on the player tile
            // ends the batch, reopens it additive, ends it again and reopens it with alpha
            // blending, so the batch is still open on return. Rows are drawn from the top (row 0)
            // down.
            Color lcCol = Color.White;

            int linkHeight;
            int i;
            for (linkHeight = 0; linkHeight < this.mnTowerHeight; linkHeight++)
            {
                for (i = 0; i < this.mnTowerWidth; i++)
                {
                    lcCol = Color.White;

                    // The texture starts as the column's unlocked art and is swapped by state. A
                    // tile with no eggs keeps it but is tinted black, a locked tile gets the
                    // locked art, a partly cleared tile the attempted art and a fully cleared tile
                    // the aced art. Unlocked tiles with every egg still left keep the unlocked
                    // art.
                    Texture2D ltex = mGame.mRenderObjects.mLevelUnlocked;

                    // Set the texture base up
                    if (i == 0)
                    {
                        ltex = mGame.mRenderObjects.mLeftLevelUnlocked;
                    }
                    if (i == 1)
                    {
                        ltex = mGame.mRenderObjects.mMiddleLevelUnlocked;
                    }
                    if (i == 2)
                    {
                        ltex = mGame.mRenderObjects.mRightLevelUnlocked;
                    }


                    if (mProgressionData[i, linkHeight].mnTotalEggsOnLevel == 0)
                    {
                        lcCol = Color.Black;
                    }
                    else if (this.mProgressionData[i, linkHeight].mbLocked == true)
                    {
                        ltex = mGame.mRenderObjects.mLevelLocked; 
                        if (i == 0)
                        {
                            ltex = mGame.mRenderObjects.mLeftLevelLocked;
                        }
                        if (i == 1)
                        {
                            ltex = mGame.mRenderObjects.mMiddleLevelLocked;
                        }
                        if (i == 2)
                        {
                            ltex = mGame.mRenderObjects.mRightLevelLocked;
                        }
                    }
                    else if ((this.mProgressionData[i, linkHeight].mnEggsLeftOnLevel > 0) &&
                        (this.mProgressionData[i, linkHeight].mnEggsLeftOnLevel <
                        this.mProgressionData[i, linkHeight].mnTotalEggsOnLevel))
                    {
                        ltex = mGame.mRenderObjects.mLevelAttempted;
                        if (i == 0)
                        {
                            ltex = mGame.mRenderObjects.mLeftLevelAttempted;
                        }
                        if (i == 1)
                        {
                            ltex = mGame.mRenderObjects.mMiddleLevelAttempted;
                        }
                        if (i == 2)
                        {
                            ltex = mGame.mRenderObjects.mRightLevelAttempted;
                        }
                    }
                    else if (this.mProgressionData[i, linkHeight].mnEggsLeftOnLevel == 0)
                    {
                        ltex = mGame.mRenderObjects.mLevelAced;
                        if (i == 0)
                        {
                            ltex = mGame.mRenderObjects.mLeftLevelAced;
                        }
                        if (i == 1)
                        {
                            ltex = mGame.mRenderObjects.mMiddleLevelAced;
                        }
                        if (i == 2)
                        {
                            ltex = mGame.mRenderObjects.mRightLevelAced;
                        }

                    }

                    // In trial mode, rows 0 to 20, the upper part of the tower, are tinted red and
                    // labelled TRIAL; Update keeps the cursor out of them.
                    if (Guide.IsTrialMode && linkHeight <= 20)
                    {
                        lcCol = Color.Red;
                    }

                    // Tiles sit 128 pixels apart, starting at (448, 128) on screen and shifted up
                    // by the scroll offset; column 1 of row 3 with a scroll of 100 lands at (576,
                    // 412).
                    Vector2 v = new Vector2(i * 128.0f, linkHeight * 128);

                    v.X += 448;
                    v.Y += 128;

                    v.Y -= this.mrScrollHeight;



                    mGame.spriteBatch.Draw(ltex, v,
                            lcCol);

                    if (Guide.IsTrialMode && linkHeight <= 20)
                    {

                        Vector2 lpos = v;
                        lpos.X += 64.0f;
                        lpos.Y += 32.0f;

                        // Alpha swings between 0 and 1 with a phase that differs per tile, so the
                        // labels pulse out of step.
                        float alpha = 0.50f + (float)Math.Sin((i + linkHeight + (float)this.mnUpdates / 60.0f)) / 2;

                        mGame.DrawStringWithShadow(mGame.mRenderObjects.mFont, lpos, "TRIAL",
                            new Color(new Vector4(alpha)), alpha);

                    }


                    // Drawn once per row, on the pass for column 2. eggDiff is the row's mnMinEggs
                    // minus the eggs collected, and that many brown eggs show what is still
                    // missing.
                    if (i == 2)
                    {
                        Vector2 l = v;
                        l.X -= 128.0f;
                        l.Y += 64.0f;
                        l.X -= 32.0f;

                        Vector2 l2 = v;
                        l2.X += 160.0f;
                        l2.Y += 32.0f;

                        int eggDiff = mnMinEggs[linkHeight];

                        eggDiff = eggDiff - this.mnTotalEggsCollected;

                        float w = 16.0f;

                        // Kind of fkced up centering
                        l.X = v.X - (64.0f + w * 2);
                        // The start x is v.X - 80, moved left by half the row's width so the eggs
                        // are centred. With eggDiff 4 they sit at v.X - 112, - 96, - 80 and - 64.
                        l.X += w / 1;
                        l.X -= ((float)eggDiff / 2) * w;

                        if (eggDiff > 0)
                        {
                            for (int in2 = 0; in2 < eggDiff; in2++)
                            {
                                // Each egg's vertical offset adds onto the previous one's, so the
                                // row forms a running wave.
                                l.Y += (float)Math.Sin(in2 + linkHeight + (float)this.mnUpdates / 30.0f) * 4;

                                mGame.spriteBatch.Draw(mGame.mRenderObjects.mMiniEggCollected, l,
                                    Color.Brown);
                                l.X += w;
                            }
                        }
                        else
                        {
                            // Once the requirement is met, every row above the bottom gets a green
                            // arrow 160 px right of the tile, bobbing up to 32 px either way.
                            if (linkHeight < this.mnTowerHeight - 1)
                            {
                                
                                l2.Y += (float)Math.Sin(linkHeight + (float)this.mnUpdates / 30.0f) * 32;
                                l2.Y += 128.0f;
                                mGame.spriteBatch.Draw(mGame.mRenderObjects.mUnlockedArrow, l2,
                                    Color.Green);
                            }

                        }

                    }

                    // Draw the player onto the level he's going to
                    if (i == this.mnPlayerX && linkHeight == this.mnPlayerY)
                    {
                        // The dark overlay shows for 15 of every 30 frames, making the cursor tile
                        // blink.
                        if (mnUpdates % 30 < 15)
                        {
                            mGame.spriteBatch.Draw(mGame.mRenderObjects.mWall, v,
                                Color.Black);
                        }
                        // The glow needs additive blending, which only Begin can set, so the batch
                        // is closed and reopened around it.
                        mGame.spriteBatch.End();
                        mGame.spriteBatch.Begin(SpriteBlendMode.Additive);
                        mGame.spriteBatch.Draw(mGame.mRenderObjects.m128Glow, v, Color.White);
                        mGame.spriteBatch.End();
                        mGame.spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    }

                    // Overlay order: rows whose requirement is not met get nothing; locked tiles
                    // in open rows get a padlock with a half-transparent black shadow offset by 4;
                    // open tiles get the egg grid.
                    if (mnMinEggs[linkHeight] > mnTotalEggsCollected)
                    {
                        // Locked it, so not active!
                    }
                    else if (this.mProgressionData[i, linkHeight].mbLocked)
                    {
                        v.X += 64.0f;
                        v.Y += 48.0f;

                        // The padlock's rotation is sin(...) divided by mnUpdates / 120, so its
                        // swing shrinks as the frame count grows: up to 1 radian at 120 updates
                        // and 0.1 at 1200.
                        mGame.spriteBatch.Draw(mGame.mRenderObjects.mPadLock, v + new Vector2(4.0f), null,
                            new Color(new Vector4(0.0f, 0.0f, 0.0f, 0.5f)), (float)Math.Sin(linkHeight + i + 
                            (float) mnUpdates / 20.0f) / ((float)mnUpdates/120.0f), new Vector2(22.0f, 24.0f), 1.0f, SpriteEffects.None, 0.0f);

                        mGame.spriteBatch.Draw(mGame.mRenderObjects.mPadLock, v, null,
                            Color.White, (float)Math.Sin(linkHeight + i + (float)mnUpdates / 20.0f) / ((float)mnUpdates / 120.0f),
                            new Vector2(22.0f, 24.0f), 1.0f, SpriteEffects.None, 0.0f);
 
                    }
                    else if (mnMinEggs[linkHeight] <= mnTotalEggsCollected)
                    {
                       
                        v.X += 48.0f;
                        v.Y += 32.0f;
                      
                        v.Y += 32.0f;

                        Vector2 lStart = v;
                        lStart.X -= 48.0f;
                        lStart.Y += 24.0f;

                        float xstart = lStart.X;

                        // Try drawing the eggs left plus eggs collected under these ones
                            for (int inEggCounter = 0; inEggCounter < mProgressionData[i, linkHeight].mnTotalEggsOnLevel; inEggCounter++)
                            {
                                if (inEggCounter %10 == 0 && inEggCounter > 0)
                                {
                                    lStart.X = xstart;
                                    lStart.Y -= 16;
                                }
                                lStart.X += 8;
                                if (inEggCounter >= mProgressionData[i, linkHeight].mnEggsLeftOnLevel)
                                {
                                    mGame.spriteBatch.Draw(mGame.mRenderObjects.mEggTinyGold, lStart,
                                        Color.White);
                                }
                                else
                                {
                                    mGame.spriteBatch.Draw(mGame.mRenderObjects.mEggTiny, lStart, // Just all eggs left
                                        Color.DarkGray);

                                }
                            }

                    }
                }
            }

            // The face uses the same 448 and 128 offsets and scroll as the tiles, so it sits on
            // the cursor tile.
            Vector2 lsta = new Vector2(mnPlayerX * 128.0f, mnPlayerY * 128.0f);

            lsta.X += 448;
            lsta.Y += 128;

            lsta.Y -= this.mrScrollHeight;

           
            mGame.spriteBatch.Draw(mGame.mRenderObjects.mPlayerFace, lsta,
                Color.White);
            


            // Draw stats above everything else!

            int lnTotalEggs = this.mnTotalEggsCollected + this.mnEggsToCollect;

            // Collected plus still-left equals the sum of every tile's egg total.
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(640.0f, 144.0f),
                "Collected " + mnTotalEggsCollected.ToString() + " / " + lnTotalEggs + " Eggs.", Color.White, 1.0f);

            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(640.0f, 192.0f),
                "Current Score : " + mnTotalScore, Color.White, 1.0f);

            // Display Level Name...

            if (this.mProgressionData[mnPlayerX, mnPlayerY] != null && this.mProgressionData[mnPlayerX, mnPlayerY].mName != null)
            {
                mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(640.0f, 96.0f),
                    this.mProgressionData[mnPlayerX, mnPlayerY].mName, Color.White, 1.0f);
            }

            // High Score Tally

            mGame.spriteBatch.Draw(mGame.mRenderObjects.mXboxYButton, new Vector2(244, mrScoreHeight - 180), Color.White);
            // These prompts sit 180 to 210 px above mrScoreHeight, so they ride on top of the
            // score panel as it slides.
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, 
                new Vector2(284, mrScoreHeight - 210), "global high scores", Color.LightSkyBlue, 0.65f);

            mGame.spriteBatch.Draw(mGame.mRenderObjects.mXboxBButton, new Vector2(964, mrScoreHeight - 180), Color.White);
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont,
                new Vector2(1004, mrScoreHeight - 210), "return to main menu", Color.LightSkyBlue, 0.65f);

            // The notice shows when a device exists but reports itself disconnected; Save returns
            // early in that state.
            if (this.mGame.mStorageDevice != null && !this.mGame.mStorageDevice.IsConnected)
            {
                mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont,
                    new Vector2(640.0f, 360.0f), "MU removed - Saving Disabled", Color.LightSkyBlue, 1.0f);
            }

            // High scores are drawn last, so the panel covers the tower.
            RenderHighScores();

        }

        public void ResetLevelStats()
        {
            // Returns every placed tile to locked, with all eggs left and a best time of 99999,
            // while keeping scores. The cursor goes back to the bottom middle, the only tile
            // unlocked. Totals are not recomputed here; they change at the next
            // CountUpCollectedEggs call.
            int linkHeight;
            for (linkHeight = 0; linkHeight < this.mnTowerHeight; linkHeight++)
            {
                for (int i = 0; i < this.mnTowerWidth; i++)
                {

                    if (this.mProgressionData[i, linkHeight] != null)
                    {
                        this.mProgressionData[i, linkHeight].mnBestTime = 99999;
                        mProgressionData[i, linkHeight].mbLocked = true;
                        mProgressionData[i, linkHeight].mnEggsLeftOnLevel = mProgressionData[i, linkHeight].mnTotalEggsOnLevel;
                    }
                }

            }

                // Postion the player
            mnPlayerX = mnTowerWidth / 2;
            mnPlayerY = mnTowerHeight - 1;

            mProgressionData[mnPlayerX, mnPlayerY].mbLocked = false;

        }

        void RenderHighScores()
        {
            // Nothing is drawn without a table or when table 0 holds no scores.
            if (this.mGame.mHighScores == null)
            {
                return;
            }

            if (mGame.mHighScores.getNumHighScores(0) <= 0)
            {
                return;
            }


            float start = XGraphics.mnScreenWidth / 2;

            Vector2 pos = new Vector2(start, mrScoreHeight);


            // The dark backing starts 96 px above mrScoreHeight and runs to the bottom of the
            // screen at 85 percent opacity.
            pos.Y -= 96;

            // Draw a black wall
            Rectangle lRect = new Rectangle(0, (int)pos.Y, XGraphics.mnScreenWidth, XGraphics.mnScreenHeight - (int)pos.Y);


            mGame.spriteBatch.Draw(mGame.mRenderObjects.mWall, lRect,
                new Color(new Vector4(0.0f, 0.0f, 0.0f, 0.85f)));


            mGame.DrawStringWithShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 24), this.mHintString,
                Color.LightSkyBlue, 0.75f);

            pos.Y += 128;

            pos.Y += 4;

            float scale = 0.75f;

            // Rank, gap and count are refreshed on every frame the panel draws, using the total
            // score before the zero check below.
            UpdateGlobalRankings(this.mnTotalScore);

            // A zero total is raised to 1 here, after the rankings are taken, and the field keeps
            // 1 until CountUpCollectedEggs recomputes it.
            if (this.mnTotalScore == 0)
            {
                this.mnTotalScore = 1;
            }

            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 0), "Global Scores", Color.LightSkyBlue, scale);
            pos.Y += 16;
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 40), "Total Scores:" + this.mnTotalHighScores, Color.LightSkyBlue, scale);
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 80), "Your Score:" + this.mnTotalScore + " - Rank " + this.mnCurrentRank, 
                Color.LightSkyBlue, scale);
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 120), "Score until next rank:" + this.mnScoreUntilNextRank,
                Color.LightSkyBlue, scale);

            string lStr = "1st : " + mGame.mHighScores.getHighScore(0, 0).Name + " : " + mGame.mHighScores.getHighScore(0, 0).Score + ".";
            mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 200), lStr, Color.LightSkyBlue, scale);

            // The second and third entries are shown only when the table holds that many scores.
            if (mnTotalHighScores > 1)
            {
                lStr = "2nd : " + mGame.mHighScores.getHighScore(1, 0).Name + " : " + mGame.mHighScores.getHighScore(1, 0).Score + ".";
                mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 240), lStr, Color.LightSkyBlue, scale);
            }

            if (mnTotalHighScores > 2)
            {
                lStr = "3rd : " + mGame.mHighScores.getHighScore(2, 0).Name + " : " + mGame.mHighScores.getHighScore(2, 0).Score + ".";
                mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 280), lStr, Color.LightSkyBlue, scale);
            }

            float pos2 = 32;

            // With more than ten scores, a window of eight entries around the player is listed. i
            // runs from mnCurrentRank - 4 to mnCurrentRank + 3 and is shown as i + 1, so rank 10
            // lists 7 to 14 with 10 in white and larger. Values of i outside 0 to
            // mnTotalHighScores - 2 are skipped.
            if (this.mnTotalHighScores > 10)
            {
                for (int i = this.mnCurrentRank - 4; i < this.mnCurrentRank + 4; i++)
                {
                    Color lCol = Color.DarkGray;

                    float fScale = scale;
                    if (i + 1 == mnCurrentRank)
                    {
                        lCol = Color.White;
                        fScale += 0.25f;
                    }

                    if ((i < this.mnTotalHighScores - 1) && (i >= 0))
                    {
                        pos2 += 36;
                        lStr = (i + 1).ToString() + " : " + mGame.mHighScores.getHighScore(i, 0).Name + " : " + mGame.mHighScores.getHighScore(i, 0).Score + ".";


                        mGame.DrawStringWithBoxShadow(mGame.mRenderObjects.mFont, new Vector2(start, pos.Y + 300 + pos2), lStr, lCol, fScale);
                    }
                }
            }
            mGame.DrawStringWithShadow(mGame.mRenderObjects.mFont, new Vector2(start, 680 + mrScoreHeight),
                mGame.mHighScores.mDebugString, Color.White, 0.5f);

        }


        public int GetCurrentLevelScore(int lnTestScore)
        {
            // Returns the higher of the given score and the current tile's stored best, or the
            // given score when no tile is current; the tile is never changed.
            if (mCurrentLevel == null)
            {
                // Player has no current best score, so send the test one!
                return lnTestScore;
            }

            if (lnTestScore > mCurrentLevel.mnScoreAchieved)
            {
                return lnTestScore;
            }
            return mCurrentLevel.mnScoreAchieved;
        }

        public void UpdateGlobalRankings(int lnScoreToTest)
        {
            // With no table the previous values stay; otherwise all three come from table 0.
            if (this.mGame.mHighScores != null)
            {
                this.mnCurrentRank = this.mGame.mHighScores.GetGlobalPosition(lnScoreToTest, 0);

                this.mnScoreUntilNextRank = this.mGame.mHighScores.GetScoreUntilNextPosition(lnScoreToTest, 0);

                this.mnTotalHighScores = this.mGame.mHighScores.getNumHighScores(0);
            }
        }

        /// <summary>
        /// Handles updates to the progression level.
        /// If the player has made a selection, then this function
        /// returns true, i.e. the game has been passed
        /// </summary>
        public bool Update(float lrStep)
        {
            // The check comes before the increment, so a new hint is picked on the first call and
            // then every 600 calls.
            if (this.mnUpdates % 600 == 0)
            {
                GetNewHintString();
            }

            mrTimer += lrStep;
            this.mnUpdates++;

            // Handle back button...

            GamePadState state = GamePad.GetState(mGame.mActivePlayerIndex);
            // B leaves for the title screen and returns true, the same result that picking a level
            // gives.
            if (state.IsButtonDown(Buttons.B))
            {
                mGame.ReturnToTitleScreen();
                return true;
            }


                if (state.IsButtonDown(Buttons.Y) || Keyboard.GetState().IsKeyDown(Keys.Y))
                {
                    // The Y toggle acts only when the panel is fully open (below 64) or fully
                    // closed (690 or more), so holding Y while it slides changes nothing.
                    if (mbShowingScores && this.mrScoreHeight < 64)
                    {
                        mbShowingScores = false;
                    }
                    if (!mbShowingScores && this.mrScoreHeight >= 690)
                    {
                        mbShowingScores = true;
                    }
                }
                   
                // Opening scales the offset by 0.95 per frame, and closing adds 32 per frame,
                // capped at 700. From 700 the panel passes below 64 after 47 frames; closing from
                // 0 takes 22 frames.
                if (mbShowingScores)
                {
                    if (mrScoreHeight < 0)
                    {
                        mrScoreHeight = 0;
                    }
                    mrScoreHeight *= 0.95f;
                }
                else
                {
                    mrScoreHeight += 32;
                }

                if (mrScoreHeight > 700)
                {
                    mrScoreHeight = 700;
                }

            // The position before input is kept so that a step off the grid, onto a locked tile,
            // or into a row needing more eggs than have been collected can be undone.
            int oldX = mnPlayerX;
            int oldY = mnPlayerY;

            // Every 60 updates the player's total score is offered to table 0.
            if (mnUpdates % 60 == 0)
            {
                if (this.mGame.mHighScores != null)
                    this.mGame.mHighScores.AddHighScore(mGame.mPlayerName, mnTotalScore, 0);
            }

            // Every 3600 updates the table is allowed to save. This frame then spins until the
            // table clears mSaveRequested, after which disk access is withdrawn again; nothing
            // else in Update runs until the flag drops.
            if (mnUpdates % 3600 == 3599)
            {
                if (this.mGame.mHighScores != null)
                {
                    this.mGame.mHighScores.mbSafeToAccessDisk = true;
                    this.mGame.mHighScores.requestSave();
                    while (this.mGame.mHighScores.mSaveRequested == true);
                    this.mGame.mHighScores.mbSafeToAccessDisk = false;
                }
            }

                // Movement and selection run only when no unlock countdown is pending.
                if (mbCanMove)
                {
                    // One direction is taken per frame, checked in the order left, right, down,
                    // up. Down raises mnPlayerY toward the bottom row, and up lowers it toward row
                    // 0.
                    if (state.ThumbSticks.Left.X < -0.5f || Keyboard.GetState().IsKeyDown(Keys.A) || state.IsButtonDown(Buttons.DPadLeft))
                    {
                        if(!mbMovedLastFrame)
                            mnPlayerX--;
                        mbMovedLastFrame = true;
                    }
                    else if (state.ThumbSticks.Left.X > 0.5f || Keyboard.GetState().IsKeyDown(Keys.D) || state.IsButtonDown(Buttons.DPadRight))
                    {
                        if (!mbMovedLastFrame)
                            mnPlayerX++;
                        mbMovedLastFrame = true;
                    }
                    else if (state.ThumbSticks.Left.Y < -0.5f || Keyboard.GetState().IsKeyDown(Keys.S) || state.IsButtonDown(Buttons.DPadDown))
                    {
                        if (!mbMovedLastFrame)
                            mnPlayerY++;
                        mbMovedLastFrame = true;
                    }
                    else if (state.ThumbSticks.Left.Y > 0.5f || Keyboard.GetState().IsKeyDown(Keys.W) || state.IsButtonDown(Buttons.DPadUp))
                    {
                        if (!mbMovedLastFrame)
                            mnPlayerY--;

                        // Pressing up into the trial rows puts the cursor back on row 21 and opens
                        // the marketplace.
                        if (mnPlayerY <= 20 && Guide.IsTrialMode)
                        {
                            mnPlayerY = 21;
                            // Tell the player to buy the full game!
                            Guide.ShowMarketplace(mGame.mActivePlayerIndex);
                        }
                        mbMovedLastFrame = true;
                    }
                    else
                    {
                        mbMovedLastFrame = false;
                    }

                    // Prevent moving off the tower
                    if (mnPlayerX >= this.mnTowerWidth)
                    {
                        mnPlayerX = oldX;
                    }
                    if (mnPlayerX < 0)
                    {
                        mnPlayerX = oldX;
                    }


                    // Prevent moving off the tower
                    if (mnPlayerY >= this.mnTowerHeight) 
                    {
                        mnPlayerY = oldY;
                    }
                    if (mnPlayerY < 0)
                    {
                        mnPlayerY = oldY;
                    }

                    // Prevent player moving to a locked level
                    if (this.mProgressionData[mnPlayerX, mnPlayerY].mbLocked || 
                        mnMinEggs[mnPlayerY] > mnTotalEggsCollected)
                    {
                        mnPlayerX = oldX;
                        mnPlayerY = oldY;
                    }

                    // Stay out of the trial zone!
                    if (mnPlayerY <= 20 && Guide.IsTrialMode)
                    {
                        // The clamp is repeated after the undo checks so that in trial mode no
                        // path leaves the cursor on a row index of 20 or less.
                        mnPlayerY = 21;
                    }

                    // Play a sampling noise if we've moved at all
                    if (mnPlayerX != oldX || mnPlayerY != oldY)
                    {
                        // The sound plays only when the position really changed after all the undo
                        // checks.
                        mGame.mRenderObjects.mSFXMenuMove.Play(1.0f);
                    }
                    if (state.IsButtonDown(Buttons.A) || Keyboard.GetState().IsKeyDown(Keys.Space))
                    {
                        // Tiles without level data, such as free slots, cannot be started.
                        if (this.mProgressionData[mnPlayerX, mnPlayerY].mLevelData != null)
                        {
                            mGame.mRenderObjects.mSFXMenuSelect.Play(1.0f);

                            mnLevelHeight = -mnPlayerY + mnTowerHeight - 1;
                            mCurrentLevel = this.mProgressionData[mnPlayerX, mnPlayerY];
                            XNALog.debug("Starting level" + this.mProgressionData[mnPlayerX, mnPlayerY].mName + "\n");

                            // The parity of the frame counter alternates between the two confirm
                            // sounds.
                            this.mGame.mRenderObjects.mSFXPlayerOk[this.mnUpdates % 2].Play();
                            return true;
                        }
                    }
                }

            // Scroll the map towards the player
            float target = (mnPlayerY * 128) - mrScrollHeight;
            // Each frame the scroll closes a thirtieth of the gap to mnPlayerY * 128 - 280. Once
            // settled, the cursor tile is drawn at y = 128 + 280 = 408, whatever its row.
            target -= 280;

            target /= 30;

            mrScrollHeight += target;

            if (this.mnUpdates % 180 == 0)
            {
                // Every 180 updates one more collected egg is dropped, until the budget from
                // CountUpCollectedEggs runs out.
                AddNewEgg();
            }

            // Loop through all levels unlocking
            mbCanMove = true;
            // mbCanMove was set true just above and returns to false while any tile is still
            // counting down. When a tile's countdown passes below 0, it unlocks, plays the sound
            // for its mnUnlockLevel (1 to 5) and bursts 32 particles; it then stays below 0 and is
            // skipped from then on.
            for (int n = 0; n < this.mnTowerWidth; n++)
            {
                for (int linkHeight = 0; linkHeight < this.mnTowerHeight; linkHeight++)
                {
                    if (this.mProgressionData[n, linkHeight].mrUnlockIn >= 0)
                    {
                        // Onlock in a little bit of time!
                        mProgressionData[n, linkHeight].mrUnlockIn -= lrStep;
                        mbCanMove = false;

                        if (mProgressionData[n, linkHeight].mrUnlockIn < 0)
                        {
                            mProgressionData[n, linkHeight].mbLocked = false;
                            if (mProgressionData[n, linkHeight].mnUnlockLevel == 1)
                            {
                                mGame.mRenderObjects.mSFXUnlock1.Play(1.0f);
                            }
                            if (mProgressionData[n, linkHeight].mnUnlockLevel == 2)
                            {
                                mGame.mRenderObjects.mSFXUnlock2.Play(1.0f);
                            }
                            if (mProgressionData[n, linkHeight].mnUnlockLevel == 3)
                            {
                                mGame.mRenderObjects.mSFXUnlock3.Play(1.0f);
                            }
                            if (mProgressionData[n, linkHeight].mnUnlockLevel == 4)
                            {
                                mGame.mRenderObjects.mSFXUnlock4.Play(1.0f);
                            }
                            if (mProgressionData[n, linkHeight].mnUnlockLevel == 5)
                            {
                                mGame.mRenderObjects.mSFXUnlock5.Play(1.0f);
                            }

                            // Some sweet particle effects to illustrate it
                            for (int i = 0; i < 32; i++)
                            {
                                // Particles start 64 px right of and 64 px below the tile's drawn
                                // corner (tiles are drawn at +128, this is +192), with each
                                // velocity component drawn from -150 to 149.
                                Vector3 lOrigin = new Vector3(n * 128.0f, linkHeight *
                                    128, 0);

                                lOrigin.X += 448;
                                lOrigin.Y -= mrScrollHeight;
                                lOrigin.X += 64;

                                lOrigin.Y += 192;

                                Vector3 lVel = new Vector3(mGame.mRand.Next(-150, 150), mGame.mRand.Next(-150, 150), 0.0f);
                                mGame.mParticleSystem.AddDirectionalExpandingParticle(lOrigin, lVel, mGame.mRenderObjects.mSmallGlow,
                                    true, true, 1.0f, 1.0f, Color.White.ToVector4(), 0, 256, 2.0f);
                            }

                        }
                    }
                }
            }

            return false;
        }

        void AddNewEgg()
        {
            // Spawns a dynamic egg at (320, -64), pushes it mostly leftward and spends one egg
            // from the budget. With 12 eggs collected, the drops continue for 12 calls, which is
            // 2160 updates at Update's spacing of 180.
            if (mnPhysicsCollectedEggs > 0)
            {
                BasicPart l;
                l = mGame.GetFreePart();
                l.GeneratePart(mGame.mRenderObjects.mEggSmall);
                l.mBody.Position = new Vector2(320.0f, -64);
                l.mBody.IsStatic = false;
                l.mbAutoRender = true;
                l.mBody.ApplyForce(new Vector2(-30000.0f, 100.0f));

                mnPhysicsCollectedEggs -= 1;
            }
        }


    }
}
