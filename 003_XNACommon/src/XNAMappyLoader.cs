/*
 * Reads a binary tile map into a 4D integer array indexed by x, y, layer and data field, then
 * answers tile-index queries from it. The file starts with four 32-bit integers (map width, map
 * height, tile width, tile height, in that order), each of which must be positive, followed by the
 * cell data. The layer and field counts are not stored in the file; the caller supplies them, and
 * they must match the file's layout. IsInitialised reports whether a Load finished, and the
 * renderer checks it before use.
 */
using System;
using System.IO;
namespace XNACommon
{
    public class XNAMappyLoader
    {

        /// <summary>
        /// Field 0 of every cell holds the tile index.
        /// </summary>
        enum eFormatIndex { eTileIndex }
        private BinaryReader mFileStream;
        private int[,,,] maTile;
        private int mnMapX, mnMapY, mnTileX, mnTileY;
        private bool mbInitialised;
        public int GetMapX()
        {
            return mnMapX;
        }

        public int GetMapY()
        {
            return mnMapY;
        }

        public int GetTileX()
        {
            return mnTileX;
        }

        public int GetTileY()
        {
            return mnTileY;
        }

        public XNAMappyLoader()
        {
            mbInitialised = false;
        }

        public bool IsInitialised()
        {
            return mbInitialised;
        }

        /// <summary>
        /// Needs a completed Load, because the array is created there.
        /// </summary>
        public int GetLayers()
        {
            return maTile.GetLength(2);
        }

        public void Load(string lLevelName, int lnLayers, int lnDataFields)
        {
            mnMapX = 32;
            mnMapY = 32;
            mnTileX = 32;
            mnTileY = 32;
 
            // The map path is resolved relative to the game's title location.
            lLevelName = Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, lLevelName );
            using FileStream lFile = new FileStream(lLevelName, FileMode.Open, FileAccess.Read);
            mFileStream = new BinaryReader(lFile);

            mnMapX = mFileStream.ReadInt32();
            mnMapY = mFileStream.ReadInt32();
            mnTileX = mFileStream.ReadInt32();
            mnTileY = mFileStream.ReadInt32();

            if (mnMapX <= 0)
            {
                throw new Exception("Corrupted map file");
            }
            if (mnMapY <= 0)
            {
                throw new Exception("Corrupted map file");
            }
            if(mnTileX <= 0)
            {
                throw new Exception("Corrupted map file");
            }
            if (mnTileY <= 0)
            {
                throw new Exception("Corrupted map file");
            }

            // lnDataFields must be at least 1, because field 0 holds the tile index.
            maTile = new int[mnMapX, mnMapY, lnLayers, lnDataFields];

            // Read order is layer, then column x, then row y, then field, so within a layer the
            // file stores each column's cells one after another.
            for (int layer = 0; layer < lnLayers; layer++)
            {
                for (int xDat = 0; xDat < mnMapX; xDat++)
                {
                    for (int yDat = 0; yDat < mnMapY; yDat++)
                    {
                        for (int lnField = 0; lnField < lnDataFields; lnField++)
                        {
                            maTile[xDat, yDat, layer, lnField] = mFileStream.ReadInt32();
                            if (lnField == (int)eFormatIndex.eTileIndex && maTile[xDat, yDat, layer, lnField] < 0)
                            {
                                throw new Exception("Corrupted map file");
                            }
                        }
                    }
                }
            }

            // Set only after the full read; an exception above leaves this flag as it was.
            mbInitialised = true;
        }

        public void SetTileIndex(int x, int y, int lnMapLevel, int lnValue)
        {
            maTile[x, y, lnMapLevel, (int)eFormatIndex.eTileIndex] = lnValue;
        }

        /// <summary>
        /// Coordinates outside the map return 0, the empty tile, which lets the renderer scan past
        /// the edges; the layer is not range-checked.
        /// </summary>
        public int GetTileIndex(int x, int y, int lnMapLevel)
        {
            if (x < 0)
            {
                return 0;
            }

            if (y < 0)
            {
                return 0;
            }

            if (x >= mnMapX)
            {
                return 0;
            }

            if (y >= mnMapY)
            {
                return 0;
            }

            return maTile[x, y, lnMapLevel, (int)eFormatIndex.eTileIndex];
        }

        public void Dispose()
        {
            maTile = null;
        }



    }
}
