/*
 * Batches PlayerPrefs writes: each SetDirty pushes the save deadline 0.36 s past the latest call,
 * and only the first call of a burst waits, polling every 100 ms. SaveInstantly then writes to
 * disk once and clears both flags.
 */
using System.Threading.Tasks;
using UnityEngine;

public static class Prefs {
    private static bool _isDirty = false;
    private static bool _isWaitingToSave = false;
    private static float _targetSaveTime;
    private const float SaveDelaySeconds = 0.36f;

    /// <summary>
    /// Clears the flags at play start, since static fields can carry over between editor play
    /// sessions when domain reload is off.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStatics() {
        _isDirty = false;
        _isWaitingToSave = false;
    }

    public static async void SetDirty() {
        _isDirty = true;
        _targetSaveTime = Time.unscaledTime + SaveDelaySeconds;

        if (_isWaitingToSave) return;

        _isWaitingToSave = true;

        // Calls at 0 s and 0.2 s give a single save once unscaledTime passes 0.56 s.
        while (Time.unscaledTime < _targetSaveTime) {
            await Task.Delay(100);
        }

        SaveInstantly();
    }

    public static void SaveInstantly() {
        if (!_isDirty) return;

        PlayerPrefs.Save();
        _isDirty = false;
        _isWaitingToSave = false;
        Debug.Log("PlayerPrefs batched and saved to disk.");
    }
}
