using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Keeps the order of the stunt zone's checkpoints, enforces it and exposes the progress.
/// The checkpoints themselves (areas, colors, respawn points) are <see cref="Checkpoint"/> components.
/// The order is set in the Inspector.
/// </summary>
public class CheckpointTool : MonoBehaviour, IAPSTool
{
    [Tooltip("Checkpoints in the order the player must reach them.")]
    [SerializeField] List<Checkpoint> checkpoints = new List<Checkpoint>();

    /// <summary>
    /// Stays in 0..checkpoints.Count. Indices below it are Reached, the index equal to it is Next,
    /// and the rest are Locked.
    /// </summary>
    int _reachedCount;

    /// <summary>Fired after every checkpoint reached.</summary>
    public event Action OnProgressChanged;

    /// <summary>Fired once, when the last checkpoint is reached.</summary>
    public event Action OnAllCheckpointsReached;

    public int ReachedCount => _reachedCount;
    public int TotalCount => checkpoints.Count;

    /// <summary>
    /// With an empty list this is true from the start, so NextCheckpoint is null and no entry ever
    /// counts.
    /// </summary>
    public bool AllReached => _reachedCount >= checkpoints.Count;

    /// <summary>The "Next" checkpoint, or null when they are all reached.</summary>
    public Checkpoint NextCheckpoint => AllReached ? null : checkpoints[_reachedCount];

    /// <summary>The checkpoint before the current "Next" one, or null before the first.</summary>
    public Checkpoint LastReachedCheckpoint => _reachedCount <= 0 ? null : checkpoints[_reachedCount - 1];

    void Awake()
    {
        APS.instance.RegisterTool(this);
        // Nulls are removed in Awake, before Start calls Init and RefreshStates on every entry.
        ValidateList();
    }

    void Start()
    {
        for (int i = 0; i < checkpoints.Count; i++)
        {
            // Numbers shown on screen are 1-based and follow the list order.
            checkpoints[i].Init(this, i + 1);
        }

        RefreshStates();
    }

    void OnDestroy()
    {
        if (APS.isActive) APS.instance.RemoveTool(this);
    }

    /// <summary>Called when the player enters a checkpoint's trigger zone.</summary>
    public void TryReach(Checkpoint checkpoint)
    {
        // Only the Next checkpoint counts. Out-of-order entries are ignored, and once all are
        // reached NextCheckpoint is null and every entry is ignored.
        if (checkpoint != NextCheckpoint) return;

        _reachedCount++;
        RefreshStates();
        OnProgressChanged?.Invoke();

        // Fires only once: after this, NextCheckpoint is null and every later call returns early.
        if (AllReached) OnAllCheckpointsReached?.Invoke();
    }

    void RefreshStates()
    {
        for (int i = 0; i < checkpoints.Count; i++)
        {
            var state = i < _reachedCount ? Checkpoint.State.Reached
                      : i == _reachedCount ? Checkpoint.State.Next
                      : Checkpoint.State.Locked;

            checkpoints[i].SetState(state);
        }
    }

    void ValidateList()
    {
        if (checkpoints.RemoveAll(c => c == null) > 0)
            Debug.LogWarning($"{nameof(CheckpointTool)}: empty slots in the checkpoint list were ignored.", this);

        // Duplicates are only logged, not removed. Such a checkpoint gets Init twice, and in
        // RefreshStates the later index's state wins.
        if (checkpoints.Distinct().Count() != checkpoints.Count)
            Debug.LogError($"{nameof(CheckpointTool)}: the same checkpoint is in the list twice.", this);

        // A checkpoint left out of the list would never be reachable
        var all = FindObjectsByType<Checkpoint>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var c in all)
        {
            if (!checkpoints.Contains(c))
                Debug.LogWarning($"{nameof(CheckpointTool)}: '{c.name}' is in the scene but not in the list, it will be ignored.", c);
        }
    }
}
