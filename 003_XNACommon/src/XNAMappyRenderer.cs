/*
 * Draws layers of a loaded tile map with a SpriteBatch, taking each tile's source rectangle from a
 * tileset texture through XNAUVCoord. Init must run after the loader has finished Load; it keeps
 * the loader, turns on up to eight of the map's layers, and builds the sprite lookup from the
 * texture and tile sizes. Each draw pass turns the scroll offsets into a range of tile columns and
 * rows, looks up each tile index, and skips cells that are empty or lie off a fixed 1280x720
 * screen. Tile index 0 means empty, and index n draws sprite n-1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace XNACommon
{
	public class XNAMappyRenderer
	{
		/// <summary>
		/// Per-layer visibility for RenderAll; it has eight entries, and Init turns on only those
		/// the loaded map has.
		/// </summary>
		public bool[] mbRenderThisLayer;
        private XNAMappyLoader mLoader;
        private Texture2D mTexture;
        private SpriteBatch mSpriteBatch;
        public XNAUVCoord mCoord;
        private int mScreenHeight;
        private int mScreenWidth;
        

        public Texture2D GetMapTexture()
        {
            return mTexture;
        }

        /// <summary>
        /// Zero, the initial value, makes each pass loop over every row of the map instead of a
        /// screen-sized band.
        /// </summary>
        public int ScreenHeight
        {
            set { mScreenHeight = value; }
        }

        public int ScreenWidth
        {
            set { mScreenWidth = value; }
        }

        public void SetMapTexture(Texture2D lTexture)
        {
            mTexture = lTexture;
        }

		public XNAMappyRenderer()
		{
            mScreenHeight = 0;
            mScreenWidth = 0;
		}

        public void Dispose()
        {
            mbRenderThisLayer = null;
            mCoord = null;
        }

        public void Init(XNAMappyLoader lLoader, SpriteBatch lSpriteBatch, Texture2D lTexture)
		{
            mSpriteBatch = lSpriteBatch;
			mbRenderThisLayer = new bool[8];
            mTexture = lTexture;

            if (lLoader.IsInitialised())
            {
                for (int i = 0; i < 8 && i < lLoader.GetLayers(); i++)
                {
                    mbRenderThisLayer[i] = true;
                }
                mLoader = lLoader;
            }
            else
            {
                throw new Exception("XNAMappyRenderer failed Init because XNAMappyLoader wasn't initialised!");
            }

            
            // Built from the texture's size and the map's tile size; SetMapTexture later replaces
            // only the texture and does not rebuild this lookup.
            mCoord = new XNAUVCoord(mTexture.Width, mTexture.Height, mLoader.GetTileX(), mLoader.GetTileY());
            
		}

		public void Render(float lScrollX, float lScrollY, int lnLayer)
		{
            RenderColor(lScrollX, lScrollY, lnLayer, Color.White);
        }

        /// <summary>
        /// Opens and closes its own SpriteBatch pass, so it must not be called while the batch is
        /// already begun.
        /// </summary>
        public void RenderColor(float lScrollX, float lScrollY, int lnLayer, Color lcColor)
		{
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Starts one tile before the first visible one; for example, a scroll of 100 with
            // 32-pixel tiles gives 100/32 - 1 = 2.
            int lStartY = Math.Max(0, ((int)lScrollY) / mLoader.GetTileY() - 1);
            int lStartX = Math.Max(0, ((int)lScrollX) / mLoader.GetTileX() - 1);

            int lEndY, lEndX;

            if (mScreenHeight > 0)
            {
                lEndY = Math.Min(lStartY + mScreenHeight / mLoader.GetTileY() + 3, mLoader.GetMapY());
            }
            else
            {
                lEndY = mLoader.GetMapY();
            }

            if(mScreenWidth > 0)
            {
                // Covers the screen width in tiles plus three spare columns; continuing the
                // example, a width of 1280 gives 2 + 40 + 3 = 45, clamped to the map width.
                lEndX = Math.Min(lStartX + mScreenWidth / mLoader.GetTileX() + 3, mLoader.GetMapX());
            }
            else
            {
                lEndX = mLoader.GetMapX();
            }

            int lnObjectWidth = mLoader.GetTileX();
            int lnObjectHeight = mLoader.GetTileY();



            for (int lY = lStartY; lY < lEndY; lY++)
            {
                for (int lX = lStartX; lX < lEndX; lX++)
                {
                    int lnTileId = mLoader.GetTileIndex(lX, lY, lnLayer);
                    if (lnTileId != 0)
                    {
                        // Converts the stored 1-based tile number to the 0-based sprite index.
                        lnTileId -= 1;

                        Vector2 lPosition;
                        lPosition.X = lX * lnObjectWidth - lScrollX;
                        lPosition.Y = lY * lnObjectHeight - lScrollY;


                        // Cells more than one tile outside a fixed 1280x720 area are skipped; the
                        // ScreenWidth and ScreenHeight values are not used for this test.
                        if (lPosition.X < -lnObjectWidth) { continue; }
                        if (lPosition.Y < -lnObjectHeight) { continue; }

                        if (lPosition.X > 1280.0f + lnObjectWidth) { continue; }
                        if (lPosition.Y > 720 + lnObjectHeight) { continue; }


                        mSpriteBatch.Draw(mTexture, lPosition, mCoord.GetSprite(lnTileId), lcColor);
                    }
                }
            }

			mSpriteBatch.End();
		}
        /// <summary>
        /// Unlike RenderColor, this overload does not call Begin or End, so the caller must have
        /// the SpriteBatch open. Positions are scaled, but each sprite is drawn at its native size.
        /// </summary>
        public void Render(float lScrollX, float lScrollY, int lnLayer, float lrXScale, float lrYScale)
        {
            // The first visible tile is found with the scaled tile size, while the span below
            // counts screen tiles with the unscaled size.
            int lStartY = Math.Max(0, (int)(lScrollY / (mLoader.GetTileY() * lrYScale)) - 1);
            int lStartX = Math.Max(0, (int)(lScrollX / (mLoader.GetTileX() * lrXScale)) - 1);

            int lEndY, lEndX;

            if (mScreenHeight > 0)
            {
                lEndY = Math.Min(lStartY + mScreenHeight / mLoader.GetTileY() + 3, mLoader.GetMapY());
            }
            else
            {
                lEndY = mLoader.GetMapY();
            }

            if (mScreenWidth > 0)
            {
                lEndX = Math.Min(lStartX + mScreenWidth / mLoader.GetTileX() + 3, mLoader.GetMapX());
            }
            else
            {
                lEndX = mLoader.GetMapX();
            }

            int lnObjectWidth = mLoader.GetTileX();
            int lnObjectHeight = mLoader.GetTileY();

            for (int lY = lStartY; lY < lEndY; lY++)
            {
                for (int lX = lStartX; lX < lEndX; lX++)
                {
                    int lnTileId = mLoader.GetTileIndex(lX, lY, lnLayer);
                    if (lnTileId != 0)
                    {
                        lnTileId -= 1;

                        // The tile's position in map pixels is scaled and then shifted by the
                        // scroll, so the scroll is given in scaled screen pixels.
                        Vector2 lPosition = new Vector2(lX * lnObjectWidth, lY * lnObjectHeight);
                        lPosition.X *= lrXScale;
                        lPosition.Y *= lrYScale;
                        lPosition.X -= lScrollX;
                        lPosition.Y -= lScrollY;


                        if (lPosition.X < -lnObjectWidth * lrXScale) { continue; }
                        if (lPosition.Y < -lnObjectHeight * lrYScale) { continue; }

                        if (lPosition.X > 1280.0f + lnObjectWidth * lrXScale) { continue; }
                        if (lPosition.Y > 720.0f + lnObjectHeight * lrYScale) { continue; }
 
                        mSpriteBatch.Draw(mTexture, lPosition, mCoord.GetSprite(lnTileId), Color.White);
                    }
                }
            }
        }

		/// <summary>
		/// Draws the enabled layers 0 to 7 in order, so higher layers appear on top; each layer
		/// gets its own Begin and End pass.
		/// </summary>
		public void RenderAll(int lScrollX, int lScrollY)
		{
			for (int i = 0; i < 8; i++)
			{
				if (mbRenderThisLayer[i] == true)
				{
                    Render(lScrollX, lScrollY, i);
				}
			}
		}

 	}
 };
