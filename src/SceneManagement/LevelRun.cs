using System;
using System.Collections.Generic;

namespace LorroRa.SceneManagement
{
    /// <summary>
    /// Everything the level produced for one run, handed to LevelDataSystem.FinishLevel.
    /// </summary>
    public class LevelRun
    {
        //Final score or time
        public float FinalTime;
        public float ElapsedTime;
        public int ClocksCollected;
        public float ClockBonusSeconds;
        /// <summary>
        /// Defaults to empty rather than null. RecordRun also accepts null.
        /// </summary>
        public IReadOnlyList<string> CollectedIds = Array.Empty<string>();
        /// <summary>
        /// Zero or less leaves the saved collectible total unchanged.
        /// </summary>
        public int CollectiblesInLevel;
        public byte[] GhostData;
    }
}
