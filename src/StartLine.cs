using Welradex;
using UnityEngine;
using LorroRa;

/// <summary>
/// Starts the level when the player leaves it, then deactivates itself.
/// </summary>
public class StartLine : PlayerTrigger
{
    private LevelLogicTool _level;

    private void Start()
    {
        _level = APS.instance.GetTool<LevelLogicTool>();
    }

    /// <summary>
    /// Starting on exit means standing in the start zone never starts the clock. Deactivating makes
    /// the line fire once.
    /// </summary>
    protected override void OnPlayerExit()
    {
        if (_level != null)
        {
            _level.StartLevel();
        }
        gameObject.SetActive(false);
    }
}
