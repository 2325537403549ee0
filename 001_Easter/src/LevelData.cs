/*
 * Holds per-level state for a map loaded through the mappy loader. CountEggs scans every cell of
 * tile layer 1 to tally eggs, bad guys, fire, physics objects and walls, then weights those
 * tallies into a difficulty estimate. mLevelData must be set before CountEggs runs. Each call
 * resets the counters, so repeated calls don't accumulate.
 */
#region Using Statements
#endregion

namespace Easter
{
	public class LevelData
	{
        public XNACommon.XNAMappyLoader mLevelData;
        public string mName;
        public int mnTotalEggsOnLevel;
        public int mnEggsNeededToUnlock;
        public bool mbLoaded;
        public bool mbAssigned;
        public bool mbSlotFree;
        public float mrUnlockIn;
        public int mnUnlockLevel;
        public int mnEggsLeftOnLevel;
        public bool mbLocked;
        public int mnBestTime;
        public int mnScoreAchieved;
        public int mnBadGuysOnLevel;
        public int mnFireOnLevel;
        public int mnWallsAndThings;
        public int mnPhysicsObjects;
        public int mnEstimatedDifficulty;
        public void CountEggs()
        {
            mnTotalEggsOnLevel = 0;
            mnBadGuysOnLevel = 0;
            mnFireOnLevel = 0;
            mnWallsAndThings = 0;
            mnPhysicsObjects = 0;
            for (int lX = 0; lX < mLevelData.GetMapX(); lX++)
            {
                for (int lY = 0; lY < mLevelData.GetMapY(); lY++)
                {
                    // Only layer 1 is read. The index is decremented, so the ranges below are
                    // compared against the raw value minus one.
                    int lnTile = mLevelData.GetTileIndex(lX, lY, 1);
                    lnTile--;
                    // Adjusted values 0 and 1 (raw 1 and 2) count toward nothing. Ranges are
                    // tested in order and the first match wins; an unmatched value such as 100 or
                    // 121 counts as a wall.
                    if (lnTile > 1)
                    {
                        if (lnTile >= 128 && lnTile < 144)
                        {
                            mnTotalEggsOnLevel++;
                        }
                        else if (lnTile >= 160 && lnTile <= 162)
                        {
                            mnBadGuysOnLevel++;
                        }
                        else if (lnTile >= 112 && lnTile <= 120)
                        {
                            mnPhysicsObjects++;
                        }
                        else if (lnTile >= 122 && lnTile <= 127)
                        {
                            mnPhysicsObjects += 2; // Conveyors are doubled up, so count them as 2
                        }
                        else if (lnTile >=145 && lnTile<=153)
                        {
                            mnPhysicsObjects++;
                        }
                        else if (lnTile >= 92 && lnTile <= 97)
                        {
                            mnFireOnLevel++;
                        }
                        else
                        {
                            mnWallsAndThings++;
                        }
                    }
                }
            }
            // Weighted sum. For example, 5 eggs, 1 bad guy, 40 walls and 2 conveyor tiles give 100
            // + 50 + 40 + 64 = 254.
            mnEstimatedDifficulty = 0;
            mnEstimatedDifficulty += (mnTotalEggsOnLevel * 20);
            mnEstimatedDifficulty += (mnBadGuysOnLevel * 50);
            mnEstimatedDifficulty += (mnFireOnLevel * 50);
            mnEstimatedDifficulty += (mnWallsAndThings * 1);
            mnEstimatedDifficulty += (mnPhysicsObjects * 16);
        }
	}
}
