using System;
using System.Collections;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;
using LorroRa.SceneManagement;

/// <summary>
/// Loads and fits the online leaderboard for the level just completed:
/// check the personal best, fetch the ranked sample, merge and build the
/// board, then upload the new run when it is a personal best.
/// </summary>
public class LevelCompletedSceneTool : MonoBehaviour, IAPSTool
{
    /// <summary>Drives the loading and fallback displays of the leaderboard.</summary>
    public enum BoardState
    {
        /// <summary>
        /// Default value, held until the board is built.
        /// </summary>
        Loading,
        Ready,
        Offline
    }

    /// <remarks>Leaderboard used when no level is loaded.</remarks>
    private const string DevLevelName = "theNoLoadedLevel";

    [Tooltip("Ghosts of runs slower than this are not uploaded.")]
    [SerializeField] private float ghostUploadMaxTime = 120f;

    /// <summary>True when the last run is a win.</summary>
    public bool IsWin => Result != null && Result.IsWin;

    /// <summary>Result of the run just completed.</summary>
    public LevelResult Result { get; private set; }

    public BoardState State { get; private set; }

    /// <summary>Ready board, null while loading.</summary>
    public LeaderboardBoard Board { get; private set; }

    /// <summary>Fired once the board is built.</summary>
    public event Action<LeaderboardBoard> OnBoardChanged;

    private string levelApiName;
    private string playerName;

    /// <summary>
    /// Anything else counts as no run. The board then shows entries only, and nothing is uploaded.
    /// </summary>
    private bool HasValidRun => Result != null
        && Result.ElapsedTime > 0f
        && !float.IsNaN(Result.FinalTime)
        && !float.IsInfinity(Result.FinalTime);

    #region UNITY CALLS

    private void Awake()
    {
        Welradex.Singleton<APS>.instance.RegisterTool(this);
        Welradex.Singleton<APS>.instance.GetTool<MouseLockTool>()?.SetCursorLock(false);
        Result = Welradex.Singleton<APS>.instance.LevelDataSystem.LastResult;

        GhostReplayerTool.ClearOnlineGhostCache();

        LevelData loadedLevel = Welradex.Singleton<APS>.instance.LevelDataSystem.currentlyLoadedLevel;
        levelApiName = loadedLevel != null ? loadedLevel.ApiName : DevLevelName;
        if (loadedLevel == null)
        {
            Debug.LogWarning("LevelCompletedSceneTool: no loaded level, using the dev leaderboard.", this);
        }

        OnlineProfile profile = Welradex.Singleton<APS>.instance.GetTool<OnlineProfile>(registerIfMissing: true);
        // An unregistered profile gives an empty name, which the builder and upload treat as a
        // guest.
        playerName = profile != null && profile.IsUserRegistred ? profile.CurrentUsername : string.Empty;
    }

    private void Start()
    {
        StartCoroutine(ProcessLevelCompletion());
    }

    private void OnDestroy()
    {
        if (Welradex.Singleton<APS>.isActive)
        {
            Welradex.Singleton<APS>.instance.RemoveTool(this);
        }
    }
    #endregion

    private IEnumerator ProcessLevelCompletion()
    {
        float? runTime = HasValidRun ? Result.FinalTime : (float?)null;

        LeaderboardResponse response = null;
        // Requests with 0 when there is no valid run. The response stays null when the fetch gives
        // none, and the board is then offline.
        yield return StartCoroutine(LeaderboardApi.Fetch(levelApiName, runTime ?? 0f, playerName, r => response = r));

        // Board stays null until the fetch completes.
        Board = LeaderboardBuilder.Build(response, runTime, playerName);
        State = Board.IsOnline ? BoardState.Ready : BoardState.Offline;
        OnBoardChanged?.Invoke(Board);

        // Runs after the board is built because ShouldUpload reads Board.PreviousOnlineBest.
        if (ShouldUpload(runTime))
        {
            byte[] ghostData = runTime < ghostUploadMaxTime ? Result.GhostData : null;
            yield return StartCoroutine(LeaderboardApi.Upload(levelApiName, playerName, runTime.Value, ghostData));
        }
    }

    /// <remarks>
    /// Uploads only a registered player's run that beats the previous
    /// online best; ties are not uploaded.
    /// </remarks>
    private bool ShouldUpload(float? runTime)
    {
        if (runTime == null || string.IsNullOrEmpty(playerName))
        {
            return false;
        }
        float? previousBest = Board.PreviousOnlineBest;
        // Compared in milliseconds like the builder, so a tie is neither a new best nor uploaded.
        // With no previous best in the sample, or offline, the run is uploaded.
        return previousBest == null
            || LeaderboardBuilder.ToMs(runTime.Value) < LeaderboardBuilder.ToMs(previousBest.Value);
    }
}
