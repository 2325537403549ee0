/*
 * Keeps one or more local high-score tables, merges new scores into them on a background thread,
 * saves and loads them as XML through an XNA storage device, and swaps entries with other players
 * over a network session. The game calls AddHighScore, which only queues the score under mMutex.
 * Update runs in an endless loop on its own thread, waking every 100 ms. It drains that queue into
 * the tables under a lock on mScoreListsMutex, searches for or creates a session, and sends and
 * receives one score at a time. It also serves save and load requests once mbSafeToAccessDisk is
 * set. The readers (getHighScore, getNumHighScores, GetGlobalPosition) take the same lock, so they
 * never see a table while a merge is halfway through.
 */
#region Using statements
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
#endregion

namespace XNACommon
{
    /// <summary>
    /// Table order is set per table by mAscendingOrder. When it is true, scores run from highest to
    /// lowest. When it is false, they run from lowest to highest. Each name appears at most once
    /// per table.
    /// </summary>
    public class HighScores
    {
        /// <summary>
        /// Used for every find and create call, so all instances meet only in player-match
        /// sessions.
        /// </summary>
        private NetworkSessionType mSessionType = NetworkSessionType.PlayerMatch;
        public bool HighEndian { get { return mHighEndian; } set { mHighEndian = value; } }
        public delegate void HighScoreVoidCallback();
        private delegate void OperationCompleteCallback();

        /// <summary>
        /// Gates both save and load in Update. A request made while this is false stays pending
        /// until the game sets it to true.
        /// </summary>
        public bool mbSafeToAccessDisk;
        
        /// <summary>
        /// Starts the background thread before the callbacks are nulled, so Update can run straight
        /// away. numTables fixes the starting table count, but a later load can replace it with
        /// whatever the file holds.
        /// </summary>
        public HighScores(Game game, String lUniqueGameName, int numTables)
        {
            mSessionSearchObject = null;
            mSessionJoinObject = null;
            mSessionCreateObject = null;
            mbSafeToAccessDisk = false;

            mUniqueGameName = lUniqueGameName;
            mLocalScoreLists = new List<HighScoreList>();
            mPendingScores = new List<PendingHighScore>();
            mMutex = new System.Threading.Mutex();
            mActivePlayerIndex = PlayerIndex.One;            
            mNetworkSessionDisabled = false;

            for (int i = 0; i < numTables; i++)
            {
                mLocalScoreLists.Add(new HighScoreList());
            }

            mHighEndian = true;
            mCurrentScoreSendIndex = 0;
            mScoreListsMutex = new Mutex();
            mPacketWriter = new PacketWriter();
            mPacketReader = new PacketReader();

            // Update never returns, so this thread lives as long as the process unless it is made
            // a background thread.
            mScoreUpdateThread = new Thread(new ThreadStart(Update));
            mScoreUpdateThread.Start();

            mPostSaveCallback = null;
            mPostLoadCallback = null;

            // A foreground thread in an endless loop would keep the process alive after the game
            // exits. Marking it as a background thread lets the runtime end it.
            game.Exiting += (sender, args ) => {
                if ( mScoreUpdateThread != null ) {
                    mScoreUpdateThread.IsBackground = true;
                }
            } ;

        }

        /// <summary>
        /// Ignored while a load is pending, so a save and a load are never both flagged. The flag
        /// is cleared by Update only after the file has been written.
        /// </summary>
        public void requestSave()
        {
            if (mLoadRequested == false)
            {
                mSaveRequested = true;
            }
            
        }

        /// <summary>
        /// Ignored while a save is pending. The load itself happens later on the background thread,
        /// and mPostLoadCallback signals when it is done.
        /// </summary>
        public void requestLoad()
        {
            if (mSaveRequested == false)
            {
                mLoadRequested = true;
            }
        }

