/*
 * Tracks the level being played, turns a finished run into a result while updating that level's
 * stored progress and ghost, and loads the menu, end and level scenes. FinishLevel calls
 * RecordRun, which changes the cached save, writes it and then handles the ghost, before the end
 * scene loads. GoToSpecificLevel sets currentlyLoadedLevel and clears LastResult before loading;
 * TryFindLevel sets it by matching the active scene's path against the configured list. Saving
 * needs a level with a non-blank ApiName; otherwise the run is only reported.
 */
using System;
using Welradex;
using Tymski;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorroRa.SceneManagement
{
    public class LevelDataSystem
    {
        /// <summary>
        /// Set by GoToSpecificLevel or TryFindLevel. RecordRun copies it into the result and uses
        /// its ApiName to find the save; while it is null, runs are not saved.
        /// </summary>
        public LevelData currentlyLoadedLevel;

        //Result of the last finished run
        public LevelResult LastResult { get; private set; }
        /// <summary>
        /// The store caches each level's save object, so repeated GetSave calls return the object
        /// that RecordRun changes.
        /// </summary>
        public LevelProgressStore Progress { get; } = new();
        /// <summary>
        /// Returns null for a null level or for a blank ApiName.
        /// </summary>
        public LevelSaveData GetSave(LevelData level) => level == null ? null : Progress.Get(level.ApiName);
        public LevelSaveData GetCurrentSave() => GetSave(currentlyLoadedLevel);

        /// <summary>
        /// Removes the level's cache entry and its folder on disk; a null level does nothing.
        /// </summary>
        public void ResetLevelProgress(LevelData level)
        {
            if (level != null)
            {
                Progress.DeleteLevel(level.ApiName);
            }
        }

        public void ResetAllProgress() => Progress.DeleteAll();
        
        /// <summary>
        /// The result is stored before the end scene loads, so LastResult is already set when that
        /// scene starts.
        /// </summary>
        public void FinishLevel(LevelRun run)
        {
            LastResult = RecordRun(run);
            GoToEnd();
        }

        private LevelResult RecordRun(LevelRun run)
        {
            var result = new LevelResult
            {
                Level = currentlyLoadedLevel,
                FinalTime = run.FinalTime,
                ElapsedTime = run.ElapsedTime,
                ClocksCollected = run.ClocksCollected,
                ClockBonusSeconds = run.ClockBonusSeconds,
                CollectiblesInLevel = run.CollectiblesInLevel,
                GhostData = run.GhostData
            };

            // Counts every id the run reports, duplicates included; it is used only when nothing
            // can be saved.
            int runTotal = run.CollectedIds?.Count ?? 0;
            LevelSaveData save = GetCurrentSave();
            // Without a save, every id in the run is reported as new, and IsNewBest,
            // PreviousBestTime and WasSaved keep their defaults.
            if (save == null)
            {
                Debug.LogWarning("LevelDataSystem: no current level (or empty ApiName), the run is not saved.");
                result.NewCollectibles = runTotal;
                result.CollectiblesFound = runTotal;
                return result;
            }

            // A time counts only if some time elapsed and FinalTime is finite. An ElapsedTime of 0
            // or a NaN FinalTime never becomes a best, though the completion count still goes up.
            bool validTime = run.ElapsedTime > 0f && !float.IsNaN(run.FinalTime) && !float.IsInfinity(run.FinalTime);

            // Read before bestTime is overwritten below, so the result keeps the earlier best.
            result.PreviousBestTime = save.BestTime;
            // With a stored best of 42.0, a run of 40.5 is a new best; another 42.0 is not,
            // because the comparison is strict.
            result.IsNewBest = validTime && (!save.hasBestTime || run.FinalTime < save.bestTime);

            save.completionCount++;
            if (result.IsNewBest)
            {
                save.hasBestTime = true;
                save.bestTime = run.FinalTime;
            }

            //Only new ids count
            int newCollectibles = 0;
            // Counts the ids for which AddCollected returns true; CollectiblesFound then takes the
            // save's own total.
            if (run.CollectedIds != null)
            {
                foreach (string id in run.CollectedIds)
                {
                    if (save.AddCollected(id))
                    {
                        newCollectibles++;
                    }
                }
            }
            result.NewCollectibles = newCollectibles;
            result.CollectiblesFound = save.CollectedCount;
            // A run that reports zero collectibles keeps the previously known count.
            if (run.CollectiblesInLevel > 0)
            {
                save.knownCollectibleCount = run.CollectiblesInLevel;
            }

            // A failed write is reported in WasSaved but does not stop the ghost step.
            result.WasSaved = Progress.Save(save);

            SaveGhostIfNeeded(save, run, result, validTime);

            return result;
        }

        /// <summary>
        /// Keeps the ghost with the fastest time. A new best replaces it. If a level has no ghost
        /// on disk yet, this run's ghost is stored even when it is not faster, so every level can get one.
        /// </summary>
        private void SaveGhostIfNeeded(LevelSaveData save, LevelRun run, LevelResult result, bool validTime)
        {
            bool hasGhostData = run.GhostData != null && run.GhostData.Length > 0;
            // Read before any write, so it tells whether a ghost existed before this run.
            bool hadGhostFile = Progress.HasGhost(save.apiName);
            string ghostPath = LevelProgressStore.GetGhostPath(save.apiName);

            if (result.IsNewBest)
            {
                if (hasGhostData)
                {
                    if (Progress.SaveGhost(save.apiName, run.GhostData))
                    {
                        LogDebug($"LevelDataSystem: new best {TimeFormat.Format(run.FinalTime)}, ghost saved ({run.GhostData.Length} bytes) -> {ghostPath}");
                    }
                }
                else
                {
                    // A new best with no ghost data removes the old ghost, so the file on disk is
                    // not left from a slower run than the new best.
                    Progress.DeleteGhost(save.apiName);
                    LogDebug("LevelDataSystem: new best " + TimeFormat.Format(run.FinalTime) + " but the run has no ghost data (is GhostRecorderTool in the scene?). Old ghost deleted.");
                }
                return;
            }

            if (!hasGhostData)
            {
                LogDebug("LevelDataSystem: the run has no ghost data, nothing saved. Is GhostRecorderTool in the scene?");
                return;
            }

            // Fallback for a level with no ghost yet: a slower but valid run still stores its
            // ghost, and an invalid time is skipped.
            if (!hadGhostFile && validTime)
            {
                if (Progress.SaveGhost(save.apiName, run.GhostData))
                {
                    LogDebug("LevelDataSystem: not a best (" + TimeFormat.Format(run.FinalTime) + " vs " + TimeFormat.Format(save.BestTime) + "), " +
                             $"but no ghost was on disk: this run's ghost is saved ({run.GhostData.Length} bytes) -> {ghostPath}");
                }
                return;
            }

            LogDebug("LevelDataSystem: ghost not saved, " + TimeFormat.Format(run.FinalTime) + " is not faster than the best " + TimeFormat.Format(save.BestTime) + ". Ghost on disk: " + (hadGhostFile ? ghostPath : "none"));
        }

        private static void LogDebug(string message)
        {
            // isActive is checked first, so instance is not read when it is false.
            if (Singleton<APS>.isActive && Singleton<APS>.instance.DebugMode)
            {
                Debug.Log(message);
            }
        }

        public void GoToMenu()
        {
            // LoadScene's default single mode replaces the current scenes with the menu scene set
            // on APS's level config.
            SceneManager.LoadScene(Singleton<APS>.instance.LevelsConfigAPS.MenuScene);
        }

        public void GoToEnd()
        {
            SceneManager.LoadScene(Singleton<APS>.instance.LevelsConfigAPS.EndScene);
        }
        
        public void GoToSpecificLevel(LevelData levelData)
        {
            // The level is set and LastResult cleared before loading, so a later end screen or
            // FinishLevel does not see the previous run.
            currentlyLoadedLevel = levelData;
            LastResult = null;
            SceneManager.LoadScene(levelData.ScenePath);
        }

        public void RestartLevel()
        {
            // Goes through GoToSpecificLevel, so LastResult is cleared here as well.
            GoToSpecificLevel(currentlyLoadedLevel);
        }
        
        public bool TryFindActiveLevel()
        {
            return TryFindLevel(SceneManager.GetActiveScene());
        }

        /// <summary>
        /// Sets currentlyLoadedLevel from the given scene path. Returns false when the scene is not listed.
        /// </summary>
        public bool TryFindLevel(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }

            // Both sides are normalized, so Assets\Levels\A.unity matches assets/levels/a.unity.
            string activePath = NormalizePath(scene.path);
            if (activePath.Length == 0)
            {
                return false;
            }

            var config = Singleton<APS>.instance.LevelsConfigAPS;
            if (config == null || config.LevelDataAssets == null)
            {
                Debug.LogWarning("LevelDataSystem: no ConfigAPSLevels assigned on APS.");
                return false;
            }

            // The first match wins and null entries are skipped. If nothing matches,
            // currentlyLoadedLevel keeps its earlier value.
            foreach (LevelData level in config.LevelDataAssets)
            {
                if (level != null && NormalizePath(level.ScenePath) == activePath)
                {
                    currentlyLoadedLevel = level;
                    return true;
                }
            }

            return false;
        }

        private static string NormalizePath(string path)
        {
            // Null or empty input gives an empty string, which TryFindLevel treats as no match.
            return string.IsNullOrEmpty(path) ? string.Empty : path.Replace('\\', '/').ToLowerInvariant();
        }
    }
}
