/*
 * Keeps each level's progress and ghost bytes in its own folder, keyed by ApiName, and holds
 * parsed progress in memory. Get returns the cached object, or else reads the main file, falls
 * back to the .tmp and then the .bak copy, and finally creates a fresh object. Save stamps the
 * version and time, replaces the cache entry and writes JSON. Each read of progress, each write
 * and each delete first checks that the full path lies under the Saves root. Writes go through
 * WriteSafely: temp file first, an optional .bak copy of the old file, then a move into place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace LorroRa.SceneManagement
{
    /// <summary>
    /// Save folder, persistentDataPath/Saves/apiName/, one folder per level:
    ///   - progress.json : collected ids, completion count, best time
    ///   - ghost.dat     : the best run's ghost
    /// Keeping one folder per level makes deleting a level a single folder delete.
    /// Writes go to a temp file first and replace the good one, so a crash during a write cannot lose progress.
    /// </summary>
    public class LevelProgressStore
    {
        private const string SaveFolderName = "Saves";
        private const string DataFileName = "progress.json";
        internal const string GhostFileName = "ghost.dat";
        private const string BackupSuffix = ".bak";
        private const string TempSuffix = ".tmp";

        //Cache so every level loads and parses its progress only once
        private readonly Dictionary<string, LevelSaveData> _cache = new();

        //All the save is here
        public static string RootFolder => Path.Combine(Application.persistentDataPath, SaveFolderName);

        /// <summary>
        /// ToFolderName cleans the key, so "a/b" and "a_b" share the folder "a_b", and " a" shares
        /// the folder "a".
        /// </summary>
        public static string GetLevelFolder(string apiName) => Path.Combine(RootFolder, ToFolderName(apiName));
        public LevelSaveData Get(string apiName)
        {
            // A blank key logs an error and returns null, which callers treat as having no save.
            if (!IsValidKey(apiName))
            {
                return null;
            }

            // A cache hit returns the same instance each time, so changes made by callers land in
            // the object that Save later writes.
            if (_cache.TryGetValue(apiName, out LevelSaveData cached))
            {
                return cached;
            }

            string path = DataPath(apiName);
            // Tries the main file, then the temp left by an interrupted write, then the backup of
            // the previous file. If all of them are missing, empty or unreadable, a new object is
            // made.
            LevelSaveData data = TryRead(path) ?? TryRead(path + TempSuffix) ?? TryRead(path + BackupSuffix) ?? new LevelSaveData(apiName);
            // Runs on every loaded or new object with the requested key before it is cached.
            data.Validate(apiName);

            // A freshly created object is cached too, so a level with no file is not read from
            // disk again on the next Get.
            _cache[apiName] = data;
            return data;
        }

        //Write to disk
        public bool Save(LevelSaveData data)
        {
            if (data == null || !IsValidKey(data.apiName))
            {
                return false;
            }

            // The object passed in becomes the cached one, even if it did not come from Get.
            data.version = LevelSaveData.CurrentVersion;
            data.lastSavedUtc = DateTime.UtcNow.ToString("o");
            _cache[data.apiName] = data;

            string json = JsonUtility.ToJson(data, true);
            // Returns false on a write failure, but the cache already holds the new data, so later
            // Gets still see it.
            return WriteSafely(DataPath(data.apiName), Encoding.UTF8.GetBytes(json), true);
        }

        public void DeleteLevel(string apiName)
        {
            if (!IsValidKey(apiName))
            {
                return;
            }

            // Dropping the entry first makes the next Get go back to disk.
            _cache.Remove(apiName);
            TryDeleteDirectory(GetLevelFolder(apiName), false);
        }

        public void DeleteAll()
        {
            _cache.Clear();
            // allowRoot true is needed because the root itself is the target; the whole Saves tree
            // is deleted recursively.
            TryDeleteDirectory(RootFolder, true);
        }

        public static string GetGhostPath(string apiName) => Path.Combine(GetLevelFolder(apiName), GhostFileName);

        /// <summary>
        /// A blank key returns false without logging.
        /// </summary>
        public bool HasGhost(string apiName) => IsValidKey(apiName, false) && File.Exists(GetGhostPath(apiName));
        public bool SaveGhost(string apiName, byte[] bytes)
        {
            // Null or empty bytes are refused, so a zero-length ghost is never written.
            if (!IsValidKey(apiName) || bytes == null || bytes.Length == 0)
            {
                return false;
            }
            // Ghosts keep no .bak; only the progress file passes keepBackup true.
            return WriteSafely(GetGhostPath(apiName), bytes, false);
        }

        public bool TryLoadGhost(string apiName, out byte[] bytes)
        {
            bytes = null;
            // A file that exists but is empty returns false, with bytes left as an empty array.
            if (!HasGhost(apiName))
            {
                return false;
            }

            try
            {
                bytes = File.ReadAllBytes(GetGhostPath(apiName));
                return bytes.Length > 0;
            }
            catch (Exception caughtException)
            {
                Debug.LogWarning($"LevelProgressStore: could not read ghost of '{apiName}': {caughtException.Message}");
                bytes = null;
                return false;
            }
        }

        public void DeleteGhost(string apiName)
        {
            if (!IsValidKey(apiName, false))
            {
                return;
            }
            TryDeleteFile(GetGhostPath(apiName));
        }

        private static string DataPath(string apiName) => Path.Combine(GetLevelFolder(apiName), DataFileName);

        /// <summary>
        /// log defaults to true. The ghost checks pass false, so a blank key is silent there.
        /// </summary>
        private static bool IsValidKey(string apiName, bool log = true)
        {
            if (!string.IsNullOrWhiteSpace(apiName))
            {
                return true;
            }
            if (log)
            {
                Debug.LogError("LevelProgressStore: empty ApiName. Set it on the LevelData asset, progress is not saved.");
            }
            return false;
        }

        private static string ToFolderName(string apiName)
        {
            // Trims first, then replaces each character that is invalid in a file name with '_'.
            char[] chars = apiName.Trim().ToCharArray();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            string folderName = new string(chars);
            // A bare "." or ".." would name the current or parent folder, so it gets a prefix:
            // ".." becomes "_..", which stays under the root.
            return folderName == "." || folderName == ".." ? "_" + folderName : folderName;
        }

        private static bool IsInsideSaveRoot(string path, bool allowRoot = false)
        {
            try
            {
                if (string.IsNullOrEmpty(Application.persistentDataPath) || string.IsNullOrEmpty(path))
                {
                    return false;
                }

                char[] trimChars = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                // Both paths are made absolute and trailing separators are removed, so "Saves/"
                // and "Saves" compare equal.
                string rootFull = Path.GetFullPath(RootFolder).TrimEnd(trimChars);
                string pathFull = Path.GetFullPath(path).TrimEnd(trimChars);

                if (pathFull.Equals(rootFull, StringComparison.OrdinalIgnoreCase))
                {
                    // The root itself passes only when allowRoot is set, which only DeleteAll
                    // does.
                    return allowRoot;
                }

                // The appended separator stops a sibling such as "SavesOld" from passing as inside
                // "Saves".
                return pathFull.StartsWith(rootFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure while resolving the paths counts as outside.
                return false;
            }
        }

        /// <summary>
        /// Logs an error when it refuses. Every read of progress, write and delete in this class
        /// goes through it; HasGhost and TryLoadGhost use the ghost path directly.
        /// </summary>
        private static bool CheckInsideSaveRoot(string path, bool allowRoot = false)
        {
            if (IsInsideSaveRoot(path, allowRoot))
            {
                return true;
            }

            Debug.LogError($"LevelProgressStore: refused to touch '{path}', it is outside the save folder '{RootFolder}'.");
            return false;
        }

        private static LevelSaveData TryRead(string path)
        {
            //Check (security)
            if (!CheckInsideSaveRoot(path))
            {
                return null;
            }
            
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                string json = File.ReadAllText(path, Encoding.UTF8);
                if (string.IsNullOrWhiteSpace(json))
                {
                    return null;
                }
                // Malformed JSON throws and is caught below, so Get moves on to its next fallback.
                return JsonUtility.FromJson<LevelSaveData>(json);
            }
            catch (Exception caughtException)
            {
                Debug.LogWarning($"LevelProgressStore: could not read '{path}' ({caughtException.Message}). Trying the next fallback.");
                return null;
            }
        }

        private static bool WriteSafely(string path, byte[] bytes, bool keepBackup)
        {
            if (!CheckInsideSaveRoot(path))
            {
                return false;
            }

            string tempPath = path + TempSuffix;
            try
            {
                // Creates the level folder on the first write.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // New bytes go to .tmp first. If the process stops here, the old file is untouched
                // and Get can still read the .tmp.
                File.WriteAllBytes(tempPath, bytes);
                if (File.Exists(path))
                {
                    if (keepBackup)
                    {
                        // The backup is copied before the delete, so between the delete and the
                        // move Get can still read the progress .bak and the .tmp.
                        File.Copy(path, path + BackupSuffix, true);
                    }
                    File.Delete(path);
                }
                // If the move fails, the .tmp stays on disk and Get tries it after the main file.
                File.Move(tempPath, path);
                return true;
            }
            catch (Exception caughtException)
            {
                Debug.LogError($"LevelProgressStore: failed to write '{path}': {caughtException.Message}");
                return false;
            }
        }

        private static void TryDeleteFile(string path)
        {
            if (!CheckInsideSaveRoot(path))
            {
                return;
            }
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception caughtException)
            {
                // Failures are logged, not thrown, so callers go on as if the delete succeeded.
                Debug.LogError($"LevelProgressStore: failed to delete '{path}': {caughtException.Message}");
            }
        }
        
        private static void TryDeleteDirectory(string path, bool allowRoot)
        {
            if (!CheckInsideSaveRoot(path, allowRoot))
            {
                return;
            }
            try
            {
                if (Directory.Exists(path))
                {
                    // Recursive, so the level's progress, backup, temp and ghost files go
                    // together.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception caughtException)
            {
                Debug.LogError($"LevelProgressStore: failed to delete '{path}': {caughtException.Message}");
            }
        }
    }
}