        /// <summary>
        /// Writes every table as one XML document and replaces any earlier file. The post-save
        /// callback runs whether the write worked or not, so callers can't learn the outcome from
        /// it; only mDebugString shows it.
        /// </summary>
        void saveHighScores(StorageDevice device)
        {
            StorageContainer container = device.OpenContainer(mUniqueGameName);

            string filePath = Path.Combine(container.Path, "highscores.sav");

            try
            {
                // Open the file, truncated.
                using FileStream stream = File.Open(filePath, FileMode.Create);

                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(List<HighScoreList>));
                serializer.Serialize(stream, mLocalScoreLists);

                // Close the file.
                stream.Close();
                mDebugString = "High score save complete";
            }
            catch (Exception)
            {
                mDebugString = "High score save failed";
            }
            container.Dispose();

            XNALog.debug(mDebugString + "\n");

            if (mPostSaveCallback != null)
            {
                mPostSaveCallback();
            }

        }

        /// <summary>
        /// Reads the count without taking the lock. After a load it reflects the number of tables
        /// in the file.
        /// </summary>
        public int getNumTables() { return mLocalScoreLists.Count; }

        /// <summary>
        /// Replaces the whole table list in one assignment under the lock, so readers see either
        /// the old list or the new one. If the XML can't be read, the current tables are kept. The
        /// post-load callback runs in every case, including when no file exists.
        /// </summary>
        void loadHighScores(StorageDevice device)
        {            
            mDebugString = "High score load started";
            XNALog.debug(mDebugString + "\n");

            StorageContainer container = device.OpenContainer(mUniqueGameName);
            string filePath = Path.Combine(container.Path, "highscores.sav");

            // Check to see whether the save exists.
            if (File.Exists(filePath))
            {
                FileStream stream = File.Open(filePath, FileMode.Open);


                // Read the XML data back from the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(List<HighScoreList>));
                try
                {
                    lock (mScoreListsMutex)
                    {
                        mLocalScoreLists = (List<HighScoreList>)serializer.Deserialize(stream);
                    }
                }
                catch (Exception)
                { 
                    // don't care about exceptions, we keep the tables we already have
                }
                // Close the file.
                stream.Close();

                mDebugString = "High score load complete";
                XNALog.debug(mDebugString + "\n");
            }
            else
            {
                mDebugString = "Load failed - high score file not found";
                XNALog.debug(mDebugString + "\n");
            }
            
            container.Dispose();
            
            if (mPostLoadCallback != null)
            {
                mPostLoadCallback();
            }
        }

        /// <summary>
        /// Clearing mSessionSearchResult is what makes the next Update pass start a fresh
        /// BeginFind. The session reference is dropped as well, so score exchange stops until a new
        /// session is found.
        /// </summary>
        void restartSearch()
        {
            mSessionSearchResult = null;
            mSessionCreateResult = null;
            mSessionJoinResult = null;

            mNetworkSession = null;
        }

        /// <summary>
        /// Runs on the find completion. After ten searches in a row that return no sessions at all,
        /// it creates a session instead: one local gamer and up to 31 gamers in total. When
        /// sessions come back, it joins the first one with a free public slot. mNumSearchAttempts
        /// is reset only when a create starts, so searches that find full sessions also count
        /// toward the ten.
        /// </summary>
        void searchCompleteResult(IAsyncResult ar)
        {
            try
            {
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(ar);
                if (availableSessions.Count == 0)
                {
                    mNumSearchAttempts++;
                    if (mNumSearchAttempts < 10)
                    {
                        mDebugString = "Session search complete - no sessions found after " + mNumSearchAttempts.ToString() + " attempts! Retrying...";

                        mSessionSearchResult = NetworkSession.BeginFind(mSessionType, 1, null, new AsyncCallback(searchCompleteResult), mSessionSearchObject);

                    }
                    else
                    {
                        mNumSearchAttempts = 0;
                        // Once creation starts, mSessionSearchResult stays non-null, so Update
                        // won't start another search while the create is in flight.
                        mSessionCreateResult = NetworkSession.BeginCreate(mSessionType, 1, 31, new AsyncCallback(createCompleteResult), mSessionCreateObject);

                        mDebugString = "Session search complete - no sessions found after " + mNumSearchAttempts.ToString() + " attempts! Creating a new session...";
                        
                    }
                }
                else
                {
                    mNumSearchAttempts++;
                    bool found = false;
                    foreach (AvailableNetworkSession session in availableSessions)
                    {
                        if (session.OpenPublicGamerSlots > 0)
                        {
                            mSessionJoinResult = NetworkSession.BeginJoin(session, new AsyncCallback(joinCompleteResult), mSessionJoinObject);
                            found = true;

                            mDebugString = "Session search complete - trying to join a session with " + session.CurrentGamerCount.ToString() + " current players";
                            break;
                        }
                    }
                    if (!found)
                    {
                        mDebugString = "Session search complete - no sessions with free slots found after " + mNumSearchAttempts.ToString() + " attempts! Retrying...";

                        mSessionSearchResult = NetworkSession.BeginFind(mSessionType, 1, null, new AsyncCallback(searchCompleteResult), mSessionSearchObject);
                    }
                }
            }
            catch ( Exception )
            {
                // Any failure in the find ends the chain of callbacks, so clearing the state here
                // is the only way a new search gets started.
                restartSearch();

                mDebugString = "Global Highscores are unavailable in trial mode!";
            }
        }

