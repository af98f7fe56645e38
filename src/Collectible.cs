using UnityEngine;
using LorroRa;

/// <summary>
/// Collectible whose state is recorded per level by <see cref="CollectibleTool"/>, keyed by the
/// object's UNIQUE name. Two collectibles sharing a name would share their state: <see cref="CollectibleTool"/> logs an error, rename one of them in the Inspector.
/// Setup: a trigger collider on the collectible's layer with PlayerTrigger.
/// </summary>
public class Collectible : PlayerTrigger
{
    CollectibleTool _tool;

    bool _isCollected;

    void Start()
    {
        _tool = APS.instance.GetTool<CollectibleTool>();
        if (_tool == null) return;

        _tool.Register(this);

        // Already saved collectibles are hidden but stay registered, so they still count in
        // TotalCount.
        if (_tool.IsSaved(this)) gameObject.SetActive(false);
    }

    protected override void OnPlayerEnter()
    {
        if (_isCollected || _tool == null) return;

        // The flag stops a second enter in the same frame from collecting twice.
        _isCollected = true;
        _tool.Collect(this);
        gameObject.SetActive(false);
    }
}
