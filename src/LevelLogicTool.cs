/*
 * Runs a level from start to finish by tying together the player, the timer, the checkpoints and
 * the level data system. Awake registers the tool. Start fetches the timer, checkpoint and
 * collectible tools and subscribes to the checkpoint events: every progress change stores the
 * player's facing, and reaching all checkpoints finishes the level. ReferencePlayer must supply a
 * player with a ParkourController, or every respawn restarts the level. Once FinishLevel sets
 * _isFinished, further start, respawn and finish calls do nothing.
 */
using System;
using System.Collections.Generic;
using Welradex;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;
using LorroRa.SceneManagement;

public class LevelLogicTool : MonoBehaviour, IAPSTool
{
    private Transform        _player;
    private ParkourController _motor;
    private TimerTool         _timer;
    private CheckpointTool    _checkpoints;
    private CollectibleTool   _collectibles;

    /// <summary>
    /// Set only in FinishLevel and never cleared in this class.
    /// </summary>
    private bool  _isFinished;
    /// <summary>
    /// The facing stored at the last checkpoint progress change. Both values stay 0 until the first
    /// change.
    /// </summary>
    private float _respawnYaw;
    private float _respawnPitch;

    public event Action        OnLevelStarted;
    public event Action<float> OnLevelFinished;
    public event Action        OnPlayerRespawned;

    public Transform Player => _player;
    public bool IsFinished => _isFinished;

    private void Awake()
    {
        APS.instance.RegisterTool(this, false);

        // Logs an error when no level is loaded and none matches this scene.
        var levels = APS.instance.LevelDataSystem;
        if (levels.currentlyLoadedLevel == null && !levels.TryFindLevel(gameObject.scene))
            Debug.LogError("Scene level not in APS scene list! Things may break after level end!", this);
    }

    private void Start()
    {
        _timer       = APS.instance.GetTool<TimerTool>();
        _checkpoints = APS.instance.GetTool<CheckpointTool>();
        _collectibles = APS.instance.GetTool<CollectibleTool>(true);

        if (_checkpoints != null)
        {
            _checkpoints.OnProgressChanged += SaveRespawnFacing;
            _checkpoints.OnAllCheckpointsReached += FinishLevel;

            // With zero checkpoints, OnAllCheckpointsReached is presumably never raised, so only
            // DebugFinishLevel can end the run.
            if (_checkpoints.TotalCount == 0)
                Debug.LogWarning("LevelLogicTool: CheckpointTool has no checkpoints, the level can never be finished.", _checkpoints);
        }
    }

    private void OnDestroy()
    {
        if (_checkpoints != null)
        {
            _checkpoints.OnProgressChanged -= SaveRespawnFacing;
            _checkpoints.OnAllCheckpointsReached -= FinishLevel;
        }

        // RemoveTool is called only while APS.isActive reports true.
        if (APS.isActive)
            APS.instance.RemoveTool(this);
    }

    public void ReferencePlayer(Transform player)
    {
        _player = player;
        // A null player also clears the motor, so the next respawn restarts the level.
        _motor  = player != null ? player.GetComponent<ParkourController>() : null;

        if (player != null && _motor == null)
            Debug.LogError("LevelLogicTool: the referenced player has no ParkourController, respawn will restart the level.", player);
    }

    public void StartLevel()
    {
        // Repeated calls, for example from several start triggers, do nothing while the timer runs
        // or after the finish.
        if (_isFinished || _timer.IsRunning)
            return;

        _timer.StartTimer();
        OnLevelStarted?.Invoke();
    }

    /// <summary>Teleports the player back to the last reached checkpoint, or restarts the level when there is none.</summary>
    public void RespawnPlayer()
    {
        if (_isFinished)
            return;

        var checkpoint = _checkpoints != null ? _checkpoints.LastReachedCheckpoint : null;
        // Without a reached checkpoint or a motor to move, the whole level restarts instead of
        // teleporting.
        if (checkpoint == null || _motor == null)
        {
            APS.instance.LevelDataSystem.RestartLevel();
            return;
        }

        // The facing restored here is the one stored at checkpoint progress, not the current view.
        _motor.Teleport(checkpoint.RespawnPoint.position, _respawnYaw, _respawnPitch);
        OnPlayerRespawned?.Invoke();
    }

    /// <summary>Captured on every checkpoint progress change.</summary>
    private void SaveRespawnFacing()
    {
        if (_motor == null)
            return;

        _respawnYaw   = _motor.transform.eulerAngles.y;
        _respawnPitch = _motor.Look.Pitch;
    }

    [ContextMenu("Debug: Finish Level Now")]
    public void DebugFinishLevel()
    {
        if (!Application.isPlaying)
        {
            Debug.LogWarning("Can only be run while the game is playing!");
            return;
        }

        FinishLevel();
    }

    [ContextMenu("Debug: Respawn Now")]
    public void DebugRespawn()
    {
        if (!Application.isPlaying)
        {
            Debug.LogWarning("Can only be run while the game is playing!");
            return;
        }

        RespawnPlayer();
    }

    private void FinishLevel()
    {
        // Guards against a second finish, for example from the event plus the debug menu.
        if (_isFinished)
            return;

        _isFinished = true;
        // The timer stops before its values are read, so the run holds final numbers. FinalTime is
        // CurrentTime, which already includes the clock bonus. GhostData is null when no recorder
        // tool exists.
        _timer.StopTimer();

        // Timer counters, collected items and the recorded ghost (if any).
        var run = new LevelRun
        {
            FinalTime = _timer.CurrentTime,
            ElapsedTime = _timer.ElapsedTime,
            ClocksCollected = _timer.ClocksCollected,
            ClockBonusSeconds = _timer.BonusTime,
            CollectedIds = _collectibles != null
                ? new List<string>(_collectibles.PendingIds)
                : new List<string>(),
            CollectiblesInLevel = _collectibles != null ? _collectibles.TotalCount : 0,
            GhostData = APS.instance.GetTool<GhostRecorderTool>(true)?.StopAndGetBytes()
        };

        // Listeners hear about the finish before the run is handed to the level data system.
        OnLevelFinished?.Invoke(run.FinalTime);
        APS.instance.LevelDataSystem.FinishLevel(run);
    }
}
