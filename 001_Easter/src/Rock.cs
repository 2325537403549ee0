/*
 * Holds one rock's state, three positions, fall timer and index as public fields; the constructor
 * stores the given index and starts the rock in the still state.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Easter
{
    public class Rock
    {
        public eRockState meState;

        public Vector2 mPos;
        public Vector2 mRestPos;
        public Vector2 mStartPos;

        public float mrFallTimer;
        public int mnIndex;

        public Rock(int lnIndex)
        {
            mnIndex = lnIndex;

            meState = eRockState.eStateStill;

        }

        public void Update(float lrStep)
        {
        }

        // =============================== NESTED TYPES
        public enum eRockState : int
        {
            /// <summary>
            /// Still is zero, so a state field left at its default value also reads as still.
            /// </summary>
            eStateStill = 0,
            eStateFalling,
        }


    }
}
