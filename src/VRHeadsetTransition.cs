using System;
using System.Collections;
using UnityEngine;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Plays the transition of putting the headset on, then hands over to the caller (a level
/// button loads its level once the headset is on). One transition at a time.
/// </summary>
public class VRHeadsetTransition : MonoBehaviour, IAPSTool
{
    [Tooltip("Seconds the transition lasts before the callback runs.")]
    [SerializeField] private float duration = 0.5f;

    private bool _inProgress;

    /// <summary>
    /// Starts the transition and calls onDone when it ends. Returns false, and does nothing,
    /// while a transition is under way.
    /// </summary>
    public bool PutOn(Action onDone)
    {
        if (_inProgress)
        {
            return false;
        }
        _inProgress = true;
        StartCoroutine(PutOnRoutine(onDone));
        return true;
    }

    private IEnumerator PutOnRoutine(Action onDone)
    {
        yield return new WaitForSecondsRealtime(duration);
        _inProgress = false;
        onDone?.Invoke();
    }
}
