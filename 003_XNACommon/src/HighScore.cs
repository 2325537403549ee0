/*
 * One high-score table entry: a player's name and score.
 */
#region Using Statements
using System;
#endregion

namespace XNACommon
{
    public class HighScore
    {
        public String Name;
        public int Score;
    }
}
