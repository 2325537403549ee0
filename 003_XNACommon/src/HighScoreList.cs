/*
 * Holds a table's high-score entries together with a flag for their sort order.
 */
#region Using Statements
using System.Collections.Generic;
#endregion

namespace XNACommon
{
    public class HighScoreList
    {
        // highest score first unless reversed
        public bool mAscendingOrder = true;
        public List<HighScore> mList = new List<HighScore>();
    }
}
