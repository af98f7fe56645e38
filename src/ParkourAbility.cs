using UnityEngine;

/// <summary>
/// Base of the movement ability state machine. Concrete abilities live in their own
/// components on the same GameObject as the ParkourController.
///
/// Adding a new movement type:
///    1. Subclass this, set State and Priority, implement WantsControl() and Tick().
///    2. Add the component to the player.
/// </summary>
[RequireComponent(typeof(ParkourController))]
public abstract class ParkourAbility : MonoBehaviour
{
    public abstract ParkourController.PlayerState State { get; }
    public abstract int Priority { get; }
    /// <summary>
    /// Set in Awake. A subclass that overrides Awake must call base.Awake, or Motor, Inputs and
    /// Walls stay null.
    /// </summary>
    protected ParkourController Motor { get; private set; }
    protected ParkourInput Inputs => Motor.Inputs;
    protected ParkourWallSensor Walls => Motor.Walls;

    /// <summary>True while this ability is the manager's active one.</summary>
    public bool IsActive => Motor != null && Motor.ActiveAbility == this;

    /// <summary>
    /// Virtual to change in case of need.
    /// </summary>
    protected virtual void Awake()
    {
        Motor = GetComponent<ParkourController>();
    }

    public virtual void PreUpdate(float dt) { }

    /// <summary>
    /// Return true when the current ability wants control.
    /// </summary>
    public abstract bool WantsControl();

    public virtual void OnEnter(ParkourAbility previous) { }

    public virtual void OnExit() { }

    /// <summary>
    /// Changes to velocity here carry into the same frame's Tick.
    /// </summary>
    public virtual void HandleInput(ref Vector3 velocity) { }

    public abstract void Tick(ref Vector3 velocity, float dt);

    public virtual void DrawDebugGUI(GUIStyle style) { }
}
