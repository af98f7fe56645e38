/*
 * Keeps a requested cursor-lock state in IsCursorLocked and applies it to Unity's Cursor, hiding
 * the cursor when locked. SetCursorLock applies an unlock at once, but when the cursor is not
 * already locked it defers locking to the end of the frame while the component is active.
 * ApplyCursorState is the only writer of the cursor state, and regaining focus reapplies the
 * request unless a deferred lock is pending.
 */
using System.Collections;
using UnityEngine;
using LorroRa.Scripts.Utilities;

public class MouseLockTool : MonoBehaviour, IAPSTool {
    /// <summary>
    /// Pending end-of-frame lock, or null; OnApplicationFocus skips reapplying while it is set.
    /// </summary>
    private Coroutine _lockCoroutine;

    public event System.Action OnCursorLockStateChanged;
    public bool IsCursorLocked {
        get;
        private set;
    }

    public bool IsCursorActuallyLocked => Cursor.lockState == CursorLockMode.Locked;

    void Awake() {
        IsCursorLocked = IsCursorActuallyLocked;
    }

    public void SetCursorLock(bool useLock) {
        CancelPendingLock();

        IsCursorLocked = useLock;

        if (!useLock) {
            ApplyCursorState(false);
            return;
        }

        if (IsCursorActuallyLocked) {
            ApplyCursorState(true);
            return;
        }

        // StartCoroutine needs an active, enabled component, so otherwise the lock is applied
        // immediately.
        if (isActiveAndEnabled) {
            _lockCoroutine = StartCoroutine(ApplyLockNextFrame());
        }
        else {
            ApplyCursorState(true);
        }
    }

    private IEnumerator ApplyLockNextFrame() {
        yield return new WaitForEndOfFrame();
        _lockCoroutine = null;

        if (IsCursorLocked) {
            ApplyCursorState(true);
        }
    }

    private void ApplyCursorState(bool locked) {
        var targetState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        // Fires only on a real change: when the cursor is already Locked and hidden, both sides
        // are false and no event is raised.
        var dispatchEvent = Cursor.lockState != targetState || Cursor.visible == locked;

        Cursor.lockState = targetState;
        Cursor.visible = !locked;

        if (dispatchEvent)
            OnCursorLockStateChanged?.Invoke();
    }

    private void CancelPendingLock() {
        if (_lockCoroutine != null) {
            StopCoroutine(_lockCoroutine);
            _lockCoroutine = null;
        }
    }

    private void OnDisable() {
        // Disabling stops this component's coroutines, so a pending lock is applied here instead
        // of being dropped.
        if (_lockCoroutine != null) {
            _lockCoroutine = null;

            if (IsCursorLocked) {
                ApplyCursorState(true);
            }
        }
    }

    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus && _lockCoroutine == null) {
            ApplyCursorState(IsCursorLocked);
        }
    }

    [ContextMenu("Editor inverse cursor lock")]
    public void InverseLock() => SetCursorLock(!IsCursorLocked);
}
