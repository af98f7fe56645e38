using UnityEngine;
using LorroRa;

/// <summary>
/// Collectible that adds time to <see cref="TimerTool"/>'s bonus. Setup: a trigger collider on the
/// clock's layer with PlayerTrigger, destroyed on collection.
/// </summary>
public class Clock : PlayerTrigger
{
    [SerializeField] float bonusSeconds = 3f;

    TimerTool _timer;

    bool _isCollected;

    void Start()
    {
        _timer = APS.instance.GetTool<TimerTool>();
    }

    protected override void OnPlayerEnter()
    {
        // Without a TimerTool the clock stays in place and can be entered again.
        if (_isCollected || _timer == null) return;

        // Set before Destroy, because the object lives until the end of the frame and could
        // trigger again.
        _isCollected = true;
        _timer.AddClockBonus(bonusSeconds);

        Destroy(gameObject);
    }
}
