/*
 * A stopwatch registered as an APS tool. Update adds frame time only while the timer runs.
 * StartTimer resets the elapsed time but keeps the bonus and clock count, which only ResetTimer
 * clears. AddClockBonus works whether or not the timer runs. CurrentTime can therefore go negative
 * when the bonus exceeds the elapsed time.
 */
using System;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Counts the time of a run. Clocks add bonus seconds instead of a fixed score,
/// so <see cref="CurrentTime"/> is the authoritative finish time.
/// </summary>
public class TimerTool : MonoBehaviour, IAPSTool
{
    public event Action OnTimerStarted;
    public event Action OnTimerStopped;
    public event Action OnClockCollected;

    private float _elapsedTime;
    private float _bonusTime;
    private int _clocksCollected;
    private bool _isRunning;

    public bool IsRunning => _isRunning;
    public float ElapsedTime => _elapsedTime;
    public float BonusTime => _bonusTime;
    public int ClocksCollected => _clocksCollected;

    /// <summary>Raw stopwatch time minus the bonus earned by clocks.</summary>
    public float CurrentTime => _elapsedTime - _bonusTime;

    private void Awake()
    {
        APS.instance.RegisterTool(this, false);
    }

    private void OnDestroy()
    {
        if (APS.isActive)
            APS.instance.RemoveTool(this);
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so a time scale of 0 also freezes the timer.
        if (_isRunning)
            _elapsedTime += Time.deltaTime;
    }

    [ContextMenu("Start Timer")]
    public void StartTimer()
    {
        // A second start does not restart the count.
        if (_isRunning)
            return;

        _elapsedTime = 0f;
        _isRunning = true;
        OnTimerStarted?.Invoke();
    }

    [ContextMenu("Stop Timer")]
    public void StopTimer()
    {
        if (!_isRunning)
            return;

        _isRunning = false;
        Debug.Log($"Timer stopped: {_elapsedTime:0.00}s - {_bonusTime:0.00}s bonus ({_clocksCollected} clocks) = {CurrentTime:0.00}s");
        OnTimerStopped?.Invoke();
    }

    public void AddClockBonus(float seconds)
    {
        _clocksCollected++;
        // Example: 30 s elapsed with two 5 s clocks gives a CurrentTime of 20 s.
        _bonusTime += seconds;
        OnClockCollected?.Invoke();
    }

    public void ResetTimer()
    {
        // Clears the counters without raising OnTimerStopped.
        _isRunning = false;
        _elapsedTime = 0f;
        _bonusTime = 0f;
        _clocksCollected = 0;
    }
}
