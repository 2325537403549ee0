/*
 * Pairs a score entry, created empty, with an integer table index.
 */
namespace XNACommon
{
    public class PendingHighScore
    {
        public HighScore Score = new HighScore();
        public int TableIndex;
    }
}
