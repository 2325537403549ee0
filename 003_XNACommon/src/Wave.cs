/*
 * Holds public wave parameter fields with no behavior; the empty constructor leaves every field
 * zero, so callers must assign each value themselves.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
 
namespace XNACommon
{
    public class Wave
    {
        public Vector2 mK;
        public float mLength;
        public float mAmplitude;
        public float mFrequency;
        public float mPhase;

        public float mHeightAmp;

        public Wave()
        {
        }
    }
};
