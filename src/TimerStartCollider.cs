using Welradex;
using UnityEngine;
using LorroRa;

/// <summary>
/// Alternative to <see cref="StartLine"/>: starts the timer when the player leaves the collider.
/// </summary>
public class TimerStartCollider : MonoBehaviour
{
    private LevelLogicTool _levelLogicTool;
    private TimerTool _timer;

    private void Start()
    {
        _timer = APS.instance.GetTool<TimerTool>();
        _levelLogicTool = APS.instance.GetTool<LevelLogicTool>();
    }

    private void OnTriggerExit(Collider other)
    {
        // Player stays null until ReferencePlayer has been called.
        if (_levelLogicTool.Player == null || _timer == null)
        {
            return;
        }

        var player = _levelLogicTool.Player;
        // Colliders on child objects of the player also count.
        if (other.gameObject == player.gameObject || other.transform.IsChildOf(player.transform))
        {
            // This calls the timer directly, bypassing StartLevel, so OnLevelStarted is not raised
            // from here.
            _timer.StartTimer();
        }
    }
}