        void createCompleteResult(IAsyncResult ar )
        { 
            try
            {
                mNetworkSession = NetworkSession.EndCreate(ar);
                if (mNetworkSession != null)
                {
                    // Allowing late joins and host migration keeps this session open for other
                    // instances and lets it outlive the player who created it.
                    mNetworkSession.AllowJoinInProgress = true;
                    mNetworkSession.AllowHostMigration = true;
                    mDebugString = "New network session created";
                }
            }
            catch (Exception)
            {
                restartSearch();
                mDebugString = "Exception when creating network session";

            }
        }

        /// <summary>
        /// On success mNetworkSession becomes non-null, and that is what lets Update start sending
        /// and receiving scores.
        /// </summary>
        void joinCompleteResult( IAsyncResult ar )
        {
            try
            {
                mNetworkSession = NetworkSession.EndJoin(ar);
                mDebugString = "Joined existing network session";
            }
            catch ( Exception )
            {
                restartSearch();
                mDebugString = "Exception when joining network sesssion";
            }
        }

        /// <summary>
        /// Each pass pumps the session, then does network work and merges queued scores, then
        /// serves at most one step of a save or a load. The network and merge block is skipped
        /// entirely while a save or load is pending, while the session is disabled, or in trial
        /// mode. In those cases queued scores simply wait in mPendingScores.
        /// </summary>
        void Update()
        {
            // make sure we only use one core
            mScoreUpdateThread.SetProcessorAffinity(new int[] { 3 });

            // start our main update loop
            while (true)
            {
                mUpdates++;
                Thread.Sleep(100);

                if (mNetworkSession != null)
                {
                    mNetworkSession.Update();
                }

                // perform some network ops
                if (mSaveRequested == false && mLoadRequested == false && mNetworkSessionDisabled == false && Guide.IsTrialMode == false)
                {
                    try
                    {

                        if (mSessionSearchResult == null)
                        {
                            mSessionSearchResult = NetworkSession.BeginFind(mSessionType, 1, null, new AsyncCallback(searchCompleteResult), mSessionSearchObject);
                        }
                        else if (mNetworkSession != null)
                        {
                            // A score is sent only on every 30th pass, which is about every three
                            // seconds at 100 ms per pass. Each send covers one entry of one table,
                            // so the whole set of tables is spread across the session slowly.
                            if (mUpdates % 30 == 0 && mCurrentScoreSendIndex < mLocalScoreLists[mCurrentScoreTableIndex].mList.Count)
                            {
                                // Every local gamer sends the entry to every remote gamer in turn.
                                // The three fields are written as name, score and table index, and
                                // the receiving code below reads them back in that same order.
                                HighScore temp = mLocalScoreLists[mCurrentScoreTableIndex].mList[mCurrentScoreSendIndex];

                                foreach (LocalNetworkGamer localgamer in mNetworkSession.LocalGamers)
                                {
                                    foreach (NetworkGamer gamer in mNetworkSession.RemoteGamers)
                                    {
                                        // SendData empties the writer: one packet per recipient
                                        mPacketWriter.Write(temp.Name);
                                        mPacketWriter.Write(temp.Score);
                                        mPacketWriter.Write(mCurrentScoreTableIndex);
                                        localgamer.SendData(mPacketWriter, SendDataOptions.InOrder, gamer);
                                    }
                                }

                                mCurrentScoreSendIndex++;
                            }
                            // This check also runs on passes that send nothing. An empty table
                            // fails the send check, so it is skipped by moving to the next table,
                            // and the index wraps back to table 0 after the last one.
                            if (mCurrentScoreSendIndex >= mLocalScoreLists[mCurrentScoreTableIndex].mList.Count)
                            {
                                mCurrentScoreSendIndex = 0;
                                mCurrentScoreTableIndex++;
                                if (mCurrentScoreTableIndex >= mLocalScoreLists.Count)
                                {
                                    mCurrentScoreTableIndex = 0;
                                }
                            }

                            // Every pending packet is read and merged at once. Because
                            // AddHighScoreInternal keeps only one entry per name, scores that were
                            // already received just match an existing entry.
                            for (int iLocalGamer = 0; iLocalGamer < mNetworkSession.LocalGamers.Count; iLocalGamer++)
                            {
                                while (mNetworkSession.LocalGamers[iLocalGamer].IsDataAvailable)
                                {
                                    mNetworkSession.LocalGamers[iLocalGamer].ReceiveData(mPacketReader, out mIncomingSender);

                                    mIncomingName = mPacketReader.ReadString();
                                    mIncomingScore = mPacketReader.ReadInt32();
                                    mIncomingTable = mPacketReader.ReadInt32();
                                    mDebugString = "Receiving highscore data from " + mIncomingSender.Gamertag;
                                    lock (mScoreListsMutex)
                                    {
                                        // An incoming table index is used as given. A packet
                                        // naming a table this instance does not have throws, and
                                        // the catch below then restarts the session search.
                                        AddHighScoreInternal(mIncomingName, mIncomingScore, mIncomingTable);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure in the session work drops the current session and starts a
                        // new search on the next pass.
                        restartSearch();

                    }

                    // The queue is copied and cleared while mMutex is held, and the merge happens
                    // after the mutex is released. This keeps AddHighScore callers from waiting
                    // while the table lock is held.
                    mMutex.WaitOne();
                    List<PendingHighScore> tempScores = new List<PendingHighScore>(mPendingScores.Count);
                    foreach (PendingHighScore pending in mPendingScores)
                    {
                        tempScores.Add(pending);
                    }
                    mPendingScores.Clear();
                    mMutex.ReleaseMutex();
                    foreach (PendingHighScore pending in tempScores)
                    {
                        lock (mScoreListsMutex)
                        {
                            AddHighScoreInternal(pending.Score.Name, pending.Score.Score, pending.TableIndex);
                        }
                    }                                
                }

                // Getting a storage device takes several passes. The first pass opens the device
                // selector. A later pass collects the chosen device once the selector has
                // finished. The next pass saves, and only then is the flag cleared. A disconnected
                // device starts the cycle again.
                if (mSaveRequested == true && mbSafeToAccessDisk)
                {
                    if (mDevice != null && mDevice.IsConnected)
                    {
                        saveHighScores(mDevice);
                        mSaveRequested = false;
                    }
                    else if (mAsyncResult != null && mAsyncResult.IsCompleted)
                    {
                        mDevice = Guide.EndShowStorageDeviceSelector(mAsyncResult);
                        mAsyncResult = null;
                    }
                    else if (!Guide.IsVisible && mAsyncResult == null)
                    {
                        mAsyncResult = Guide.BeginShowStorageDeviceSelector(mActivePlayerIndex, null, null);
                    }
                }

                // Follows the same steps as the save above to get a device and then load. mDevice
                // is shared, so a device chosen for a save is reused for loads.
                if (mLoadRequested == true)
                {
                    if (mbSafeToAccessDisk)
                    {
                        if (mDevice != null && mDevice.IsConnected)
                        {
                            loadHighScores(mDevice);
                            mLoadRequested = false;
                        }
                        else if (mAsyncResult != null && mAsyncResult.IsCompleted)
                        {
                            mDevice = Guide.EndShowStorageDeviceSelector(mAsyncResult);
                            mAsyncResult = null;
                        }
                        else if (!Guide.IsVisible)
                        {
                            if (mAsyncResult == null)
                            {
                                mAsyncResult = Guide.BeginShowStorageDeviceSelector(mActivePlayerIndex, null, null);
                            }
                        }
                    }

                }
            }

        }
        
        /// <summary>
        /// reverse true makes the table lowest-first for later inserts. Entries already in the
        /// table are not re-sorted.
        /// </summary>
        public void reverseTableSortOrder( int index, bool reverse )
        {
            if (index < mLocalScoreLists.Count)
            {
                mLocalScoreLists[index].mAscendingOrder = !reverse;
            }       
        }
        int GetCurrentScore(String name, int tableIndex)
        {
            foreach (HighScore hs in mLocalScoreLists[tableIndex].mList)
            {
                if (hs.Name == name)
                {
                    return hs.Score;
                }
            }
            // Give Error If Name not found...
            throw new Exception("Name not found");
        }

        /// <summary>
        /// Always returns true, because it only queues the score. The score shows up in the table
        /// after a later Update pass merges it, and not during the network-disabled or trial-mode
        /// passes described above.
        /// </summary>
        public bool AddHighScore(String name, int lnscore, int tableIndex)
        {
            mMutex.WaitOne();
            PendingHighScore temp = new PendingHighScore();
            temp.Score.Name = name;
            temp.Score.Score = lnscore;
            temp.TableIndex = tableIndex;
            mPendingScores.Add(temp);
            mMutex.ReleaseMutex();
            return true;
        }

        /// <summary>
        /// Must be called with the table lock held. It returns true when the score was inserted
        /// before an existing entry or exactly matched an existing name and score. It returns false
        /// when the score was placed at an end of the table, which includes the first score in an
        /// empty table. Example in highest-first order: [100, 70, 50] plus 80 stops at index 1,
        /// giving [100, 80, 70, 50].
        /// </summary>
        bool AddHighScoreInternal(String name, int lnscore, int tableIndex)
        {
            HighScore hs = new HighScore();
            hs.Name = name;
            hs.Score = lnscore;

            bool success = false;
            int i;
            if (mLocalScoreLists[tableIndex].mList.Count == 0)
            {
                mLocalScoreLists[tableIndex].mList.Add(hs);
            }
            else
            {                
                if (mLocalScoreLists[tableIndex].mAscendingOrder == true)
                {
                    for (i = 0; i < mLocalScoreLists[tableIndex].mList.Count; i++)
                    {
                        if (success == false && mLocalScoreLists[tableIndex].mList[i].Score < lnscore)
                        {
                            mLocalScoreLists[tableIndex].mList.Insert(i, hs);
                            success = true;
                            break;
                        }
                        else if (!success && mLocalScoreLists[tableIndex].mList[i].Score == lnscore && mLocalScoreLists[tableIndex].mList[i].Name == name)
                        {
                            success = true;
                            break;
                        }
                    }
                }
                else
                {
                    // With one entry under a different name, the new score is placed directly. The
                    // scan below then meets that same entry with an equal score and name, sets
                    // success and inserts nothing more.
                    if (mLocalScoreLists[tableIndex].mList.Count == 1 && mLocalScoreLists[tableIndex].mList[0].Name != name)
                    {
                        if (lnscore < mLocalScoreLists[tableIndex].mList[0].Score)
                        {
                            mLocalScoreLists[tableIndex].mList.Insert(0, hs);
                        } else {
                            mLocalScoreLists[tableIndex].mList.Add(hs);
                        }
                    }
                    // Scans from the end and inserts after the first lower score. Example: [10,
                    // 40] plus 25 stops at 10 and gives [10, 25, 40].
                    for (i = mLocalScoreLists[tableIndex].mList.Count - 1; i >= 0; i--)
                    {
                        if (success == false && mLocalScoreLists[tableIndex].mList[i].Score < lnscore)
                        {
                            mLocalScoreLists[tableIndex].mList.Insert(i + 1, hs);
                            success = true;
                            break;
                        }
                        else if (!success && mLocalScoreLists[tableIndex].mList[i].Score == lnscore && mLocalScoreLists[tableIndex].mList[i].Name == name)
                        {
                            success = true;
                            break;
                        }
                    }
                }

                // No lower score and no exact match were found, so the score belongs at the far
                // end. In highest-first order that means after every entry.
                if (success == false)
                {
                    if (mLocalScoreLists[tableIndex].mAscendingOrder == true)
                    {
                        mLocalScoreLists[tableIndex].mList.Add(hs);
                    }
                    else
                    {
                        mLocalScoreLists[tableIndex].mList.Insert(0, hs);
                    }
                }

                // Check for duplicates and remove those too...
                int lnNameCount = 0;
                // Keeps the first entry for the name in table order and removes the rest. In
                // highest-first order this keeps the best score. Example: A 50 already there, add
                // A 80, giving [A 80, A 50]; A 50 is then removed. i is advanced only when nothing
                // was removed, because RemoveAt shifts the next entry into slot i.
                for (i = 0; i < mLocalScoreLists[tableIndex].mList.Count; )
                {
                    if (mLocalScoreLists[tableIndex] != null && mLocalScoreLists[tableIndex].mList[i] != null && mLocalScoreLists[tableIndex].mList[i].Name == name)
                    {
                        lnNameCount++;
                        if (lnNameCount > 1)
                        {
                            mLocalScoreLists[tableIndex].mList.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Returns null when either index is past the end, so callers can walk a table until they
        /// get null. Negative indexes are not checked.
        /// </summary>
        public HighScore getHighScore(int index, int tableIndex)
        {
            lock (mScoreListsMutex)
            {
                if (tableIndex < mLocalScoreLists.Count && index < mLocalScoreLists[tableIndex].mList.Count )
                {
                    return mLocalScoreLists[tableIndex].mList[index];
                }
            }
    
            return null;
        }
        /// <summary>
        /// Returns 0 for a table index past the end, rather than throwing.
        /// </summary>
        public int getNumHighScores( int tableIndex )
        {
            lock (mScoreListsMutex)
            {
                if (tableIndex < mLocalScoreLists.Count)
                {
	                return mLocalScoreLists[tableIndex].mList.Count;
                }
            }
            return 0;            
        }
        /// <summary>
        /// Gives the index of the first entry with a strictly lower score, or the table length if
        /// none is lower. This is where the score would rank in a highest-first table. Example: 80
        /// against [100, 70, 50] gives 1; 50 against the same table gives 3, after the equal 50.
        /// </summary>
        public int GetGlobalPosition(int lnScore, int tableIndex)
        {
            lock (mScoreListsMutex)
            {
	            if (mLocalScoreLists[tableIndex].mList.Count > 0)
	            {
		            for (int i = 0; i < mLocalScoreLists[tableIndex].mList.Count; i++)
		            {
			            if (lnScore > mLocalScoreLists[tableIndex].mList[i].Score)
				            return i;			
		            }
	            }

	            return mLocalScoreLists[tableIndex].mList.Count;
            }
        }
        /// <summary>
        /// Returns -1 when the name is not in the table.
        /// </summary>
        public int GetGlobalPosition(String name, int tableIndex)
        {
            lock (mScoreListsMutex)
            {
	            for (int i = 0; i < mLocalScoreLists[tableIndex].mList.Count; i++)
	            {
		            if (name == mLocalScoreLists[tableIndex].mList[i].Name)
			            return i;			
	            }
            }

	        return -1;
        }
        /// <summary>
        /// Works on a score that is already in the table. Position minus one is its own entry, so
        /// the search starts one slot higher, steps over entries with the same score, and returns
        /// the gap to the next better one. Example: 70 in [100, 70, 50] has position 2, so i is 0
        /// and the result is 100 − 70 = 30. It returns 0 when the score is at the top of the table.
        /// </summary>
        public int GetScoreUntilNextPosition(int lnScore, int tableIndex)
        {
            int lnPosition = GetGlobalPosition(lnScore, tableIndex);
            if (lnPosition > 0)
            {
                int i = lnPosition - 2;
                for (; i > 0 && getHighScore(i, tableIndex).Score == lnScore; i--) { }

                if (i >= 0)
                {
                    int lnNewScore = getHighScore(i, tableIndex).Score;
                    return lnNewScore - lnScore;
                }
            } 
	        return 0;      
        }
        //---------------------------------------------------
        // Private Variables
        //---------------------------------------------------
        private string mUniqueGameName;

        /// <summary>
        /// Every access from the game-facing methods and from the network merge goes through a lock
        /// on mScoreListsMutex. This list is replaced as a whole when a load succeeds.
        /// </summary>
        private List<HighScoreList> mLocalScoreLists;

        /// <summary>
        /// Scores queued by AddHighScore until the background thread merges them. It is guarded by
        /// mMutex, not by the table lock.
        /// </summary>
        private List<PendingHighScore> mPendingScores;

        private Mutex mScoreListsMutex;

        private Thread mScoreUpdateThread;

        private bool mHighEndian;

        /// <summary>
        /// Reused for every packet. The writer is filled again for each recipient before SendData
        /// is called.
        /// </summary>
        private PacketWriter mPacketWriter;
        private PacketReader mPacketReader;
        /// <summary>
        /// The storage device selector that is still open or not yet collected. It is null when no
        /// selector is pending.
        /// </summary>
        private IAsyncResult mAsyncResult;
        /// <summary>
        /// Non-null while a search, create or join is outstanding or has finished. Update starts a
        /// new search only when this is null.
        /// </summary>
        private IAsyncResult mSessionSearchResult;
        private Object mSessionSearchObject = null;
        private IAsyncResult mSessionJoinResult;
        private Object mSessionJoinObject = null;
        private IAsyncResult mSessionCreateResult;
        private Object mSessionCreateObject = null;
        private NetworkSession mNetworkSession;

        /// <summary>
        /// Called on the background thread after each save attempt, so the callback must not touch
        /// state owned by the game thread without its own guarding.
        /// </summary>
        public HighScoreVoidCallback mPostSaveCallback;
        public HighScoreVoidCallback mPostLoadCallback;
        

        /// <summary>
        /// Which entry of table mCurrentScoreTableIndex will be broadcast next. The two fields step
        /// through all tables in a loop.
        /// </summary>
        int mCurrentScoreSendIndex;
        int mCurrentScoreTableIndex;


        /// <summary>
        /// Counts Update passes. It is used only to spread sends out to every 30th pass.
        /// </summary>
        int mUpdates;
        int mNumSearchAttempts;
        //---------------------------------------------------
        // Public Variables
        //---------------------------------------------------
        /** Set to true when a save is requested, the background thread will setup for the save and
         * reset the value to false once the save device is valid and tries to save the high score file. */
        public bool mSaveRequested;
        /** Set to true when a load is requested, the background thread will setup for the load and
         * reset the value to false once the save device is valid and tries to load the high score file. */
        public bool mLoadRequested;
        /// <summary>
        /// The player whose storage device selector is shown for saves and loads.
        /// </summary>
        public PlayerIndex mActivePlayerIndex;
        public StorageDevice mDevice;

        /// <summary>
        /// Setting this to true stops all session work. It also stops the merge of queued scores,
        /// because both are in the same block of Update.
        /// </summary>
        public bool mNetworkSessionDisabled;
        
        //---------------------------------------------------
        // Debug Messages
        //---------------------------------------------------
        public String mDebugString;


        //---------------------------------------------------
        // Local Network Data
        //---------------------------------------------------
        private NetworkGamer mIncomingSender;
        /// <summary>
        /// Fields that hold the most recently received packet, which are then passed to the merge.
        /// </summary>
        private int mIncomingScore;
        private int mIncomingTable;
        private string mIncomingName;

        /// <summary>
        /// Guards mPendingScores between AddHighScore on the game thread and the drain in Update.
        /// </summary>
        private Mutex mMutex;
    }
}
