using System;
using System.Collections.Generic;
using System.Linq;
using Tymski;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LorroRa.Utilities;
using Random = UnityEngine.Random;

namespace LorroRa.SceneManagement
{
  /// <summary>
  /// Formatting-only helpers for the leaderboard / speedrun UI. Deliberately
  /// has no dependency on the save system or any player state, so it stays safe
  /// to call from static contexts and trivial to unit-test.
  /// </summary>
  public static class TimeFormat
  {
    public const string Empty = "-:--.---";

    /// <summary>Formats a time in seconds as m:ss.mmm (e.g. 72.347s -> "1:12.347").</summary>
    public static string Format(float seconds)
    {
      // NaN and infinity have no meaningful long value, so they show the placeholder instead.
      if (float.IsNaN(seconds) || float.IsInfinity(seconds))
        return Empty;

      // Rounds to whole milliseconds before splitting, so 72.347 gives 72347 ms, which is 1
      // minute, 12 s and 347 ms. A value like 59.9996 becomes 60000 ms and prints "1:00.000"
      // instead of "0:60.000".
      long totalMs = (long)System.Math.Round(System.Math.Abs(seconds) * 1000.0, System.MidpointRounding.AwayFromZero);
      // The minus sign is added only when something nonzero is left after rounding, so -0.0004
      // prints "0:00.000" rather than "-0:00.000".
      string sign = seconds < 0f && totalMs > 0 ? "-" : "";
      long minutes = totalMs / 60000L;
      long secs = (totalMs / 1000L) % 60L;
      long millis = totalMs % 1000L;
      return string.Format("{0}{1}:{2:00}.{3:000}", sign, minutes, secs, millis);
    }

    /// <summary>Formats a nullable time, using the empty sentinel when there is no run yet.</summary>
    public static string Format(float? seconds)
    {
      if (!seconds.HasValue)
        return Empty;

      return Format(seconds.Value);
    }

    /// <summary>Formats a signed delta to a best time, always with an explicit sign (e.g. "-0.412", "+1.205").</summary>
    public static string FormatDelta(float deltaToBest)
    {
      string sign = deltaToBest >= 0f ? "-" : "+";
      // Invariant culture keeps "." as the decimal separator whatever the player's locale.
      return sign + System.Math.Abs(deltaToBest).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  /// <summary>
  /// Persisted per-level save record. Serialized by Unity's JsonUtility - keep every field
  /// populated by a parameterless constructor and avoid unsupported types (no dictionaries).
  /// </summary>
  [Serializable]
  public class LevelSaveData
  {
    public const int CurrentVersion = 1;

    public int version = CurrentVersion;
    public string apiName;

    // Best completion time. A flag is used instead of a nullable float because
    // older/other JSON setups can't always round-trip null cleanly; use BestTime to read it.
    public bool hasBestTime;
    public float bestTime;

    public int completionCount;
    public int knownCollectibleCount;

    public List<string> collectedIds = new List<string>();

    public string lastSavedUtc;

    public LevelSaveData()
    {
    }

    public LevelSaveData(string apiName)
    {
      this.apiName = apiName;
    }

    /// <summary>Null when the level has never been completed.</summary>
    public float? BestTime => hasBestTime ? new float?(bestTime) : null;

    public int CollectedCount => collectedIds.Count;

    public bool HasBeenCompleted => completionCount > 0;

    public bool HasCollected( string id )
    {
      return !string.IsNullOrEmpty( id ) && collectedIds.Contains( id );
    }

    /// <summary>Marks a collectible; returns false if it was already recorded (duplicate-safe).</summary>
    public bool AddCollected( string id )
    {
      if ( string.IsNullOrEmpty( id ) )
        return false;
      if ( collectedIds.Contains( id ) )
        return false;
      collectedIds.Add( id );
      return true;
    }

    /// <summary>
    /// Repairs anything a hand-edited or partially-corrupt file could have (nulls,
    /// duplicates, impossible values). Bumps the version to current.
    /// </summary>
    public void Validate( string expectedApiName )
    {
      // The caller's name always wins, so a record copied from another level's file is relabelled.
      apiName = expectedApiName;
      collectedIds ??= new List<string>();
      collectedIds.RemoveAll( string.IsNullOrEmpty );
      HashSet<string> seen = new HashSet<string>();
      // HashSet.Add returns false on a repeat, so only the first occurrence of each id is kept and
      // the original order is preserved.
      collectedIds.RemoveAll( id => !seen.Add( id ) );

      // A non-finite best time is treated as no run at all, so it cannot reach comparisons or the
      // formatter.
      if ( hasBestTime && ( float.IsNaN( bestTime ) || float.IsInfinity( bestTime ) ) )
      {
        hasBestTime = false;
        bestTime = 0f;
      }
      if ( completionCount < 0 )
        completionCount = 0;
      if ( knownCollectibleCount < 0 )
        knownCollectibleCount = 0;

      // The version is set only after every repair has run.
      version = CurrentVersion;
    }
  }

  public class UtilitySwitchLevel : MonoBehaviour
  {
    [SerializeField]
    private LevelData _levelData;
    [SerializeField]
    private SceneReference _sceneReference;

    [ContextMenu( "Go To Menu" )]
    public void GoToMenu()
    {
      Welradex.Singleton<APS>.instance.LevelDataSystem.GoToMenu();
    }

    [ContextMenu( "Go To End" )]
    public void GoToEndScene()
    {
      Debug.LogError("Should probably not use this method for the game! Use a specialized method");
      Welradex.Singleton<APS>.instance.LevelDataSystem.GoToEnd();
    }

    [ContextMenu( "Go To SpecificLevel" )]
    public void GoToSpecificLevel()
    {
      SceneManager.LoadScene( _levelData.ScenePath );
    }

    [ContextMenu( "Go To SpecificScene" )]
    public void GoToSpecificScene()
    {
      SceneManager.LoadScene( _sceneReference.ScenePath );
    }

    [ContextMenu( "Restart CurrentScene" )]
    public void RestartCurrentScene()
    {
      // Reloads by build index, so the active scene must be in the build list.
      SceneManager.LoadScene( SceneManager.GetActiveScene().buildIndex );
    }
  }
}
