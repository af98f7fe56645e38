/*
 * Plays decoded ghost recordings as visuals, posing each one every LateUpdate at the run timer's
 * elapsed time. Start loads the saved personal ghost, then the test assets for ranks 1-3, and only
 * when none of those is assigned starts the online top-3 coroutine, whose response is kept in a
 * static cache. SetGhost decodes the bytes, replaces any ghost of the same type, builds and labels
 * its visual and poses it at once. The clock reads 0 until the run starts, either through
 * OnLevelStarted or because the timer was already running. Visibility combines the public toggle,
 * the start state, a delay after the ghost's end and the distance to the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using Welradex;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;
using LorroRa.SceneManagement;

public class GhostReplayerTool : MonoBehaviour, IAPSTool
{
    /// <summary>
    /// Per-ghost state. SegmentHint is passed by ref to GhostRecording.Sample, so each frame
    /// resumes the segment search where the previous frame stopped.
    /// </summary>
    private sealed class Ghost
    {
        public GhostType Type;
        public GhostRecording Recording;
        public GhostVisual Visual;
        public int SegmentHint;
    }

    // ----------------------------------------------------------------- config

    [SerializeField]
    private GhostVisual ghostPrefab;

    [Header("Playback")]
    [SerializeField]
    private bool playPersonalGhost = true;

    [Tooltip("Catmull-Rom curves between samples. Smoother arcs, but can dip a few cm below the floor on hard landings.")]
    [SerializeField]
    private bool smoothInterpolation = false;

    [Tooltip("Seconds a ghost stays on its finish pose before disappearing. Negative = stays until the scene ends.")]
    [SerializeField]
    private float hideAfterFinishDelay = 1.5f;

    [Tooltip("A ghost closer than this to the camera is hidden (it would fill the screen in first person). 0 = off.")]
    [SerializeField]
    private float hideNearCameraDistance = 1.2f;

    [Tooltip("Show the ghosts standing at their first pose before the run starts.")]
    [SerializeField]
    private bool showBeforeStart = false;

    [SerializeField]
    private GhostColors colors = new GhostColors();

    [Header("Label")]
    [Tooltip("Adds the ghost's final time under its label (clock bonuses included, can be negative).")]
    [SerializeField]
    private bool showFinalTimeInLabel = true;

    [Header("Online")]
    [Tooltip("Download the worldwide top 3 ghosts. Only once the player has finished this level at least once.")]
    [SerializeField]
    private bool downloadTopGhosts = true;

    [Header("Testing")]
    [Tooltip("Ghost files for 1st, 2nd, 3rd. Copy a ghost.dat into the project and rename it to .bytes. " +
             "When any is assigned, the online download is skipped.")]
    [SerializeField]
    private TextAsset[] testLeaderboardGhosts = new TextAsset[3];

    /// <summary>Top 3 ghosts, by level api name. Static so a Controller Restart does not re-download them.</summary>
    private const float OnlineCacheSeconds = 5.0f * 60.0f;

    /// <summary>
    /// Cache keyed by level api name and stamped with realtimeSinceStartup. It is reused for
    /// OnlineCacheSeconds (300 s), and because it is static it outlives this component.
    /// </summary>
    private static string _cachedLevel;
    private static TopGhostsResponse _cachedTop;
    private static float _cachedAt;

    /// <summary>Forces a new download the next time (e.g. after uploading a ghost).</summary>
    public static void ClearOnlineGhostCache()
    {
        // _cachedAt is left as it is: a null _cachedTop is enough to make the cache check in
        // DownloadTopGhosts fail.
        _cachedLevel = null;
        _cachedTop = null;
    }

    /// <summary>
    /// Runs at subsystem registration, so a new play session starts with an empty cache even when
    /// static fields are not reset by a domain reload.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStatics()
    {
        ClearOnlineGhostCache();
    }
    /// <summary>
    /// At most one ghost per type, because SetGhost removes the old one first: the personal ghost
    /// plus ranks 1-3.
    /// </summary>
    private readonly List<Ghost> _ghosts = new List<Ghost>(4);

    private TimerTool _timer;
    private LevelLogicTool _level;
    private bool _started;
    private bool _ghostsVisible = true;

    /// <summary>
    /// Read by UpdateGhost each frame. Turning it off hides every ghost without removing any.
    /// </summary>
    public bool GhostsVisible
    {
        get => _ghostsVisible;
        set => _ghostsVisible = value;
    }

    // ------------------------------------------------------------ life cycle

    private void Awake()
    {
        Singleton<APS>.instance.RegisterTool(this);
    }

    private void Start()
    {
        // Either tool may be missing. CurrentTime and the event subscription check for null rather
        // than failing.
        _timer = Singleton<APS>.instance.GetTool<TimerTool>();
        _level = Singleton<APS>.instance.GetTool<LevelLogicTool>();

        if (_level != null)
        {
            _level.OnLevelStarted += HandleLevelStarted;
        }

        // The run may already be going when this tool starts.
        if (_timer != null && _timer.IsRunning)
        {
            _started = true;
        }

        // The personal ghost is loaded first, so a later download that puts the player in the top
        // 3 can remove it.
        if (playPersonalGhost)
        {
            LoadPersonalGhost();
        }

        // Testing override: local files beat the online leaderboard, so the flow can be checked offline.
        if (LoadTestGhosts())
        {
            return;
        }

        if (downloadTopGhosts)
        {
            StartCoroutine(DownloadTopGhosts());
        }
    }

    /// <summary>Applies <see cref="testLeaderboardGhosts"/> to ranks 1-3. Returns true when any ghost was set.</summary>
    private bool LoadTestGhosts()
    {
        // Only the first three slots are read, and slot i becomes rank i + 1. The asset name is
        // used as the label's player name.
        bool any = false;
        if (testLeaderboardGhosts == null)
        {
            return false;
        }
        for (int i = 0; i < testLeaderboardGhosts.Length && i < 3; i++)
        {
            if (testLeaderboardGhosts[i] == null)
            {
                continue;
            }
            SetLeaderboardGhost(i + 1, testLeaderboardGhosts[i].bytes, testLeaderboardGhosts[i].name);
            // Set even if decoding fails, so an assigned but unreadable test asset still skips the
            // download.
            any = true;
        }
        return any;
    }

    private void OnDestroy()
    {
        if (_level != null)
        {
            _level.OnLevelStarted -= HandleLevelStarted;
        }

        foreach (Ghost g in _ghosts)
        {
            if (g.Visual != null)
            {
                // Visuals are instantiated at the scene root, not under this object, so they must
                // be destroyed explicitly.
                Destroy(g.Visual.gameObject);
            }
        }
        _ghosts.Clear();

        if (Singleton<APS>.isActive)
        {
            Singleton<APS>.instance.RemoveTool(this);
        }
    }

    /// <summary>
    /// From here on CurrentTime returns the timer's elapsed time instead of 0.
    /// </summary>
    private void HandleLevelStarted()
    {
        _started = true;
        LogDebug($"GhostReplayerTool: run started, playing {_ghosts.Count} ghost(s).");
    }

    private void LogDebug(string message)
    {
        if (Singleton<APS>.isActive && Singleton<APS>.instance.DebugMode)
        {
            Debug.Log(message, this);
        }
    }

    // ------------------------------------------------------------ public API

    /// <summary>Shows a leaderboard ghost. rank 1, 2 or 3. ghostData is the saved ghost file.</summary>
    public bool SetLeaderboardGhost(int rank, byte[] ghostData, string playerName = null)
    {
        // The cast below relies on the GhostType values for First, Second and Third being 1, 2 and
        // 3.
        if (rank < 1 || rank > 3)
        {
            Debug.LogWarning($"GhostReplayerTool: rank {rank} is not 1, 2 or 3.", this);
            return false;
        }
        return SetGhost((GhostType)rank, ghostData, playerName);
    }

    public bool SetGhost(GhostType type, byte[] ghostData, string playerName = null)
    {
        if (ghostPrefab == null)
        {
            Debug.LogError("GhostReplayerTool: no ghost prefab assigned.", this);
            return false;
        }

        // Decoding happens before RemoveGhost, so bad data leaves any existing ghost of this type
        // in place.
        if (!GhostSerializer.TryDecode(ghostData, out GhostRecording recording))
        {
            Debug.LogWarning($"GhostReplayerTool: ghost {type} could not be read, it is not shown.", this);
            return false;
        }

        RemoveGhost(type);

        GhostVisual visual = Instantiate(ghostPrefab);
        // Must be in the level scene before Setup: Setup turns the nameplate's Canvas into
        // a world space one, and the UiGlobalReferences needs the canvas to be in its scene.
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(visual.gameObject, gameObject.scene);
        // For example Ghost_First, which helps to spot each ghost in the hierarchy.
        visual.name = $"Ghost_{type}";
        string label = colors.GetLabel(type, playerName);
        if (showFinalTimeInLabel)
        {
            // The final time goes on its own line below the name and includes bonuses, so it can
            // be negative.
            label += "\n" + TimeFormat.Format(recording.FinalTime);
        }
        visual.Setup(colors.Get(type).color, label);
        // Kept hidden until UpdateGhost decides visibility just below.
        visual.SetVisible(false);

        Ghost ghost = new Ghost { Type = type, Recording = recording, Visual = visual };
        _ghosts.Add(ghost);

        // Do not wait for the next LateUpdate: the saved ghost should never appear at the level origin.
        UpdateGhost(ghost, CurrentTime(), Camera.main);

        return true;
    }

    /// <summary>Removes the ghost of the given type, if any.</summary>
    public void RemoveGhost(GhostType type)
    {
        // Iterates backwards so RemoveAt does not skip the next entry, and it removes every match
        // of the type.
        for (int i = _ghosts.Count - 1; i >= 0; i--)
        {
            if (_ghosts[i].Type == type)
            {
                if (_ghosts[i].Visual != null)
                {
                    Destroy(_ghosts[i].Visual.gameObject);
                }
                _ghosts.RemoveAt(i);
            }
        }
    }

    public void ClearLeaderboardGhosts()
    {
        RemoveGhost(GhostType.First);
        RemoveGhost(GhostType.Second);
        RemoveGhost(GhostType.Third);
    }

    public bool HasGhost(GhostType type)
    {
        return TryGetGhost(type, out _);
    }

    /// <summary>
    /// Linear scan over at most four ghosts. It returns the first ghost of the type.
    /// </summary>
    public bool TryGetGhost(GhostType type, out GhostRecording recording)
    {
        foreach (Ghost g in _ghosts)
        {
            if (g.Type == type)
            {
                recording = g.Recording;
                return true;
            }
        }
        recording = null;
        return false;
    }

    /// <summary>What gets sampled each frame: the timer, seconds since the run started.</summary>
    public float PlaybackTime => CurrentTime();

    // --------------------------------------------------------------- loading

    /// <summary>Loads the current level's saved ghost, when there is one, as the personal ghost.</summary>
    private void LoadPersonalGhost()
    {
        // Skipped entirely when the scene has no level entry or its ApiName is blank.
        LevelDataSystem levels = Singleton<APS>.instance.LevelDataSystem;
        LevelData level = levels.currentlyLoadedLevel;
        if (level == null || string.IsNullOrWhiteSpace(level.ApiName))
        {
            LogDebug("GhostReplayerTool: no current level (scene not in the APS level list, or empty ApiName), personal ghost not loaded.");
            return;
        }

        // The path is only used in the log messages.
        string path = LevelProgressStore.GetGhostPath(level.ApiName);

        if (!levels.Progress.TryLoadGhost(level.ApiName, out byte[] ghostData))
        {
            LogDebug("GhostReplayerTool: no personal ghost on disk for '" + level.ApiName + "' (" + path + ").");
            return;
        }

        // TryGetGhost fetches the decoded recording for the sample and segment stats. SetGhost has
        // already logged why a failure happened.
        if (SetGhost(GhostType.Personal, ghostData) && TryGetGhost(GhostType.Personal, out GhostRecording recording))
        {
            LogDebug($"GhostReplayerTool: personal ghost loaded for '{level.ApiName}' from {path}: {ghostData.Length} bytes, " +
                     $"{recording.SampleCount} samples, {recording.Segments.Count} segment(s), final time {TimeFormat.Format(recording.FinalTime)}.");
        }
        else
        {
            Debug.LogWarning($"GhostReplayerTool: a ghost file exists for '{level.ApiName}' ({path}, {ghostData.Length} bytes) " +
                             "but could not be played (see the warning above).", this);
        }
    }

    /// <summary>
    /// Ranks 1-3 from the global leaderboard. No answer is not an error. If the player is
    /// in the top 3, their own ghost is redundant: the online ones replace it.
    /// </summary>
    private IEnumerator DownloadTopGhosts()
    {
        LevelDataSystem levels = Singleton<APS>.instance.LevelDataSystem;
        LevelData level = levels.currentlyLoadedLevel;
        if (level == null || string.IsNullOrWhiteSpace(level.ApiName))
        {
            yield break;
        }

        // Never finished: no request.
        LevelSaveData save = levels.GetCurrentSave();
        // No request is made until the player has a best time on this level.
        if (save == null || !save.hasBestTime)
        {
            LogDebug("GhostReplayerTool: '" + level.ApiName + "' never finished, online ghosts not downloaded.");
            yield break;
        }

        TopGhostsResponse response = null;

        // A cache hit needs a response, the same level and an age under five minutes.
        if (_cachedTop != null && _cachedLevel == level.ApiName
            && Time.realtimeSinceStartup - _cachedAt < OnlineCacheSeconds)
        {
            // Cached: a controller restart does not redo the download.
            response = _cachedTop;
        }
        else
        {
            // The callback fills response. A null response or null entries ends the coroutine
            // without caching, so the next run asks again.
            yield return LeaderboardApi.FetchTopGhosts(level.ApiName, 3, r => response = r);

            if (response?.entries == null)
            {
                yield break;
            }

            _cachedLevel = level.ApiName;
            _cachedTop = response;
            _cachedAt = Time.realtimeSinceStartup;
        }

        // Null when no account is registered. Then playerIsTop stays false and the personal ghost
        // is kept.
        string connectedPlayer = GetConnectedPlayerName();
        bool playerIsTop = false;

        // Entry i keeps rank i + 1 even when earlier entries are null or have no ghost.
        for (int i = 0; i < response.entries.Length && i < 3; i++)
        {
            TopGhostEntry entry = response.entries[i];
            if (entry == null)
            {
                continue;
            }

            // Compared trimmed and case-insensitively against the trimmed username. An entry
            // without ghost data can still match.
            if (connectedPlayer != null && string.Equals(entry.player_name?.Trim(), connectedPlayer, System.StringComparison.OrdinalIgnoreCase))
            {
                playerIsTop = true;
            }

            byte[] ghostData = entry.DecodeGhost();
            if (ghostData == null)
            {
                LogDebug($"GhostReplayerTool: online #{i + 1} '{entry.player_name}' has no ghost.");
                continue;
            }

            SetLeaderboardGhost(i + 1, ghostData, entry.player_name);
        }

        // The personal ghost is dropped only if a rank 1 ghost exists. For example, when the
        // player is second and rank 1 failed to decode, the personal ghost stays.
        if (playerIsTop && HasGhost(GhostType.First))
        {
            RemoveGhost(GhostType.Personal);
            LogDebug("GhostReplayerTool: you are in the online top 3, personal ghost replaced by the online ones.");
        }

        LogDebug($"GhostReplayerTool: online ghosts loaded for '{level.ApiName}', {_ghosts.Count} ghost(s) in total.");
    }

    /// <summary>The account's player name, if one is connected: used to spot their own entry in the online top 3.</summary>
    private static string GetConnectedPlayerName()
    {
        OnlineProfile profile = Singleton<APS>.instance.GetTool<OnlineProfile>(true);
        // A profile without a registered user or without a username counts as not connected.
        if (profile == null || !profile.IsUserRegistred || string.IsNullOrWhiteSpace(profile.CurrentUsername))
        {
            return null;
        }
        return profile.CurrentUsername.Trim();
    }

    // --------------------------------------------------------------- update

    private float CurrentTime()
    {
        // Before the start this returns 0, so pre-start ghosts are sampled at time 0.
        if (!_started || _timer == null)
        {
            return 0.0f;
        }
        return _timer.ElapsedTime;
    }

    private void LateUpdate()
    {
        if (_ghosts.Count == 0)
        {
            return;
        }

        float t = CurrentTime();
        // Looked up once per frame and shared by every ghost.
        Camera cam = Camera.main;

        foreach (Ghost g in _ghosts)
        {
            UpdateGhost(g, t, cam);
        }
    }

    /// <summary>
    /// With hideAfterFinishDelay 1.5 and EndTime 42, the ghost stays visible while t is at most
    /// 43.5. A negative delay never hides it after the end.
    /// </summary>
    private void UpdateGhost(Ghost g, float t, Camera cam)
    {
        if (g.Visual == null)
        {
            return;
        }

        // Shown once the run has started (or before, if asked), until shortly after the ghost's finish.
        bool visible = _ghostsVisible && (_started || showBeforeStart)
            && (hideAfterFinishDelay < 0.0f || t <= g.Recording.EndTime + hideAfterFinishDelay);

        // Hidden ghosts are not sampled, so their pose and SegmentHint stay as they were.
        if (visible)
        {
            g.Recording.Sample(t, ref g.SegmentHint, smoothInterpolation, out Vector3 pos, out float yaw);
            g.Visual.SetPose(pos, yaw);

            if (cam != null && hideNearCameraDistance > 0.0f)
            {
                // Compares squared distances: with 1.2 m the threshold is 1.44. The pose is
                // already set, so the check uses this frame's Center.
                if ((g.Visual.Center - cam.transform.position).sqrMagnitude < hideNearCameraDistance * hideNearCameraDistance)
                {
                    visible = false;
                }
            }
        }

        // Called every frame with the final decision, so the ghost reappears as soon as the camera
        // moves away.
        g.Visual.SetVisible(visible);
    }
}
