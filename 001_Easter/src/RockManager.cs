/*
 * Keeps rocks on a tile grid that is built from map layer 1 and lets them fall one tile at a time
 * into empty cells of layer 0. Rocks stay stored at the cell where they were added, while their
 * pixel positions change as they fall. An occupancy grid marks each cell touched by a rock's
 * current, rest or start position. Each Update rebuilds that grid first and then steps every
 * rock's state machine. IsRockAt answers from both grids. ConfigFromMap must run before Update,
 * IsRockAt or Render, because it allocates the arrays they read.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Easter
{
    public class RockManager
    {
        /// <summary>
        /// Indexed by the cell given to AddRock. A moving rock keeps its original slot.
        /// </summary>
        private Rock[,] maRocks;
        /// <summary>
        /// True for any cell covered by a rock's current, rest or start position. Rebuilt from
        /// scratch by UpdateHitMap.
        /// </summary>
        private bool[,] maOccupied;
        private Game1 mGame;
        private int mnMaxX;
        private int mnMaxY;
        private XNACommon.XNAUVCoord mCoord;

        public RockManager(Game1 lGame)
		{
            mGame = lGame;
            // mCoord picks each rock's source rectangle out of mLevelTex from the rock's tile
            // index.
            mCoord = new XNACommon.XNAUVCoord( 2048, 2048, 128, 128);
		}

        public void Update(float lrStep)
        {
            UpdateHitMap();
            for (int lX = 0; lX < mnMaxX; lX++)
            {
                for (int lY = 0; lY < mnMaxY; lY++)
                {
                    if (maRocks[lX, lY] != null)
                    {
                        UpdateRock(maRocks[lX, lY], lrStep);
                    }
                }
            }
        }
        private void UpdateRock(Rock lRock, float lrStep)
        {
            switch (lRock.meState)
            {
                case Rock.eRockState.eStateStill:
                    int lNewX;
                    int lNewY;
                    // Truncating division turns the pixel position into the rock's current cell.
                    // The cell below is then checked in layer 0, where 0 means empty.
                    lNewX = (int)(lRock.mPos.X / 128f);
                    lNewY = (int)(lRock.mPos.Y / 128f);
                    lNewY++;
                    int lTileNext;
                    lTileNext = mGame.mMappyLoader.GetTileIndex(lNewX, lNewY, 0);
                    if (lTileNext == 0)
                    {
                        lRock.meState = Rock.eRockState.eStateFalling;
                        // A one-second timer at 128 units per second moves the rock exactly one
                        // 128-unit tile.
                        lRock.mrFallTimer = 1;
                    }
                    break;
                case Rock.eRockState.eStateFalling:
                    float lrFallSpeed;
                    lrFallSpeed = 128f;
                    lRock.mPos.Y += lrStep * lrFallSpeed;
                    lRock.mrFallTimer -= lrStep;
                    if (lRock.mrFallTimer <= 0)
                    {
                        lRock.meState = Rock.eRockState.eStateStill;
                        // Snaps to the nearest tile row to absorb step overshoot. For example, Y =
                        // 385.2 gives (int)(3.009 + 0.5) * 128 = 384.
                        lRock.mPos.Y = (int)(lRock.mPos.Y / 128f + 0.5f) * 128;
                    }
                    break;
            }
        }
        private void UpdateHitMap()
        {
            // Clearing first drops cells that were vacated since the last rebuild.
            System.Array.Clear(maOccupied, 0, maOccupied.Length);
            for (int lX = 0; lX < mnMaxX; lX++)
            {
                for (int lY = 0; lY < mnMaxY; lY++)
                {
                    if (maRocks[lX, lY] != null)
                    {
                        int lNewX;
                        int lNewY;
                        lNewX = (int)(maRocks[lX, lY].mPos.X / 128f);
                        lNewY = (int)(maRocks[lX, lY].mPos.Y / 128f);
                        maOccupied[lNewX, lNewY] = true;
                        lNewX = (int)(maRocks[lX, lY].mRestPos.X / 128f);
                        lNewY = (int)(maRocks[lX, lY].mRestPos.Y / 128f);
                        maOccupied[lNewX, lNewY] = true;
                        lNewX = (int)(maRocks[lX, lY].mStartPos.X / 128f);
                        lNewY = (int)(maRocks[lX, lY].mStartPos.Y / 128f);
                        maOccupied[lNewX, lNewY] = true;
                    }
                }
            }
        }
        public void AddRock(int x, int y, int lnIndex)
        {
            maRocks[x, y] = new Rock(lnIndex);
            maRocks[x, y].mPos.X = x * 128;
            maRocks[x, y].mPos.Y = y * 128;
            maRocks[x, y].mRestPos = maRocks[x, y].mPos;
            maRocks[x, y].mStartPos = maRocks[x, y].mPos;
            // Rebuilding at once means IsRockAt sees the new rock before the next Update.
            UpdateHitMap();
        }
        public bool IsRockAt(int x, int y)
        {
            // Negative coordinates count as occupied, so the area left of and above the map acts
            // as solid.
            if (x < 0) return true;
            if (y < 0) return true;
            if (maRocks[x, y] != null)
            {
                return true;
            }
            if (maOccupied[x, y])
            {
                return true;
            }
            return false;
        }
        public void Render(Vector2 lCamera)
        {
            for (int lX = 0; lX < mnMaxX; lX++)
            {
                for (int lY = 0; lY < mnMaxY; lY++)
                {
                    if (maRocks[lX, lY] != null)
                    {
                        // Draws at the pixel position minus the camera with no scaling, unlike
                        // BasicPart.Render.
                        mGame.spriteBatch.Draw(mGame.mLevelTex,maRocks[lX, lY].mPos - lCamera, mCoord.GetSprite (maRocks[lX, lY].mnIndex) ,Color.White);
                    }
                }
            }
        }

        public void ConfigFromMap()
        {
            mnMaxX = mGame.mMappyLoader.GetMapX();
            mnMaxY = mGame.mMappyLoader.GetMapY();
            maRocks = null;
            // Replaces any previous level's rocks, so calling this again resets all rock state.
            maRocks = new Rock[mnMaxX, mnMaxY];
            maOccupied = new bool[mnMaxX, mnMaxY];
            for (int lX = 0; lX < mnMaxX; lX++)
            {
                for (int lY = 0; lY < mnMaxY; lY++)
                {
                    maOccupied[lX, lY] = false;
                    maRocks[lX, lY] = null;
                    int lnTile;
                    lnTile = mGame.mMappyLoader.GetTileIndex(lX, lY, 1);
                    // Layer 1 tile indices 112 to 128 inclusive become rocks, and the tile index
                    // is kept as the rock's sprite index.
                    if (lnTile >= 112 && lnTile <= 128)
                    {
                        AddRock(lX, lY, lnTile);
                    }
                }

            }

        }
    }
}
