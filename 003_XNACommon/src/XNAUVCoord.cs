/*
 * Cuts a texture into a grid of equal sprite rectangles, numbered row by row from the top-left.
 * The constructor precomputes them all so that GetSprite is a lookup, and the static overload
 * computes a single rectangle on demand. Integer division drops any partial cell at the right or
 * bottom edge. A 256x128 texture with 64x64 sprites gives 4 columns, 2 rows and 8 sprites, and
 * index 5 is at (64,64).
 */
using Microsoft.Xna.Framework;




namespace XNACommon
{
    public class XNAUVCoord
    {
        private Rectangle[]                 spritebank;        // this is where you define all your sprites.
        public int                          mnMaxSprites;
        
        private int                         horsize;
        private int                         versize;
        public int HorizontalSpriteCount
        {
            get{ return horsize;}
        }
        public int VerticalSpriteCount
        {
            get{ return versize;}
        }

        #region Constructors
        
        /// <summary>
        /// nulls our sprite bank and gives us some sprites.
        /// </summary>
        public XNAUVCoord()
        {
            spritebank = null;
            horsize = versize = 0;
        }
        
        /// <summary>
        /// A zero sprite size throws DivideByZeroException.
        /// </summary>
        public XNAUVCoord( int TexX, int TexY, int SpriteX, int SpriteY )
        {
            horsize = TexX/SpriteX;
            versize = TexY/SpriteY;
            
            mnMaxSprites = horsize*versize;
            
            spritebank = new Rectangle[ horsize * versize ];
            
            for(int j = 0; j < versize; j++)
            {
                for(int i = 0; i < horsize; i++)
                {
                    spritebank[j*horsize+i] = new Rectangle(	i * SpriteX,
                                                                j * SpriteY,
                                                                SpriteX,
                                                                SpriteY );                                                            
                }
            }
        }

        #endregion

        /// <summary>
        /// Indexes past the end return the last sprite. Negative indexes are not clamped.
        /// </summary>
        public Rectangle GetSprite(int SpriteIndex)
        {
            // To avoid weird stuff.
            if(SpriteIndex >= mnMaxSprites)
                SpriteIndex = mnMaxSprites-1;
                
            return spritebank[SpriteIndex];
        }

        /// <summary>
        /// For one off uses. DOes NOT CACHE!!!!!
        /// </summary>
        public static Rectangle GetSprite( int TexX, int TexY, int SpriteX, int SpriteY, int SpriteIndex)
        {
            int horsize = TexX/SpriteX;
            int versize = TexY/SpriteY;
            int lnColumn = SpriteIndex % horsize;
            int lnRow = SpriteIndex / horsize;
            
            Rectangle UVSprite = new Rectangle( // start inside atlas.
                                                lnColumn * SpriteX,
                                                lnRow * SpriteY,
                                                SpriteX,
                                                SpriteY );
            return UVSprite;
        }
    }
}
