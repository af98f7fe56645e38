using System.Collections.Generic;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;
using LorroRa.SceneManagement;

/// <summary>
/// Registry and per-level save state of the scene's <see cref="Collectible"/>s.
/// </summary>
public class CollectibleTool : MonoBehaviour, IAPSTool
{
    readonly List<Collectible> _registered = new List<Collectible>();
    readonly HashSet<string> _registeredIds = new HashSet<string>();

    LevelSaveData _saveData;
    bool _saveLoaded;

    /// <summary>Number of registered collectibles already in the save.</summary>
    int _savedCount;

    /// <summary>
    /// Ids of this run, collected but not saved yet.
    /// </summary>
    readonly List<string> _pending = new List<string>();

    /// <summary>Fired whenever TotalCount or CollectedCount changes, callers re-read them.</summary>
    public event System.Action OnCountChanged;

    /// <summary>Collectible objects present in the scene (registered ones).</summary>
    public int TotalCount => _registered.Count;

    /// <summary>Collected-and-saved plus collected-but-not-saved yet: the picked objects of the run.</summary>
    public int CollectedCount => _savedCount + _pending.Count;

    /// <summary>Ids of the pending (collected, not saved yet) collectibles of this run.</summary>
    public IReadOnlyList<string> PendingIds => _pending;

    /// <summary>
    /// Loaded once, on first access. A null save is cached too and is not fetched again.
    /// </summary>
    LevelSaveData SaveData
    {
        get
        {
            if (!_saveLoaded)
            {
                _saveLoaded = true;
                _saveData = APS.instance.LevelDataSystem.GetCurrentSave();
            }

            return _saveData;
        }
    }

    void Awake()
    {
        APS.instance.RegisterTool(this);
    }

    void OnDestroy()
    {
        if (APS.isActive) APS.instance.RemoveTool(this);
    }

    /// <summary>Gives a collectible its GameObject name as save id, keyed by the UNIQUE scene object name.</summary>
    public static string GetId(Collectible collectible)
    {
        // Renaming a collectible's GameObject makes its previous save entry no longer match it.
        return collectible.name;
    }

    /// <summary>Called by Collectible at start, registration is what TotalCount is counted from.</summary>
    public void Register(Collectible collectible)
    {
        // The same object registering twice is ignored. Two objects with the same name are both
        // counted but share one id.
        if (collectible == null || _registered.Contains(collectible)) return;

        string id = GetId(collectible);
        if (!_registeredIds.Add(id)) Debug.LogError(
                $"CollectibleTool: two collectibles are named '{id}', they share the same save slot. Rename one.",
                collectible);

        _registered.Add(collectible);
        // _savedCount is only updated here, at registration. Ids saved later are not moved out of
        // _pending by this class.
        if (IsSaved(collectible)) _savedCount++;
        OnCountChanged?.Invoke();
    }

    /// <summary>True when this collectible's GameObject name is in the current level save.</summary>
    public bool IsSaved(Collectible collectible)
    {
        return collectible != null && SaveData != null && SaveData.HasCollected(GetId(collectible));
    }

    /// <summary>
    /// Marks a collectible as taken this run: it counts in <see cref="CollectedCount"/> right away
    /// and stays in <see cref="PendingIds"/> until it is saved.
    /// </summary>
    public void Collect(Collectible collectible)
    {
        if (collectible == null) return;

        string id = GetId(collectible);
        // Saved or already pending ids are skipped, so one id is counted once. With two objects
        // sharing a name, collecting the second adds nothing.
        if (IsSaved(collectible) || _pending.Contains(id)) return;

        _pending.Add(id);
        OnCountChanged?.Invoke();
    }
}
