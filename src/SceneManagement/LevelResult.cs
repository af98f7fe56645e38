/*
 * Summary of one finished run, filled by LevelDataSystem; the derived values are computed on each
 * read.
 */
namespace LorroRa.SceneManagement
{
    public class LevelResult
    {
        public LevelData Level { get; internal set; }
        public float FinalTime { get; internal set; }
        public float ElapsedTime { get; internal set; }
        public float? PreviousBestTime { get; internal set; }
        public bool IsNewBest { get; internal set; }
        /// <summary>
        /// A previous best of 42 with a run of 45 that is not a new best gives BestTime 42 and
        /// DeltaToPreviousBest -3. With no previous best, BestTime is 45 and the delta is null.
        /// </summary>
        public float BestTime => IsNewBest ? FinalTime : (PreviousBestTime ?? FinalTime);
        public float? DeltaToPreviousBest => PreviousBestTime.HasValue ? PreviousBestTime.Value - FinalTime : (float?)null;
        /// <summary>
        /// Strictly below the level's threshold, and always false without a level.
        /// </summary>
        public bool IsWin => Level != null && FinalTime < Level.ThresholdWin;
        public int ClocksCollected { get; internal set; }
        public float ClockBonusSeconds { get; internal set; }
        
        //Stuff for collecting
        public int NewCollectibles { get; internal set; }
        public int CollectiblesFound { get; internal set; }
        public int CollectiblesInLevel { get; internal set; }
        public byte[] GhostData { get; internal set; }
        public bool WasSaved { get; internal set; }
    }
}
