/*
 * Collects move, jump, look and grapple input from Input System actions and hands it to the
 * controller once per frame. Action callbacks write raw values into private fields as events
 * arrive, and Read() copies them into the public properties, consuming the one-shot pressed flags.
 * OnEnable subscribes the callbacks and enables only actions that were still disabled, remembering
 * which ones so that OnDisable turns off only those and clears every value. Look is polled inside
 * Read instead of by callback, and the mouse is used when no look action resolves.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Reads the player's move, jump, look and grapple actions from the Input System.
///
/// Move and the buttons arrive through action callbacks. Read() latches them once
/// per frame for the controller. Actions that are not enabled yet are enabled here,
/// and disabled again when this component is disabled.
/// If no look action is assigned, the mouse delta is read directly.
/// </summary>
[RequireComponent(typeof(ParkourController))]
[DisallowMultipleComponent]
public class ParkourInput : MonoBehaviour
{
    [Header("Actions")]
    [Tooltip("Vector2 action (WASD / left stick).")]
    [SerializeField] private InputActionReference moveAction;
    [Tooltip("Button action. Held, not pressed: holding jump keeps auto-jumping when valid.")]
    [SerializeField] private InputActionReference jumpAction;
    [Tooltip("Optional Vector2 action (mouse delta). If empty, the mouse is read directly.")]
    [SerializeField] private InputActionReference lookAction;

    [Header("Grapple Actions")]
    [Tooltip("Button action (left click). Press = throw a new hook, hold = reel in.")]
    [SerializeField] private InputActionReference grappleAction;
    [Tooltip("Button action (right click). Press = release the hook.")]
    [SerializeField] private InputActionReference releaseAction;

    [Header("Look")]
    [Tooltip("Mouse delta is in pixels. 0.1 matches the old Input Manager 'Mouse X / Mouse Y' axes, so your sensitivity stays the same.")]
    [SerializeField] private float lookScale = 0.1f;

    /// <summary>
    /// Raw values written by the callbacks between frames. Read copies them into the public
    /// properties.
    /// </summary>
    private Vector2 moveValue;
    private bool jumpValue;
    private bool grappleHeldValue;
    /// <summary>
    /// A pending flag stays true until the next Read, so a press that arrives and is released
    /// between two Reads is still reported once.
    /// </summary>
    private bool grapplePressedPending;
    private bool releasePressedPending;

    // Actions this component enabled itself, so it only disables those again.
    private bool enabledMove;
    private bool enabledJump;
    private bool enabledLook;
    private bool enabledGrapple;
    private bool enabledRelease;

    public Vector2 Move { get; private set; }
    public bool JumpHeld { get; private set; }
    public Vector2 LookDelta { get; private set; }

    public bool GrapplePressed { get; private set; }
    public bool GrappleHeld { get; private set; }
    public bool ReleasePressed { get; private set; }

    private void OnEnable()
    {
        // OnMove handles both performed and canceled, so the value read on cancel also overwrites
        // moveValue. Without the canceled subscription, the last non-zero move could stick.
        if (!Bind(moveAction, OnMove, OnMove))
            Debug.LogWarning(name + ": ParkourInput has no Move action assigned.", this);
        if (!Bind(jumpAction, OnJumpPressed, OnJumpReleased))
            Debug.LogWarning(name + ": ParkourInput has no Jump action assigned.", this);

        // Grapple and release are optional, so their Bind results are ignored and no warning is
        // logged.
        Bind(grappleAction, OnGrapplePressed, OnGrappleReleased);
        Bind(releaseAction, OnReleasePressed, null);

        // Enabling happens after binding. Each flag records whether this component did the
        // enabling.
        enabledMove = EnableIfNeeded(moveAction);
        enabledJump = EnableIfNeeded(jumpAction);
        enabledLook = EnableIfNeeded(lookAction);
        enabledGrapple = EnableIfNeeded(grappleAction);
        enabledRelease = EnableIfNeeded(releaseAction);

        // Checked after enabling, because WarnIfUnbound only warns for enabled actions that
        // resolved no controls.
        WarnIfUnbound(moveAction, "Move");
        WarnIfUnbound(jumpAction, "Jump");
        WarnIfUnbound(grappleAction, "Grapple");
        WarnIfUnbound(releaseAction, "Release");
    }

    private void OnDisable()
    {
        Unbind(moveAction, OnMove, OnMove);
        Unbind(jumpAction, OnJumpPressed, OnJumpReleased);
        Unbind(grappleAction, OnGrapplePressed, OnGrappleReleased);
        Unbind(releaseAction, OnReleasePressed, null);

        // An action that was already enabled elsewhere has a false flag and is left enabled for
        // its other users.
        if (enabledMove) moveAction.action.Disable();
        if (enabledJump) jumpAction.action.Disable();
        if (enabledLook) lookAction.action.Disable();
        if (enabledGrapple) grappleAction.action.Disable();
        if (enabledRelease) releaseAction.action.Disable();

        enabledMove = enabledJump = enabledLook = enabledGrapple = enabledRelease = false;

        // Clearing both raw and latched values keeps a held button or move from persisting when
        // the component is re-enabled.
        moveValue = Vector2.zero;
        jumpValue = grappleHeldValue = grapplePressedPending = releasePressedPending = false;

        Move = Vector2.zero;
        JumpHeld = GrappleHeld = GrapplePressed = ReleasePressed = false;
        LookDelta = Vector2.zero;
    }

    private void OnMove(InputAction.CallbackContext context)
    {
        moveValue = context.ReadValue<Vector2>();
    }

    private void OnJumpPressed(InputAction.CallbackContext context)
    {
        jumpValue = true;
    }

    private void OnJumpReleased(InputAction.CallbackContext context)
    {
        jumpValue = false;
    }

    private void OnGrapplePressed(InputAction.CallbackContext context)
    {
        grapplePressedPending = true;
        grappleHeldValue = true;
    }

    private void OnGrappleReleased(InputAction.CallbackContext context)
    {
        grappleHeldValue = false;
    }

    private void OnReleasePressed(InputAction.CallbackContext context)
    {
        releasePressedPending = true;
    }

    /// <summary>Latches this frame's input. Pressed flags are consumed here.</summary>
    public void Read()
    {
        // ClampMagnitude keeps diagonals from being faster. For example, (1,1) has magnitude 1.41
        // and becomes about (0.71,0.71).
        Move = Vector2.ClampMagnitude(moveValue, 1f);
        JumpHeld = jumpValue;

        // Copy, then clear: GrapplePressed is true only for the one Read that follows the press.
        GrapplePressed = grapplePressedPending;
        grapplePressedPending = false;
        GrappleHeld = grappleHeldValue;

        ReleasePressed = releasePressedPending;
        releasePressedPending = false;

        Vector2 look;
        // Look is read directly each frame rather than through a callback. With no action and no
        // mouse, it falls back to zero.
        if (lookAction != null && lookAction.action != null)
            look = lookAction.action.ReadValue<Vector2>();
        else
            look = Mouse.current != null ? Mouse.current.delta.ReadValue() : Vector2.zero;

        // For example, a 50 pixel mouse delta with lookScale 0.1 becomes 5.
        LookDelta = look * lookScale;
    }

    /// <summary>True when a grapple action is assigned.</summary>
    public bool HasGrappleActions => grappleAction != null && grappleAction.action != null;

    private static bool Bind(InputActionReference reference,
        System.Action<InputAction.CallbackContext> onPerformed,
        System.Action<InputAction.CallbackContext> onCanceled)
    {
        // Returns false for a missing reference or an unresolved action. OnEnable turns this into
        // a warning for Move and Jump.
        if (reference == null || reference.action == null) return false;

        // Null handlers are skipped, so Release subscribes only to performed.
        if (onPerformed != null) reference.action.performed += onPerformed;
        if (onCanceled != null) reference.action.canceled += onCanceled;
        return true;
    }

    private static void Unbind(InputActionReference reference,
        System.Action<InputAction.CallbackContext> onPerformed,
        System.Action<InputAction.CallbackContext> onCanceled)
    {
        if (reference == null || reference.action == null) return;

        // These must be the same handlers that Bind added, so the delegates match and are removed.
        if (onPerformed != null) reference.action.performed -= onPerformed;
        if (onCanceled != null) reference.action.canceled -= onCanceled;
    }

    /// <summary>Enables the action unless something else already did. Returns true if enabled here.</summary>
    private static bool EnableIfNeeded(InputActionReference reference)
    {
        // Returns false without touching an action that is already enabled, so OnDisable will not
        // disable it.
        if (reference == null || reference.action == null || reference.action.enabled) return false;

        reference.action.Enable();
        return true;
    }

    private void WarnIfUnbound(InputActionReference reference, string label)
    {
        if (reference == null || reference.action == null) return;

        InputAction action = reference.action;
        // A control count of zero on an enabled action means none of its bindings resolved to a
        // device control.
        if (action.enabled && action.controls.Count == 0)
        {
            Debug.LogWarning(name + ": the " + label + " action '" + action.actionMap?.name + "/" + action.name +
                             "' is enabled but bound to no device control. Check its bindings and control scheme" +
                             " (or the devices paired by a PlayerInput component).", this);
        }
    }

    public void DrawDebugGUI(GUIStyle style)
    {
        GUILayout.Label("--- INPUT DEBUG ---", style);
        GUILayout.Label("Move: " + Move + "   " + Describe(moveAction), style);
        GUILayout.Label("Jump: " + JumpHeld + "   " + Describe(jumpAction), style);
        GUILayout.Label("Grapple: " + GrappleHeld + "   " + Describe(grappleAction), style);
        GUILayout.Label("Release: " + Describe(releaseAction), style);
    }

    /// <summary>
    /// The two early returns tell apart a reference that was never assigned from one whose action
    /// cannot be resolved.
    /// </summary>
    private static string Describe(InputActionReference reference)
    {
        if (reference == null) return "[not assigned]";

        InputAction action = reference.action;
        if (action == null) return "[reference broken]";

        return string.Format("[{0}/{1} enabled:{2} controls:{3}]",
            action.actionMap?.name, action.name, action.enabled, action.controls.Count);
    }
}
