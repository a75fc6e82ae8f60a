/*
 * Holds a score together with the index of the level it belongs to.
 */
namespace LansaLix.FileSystem
{
    public class ScoreData
    {
        public ScoreData()
        {
        }

        public int LevelIndex { get; set;}
        public int Score { get; set; }
    }
}
