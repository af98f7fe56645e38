using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Runs every ParkourAbility on this object against one CharacterController. Each frame it reads
/// input, lets the abilities look at the frame, picks the winner and calls Move once.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[DisallowMultipleComponent]
public class ParkourController : MonoBehaviour
{
    /// <summary>
    /// Each ability reports one of these through State. currentState follows the active ability,
    /// and reads Airborne when no ability is active.
    /// </summary>
    public enum PlayerState
    {
        Grounded,
        Airborne,
        Climbing,
        WallRiding,
        LedgeGrabbing,
        Grappling
    }

    [Header("Current State")]
    public PlayerState currentState;

    [Header("Physics")]
    public float gravity = -40f;
    [Tooltip("Layers the player can wall ride on (and later grapple to). Any collider works, including MeshColliders on imported models. Exclude the player's own layer.")]
    [FormerlySerializedAs("wallLayer")] public LayerMask environmentLayers = ~0;

    [Header("Directional Modifiers")]
    [Range(0.1f, 1f)] public float strafeSpeedMultiplier = 0.75f;
    [Range(0.1f, 1f)] public float backwardSpeedMultiplier = 0.5f;

    [Header("References")]
    public Transform playerCamera;

    private CharacterController controller;
    private ParkourInput inputs;
    private ParkourLook look;
    private ParkourWallSensor walls;

    // Every ParkourAbility on the same object, cached once at Awake, sorted by
    // priority. New abilities only need to be added to the prefab: no edit in
    // this file.
    private System.Collections.Generic.List<ParkourAbility> abilities = new System.Collections.Generic.List<ParkourAbility>();
    private ParkourAbility activeAbility;

    private Vector3 velocity;

    // Extra displacement requested for this frame by any system. Consumed by
    // the next CharacterController.Move call, so velocity stays the single
    // source of truth for every ability.
    private Vector3 frameVelocity;

    // One-time warning when no ability wants control (a misconfigured prefab):
    // the player is left with its velocity and no gravity, an easy state to miss.
    private bool warnedNoAbility;

    public event System.Action OnJumped;
    public event System.Action OnWallJumped;
    public event System.Action<float> OnLanded;
    public event System.Action<PlayerState, PlayerState> OnStateChanged;
    public event System.Action OnTeleported;

    public CharacterController Controller => controller;
    public ParkourInput Inputs => inputs;
    public ParkourLook Look => look;
    public ParkourWallSensor Walls => walls;
    public ParkourAbility ActiveAbility => activeAbility;

    public System.Collections.Generic.IReadOnlyList<ParkourAbility> Abilities => abilities;

    public Vector3 Velocity
    {
        get => velocity;
        set => velocity = value;
    }

    /// <summary>
    /// Vertical speed is ignored, so a velocity of (3, -10, 4) gives 5.
    /// </summary>
    public float HorizontalSpeed => new Vector2(velocity.x, velocity.z).magnitude;

    public bool IsGrounded => controller.isGrounded;

    // Center of the collider in world space (the player's center of mass).
    public Vector3 Center => transform.TransformPoint(controller.center);

    private void Awake()
    {
        controller = GetComponent<CharacterController>();
        AddMissingComponents(isRuntime: true);

        inputs = GetComponent<ParkourInput>();
        look = GetComponent<ParkourLook>();
        walls = GetComponent<ParkourWallSensor>();

        // The highest Priority comes first. OrderByDescending is a stable sort, so equal
        // priorities keep their GetComponents order, and that order decides ties in SelectAbility.
        abilities = GetComponents<ParkourAbility>().OrderByDescending(a => a.Priority).ToList();

        // The starting ability is the first one whose State matches the serialized currentState.
        // If none matches, activeAbility stays null until the first switch.
        foreach (ParkourAbility ability in abilities)
        {
            if (ability.State != currentState) continue;
            activeAbility = ability;
            break;
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        PlayerState previousState = currentState;
        // Cleared before any ability runs, so AddFrameVelocity requests last for one frame only.
        frameVelocity = Vector3.zero;

        // 1. Sample every input once per frame
        inputs.Read();
        look.Tick();
        walls.Tick();

        // 2. Let every enabled ability inspect the frame
        foreach (ParkourAbility ability in abilities)
        {
            // Disabled abilities neither inspect the frame nor compete for control.
            if (!ability.isActiveAndEnabled) continue;
            ability.PreUpdate(deltaTime);
        }

        // 3. The active ability runs its internal logic on the frame's velocity
        if (activeAbility != null && activeAbility.isActiveAndEnabled)
            activeAbility.HandleInput(ref velocity);

        // 4. Switch between abilities
        SwitchTo(SelectAbility());

        // 5. Notify listeners AFTER the switch, so they read the settled state.
        if (currentState != previousState) OnStateChanged?.Invoke(previousState, currentState);

        // 6. Apply the motion to the character controller
        if (activeAbility != null)
            activeAbility.Tick(ref velocity, deltaTime);

        // frameVelocity is added to this move but never stored into velocity, so it cannot build
        // up across frames.
        controller.Move((velocity + frameVelocity) * deltaTime);
    }

    // The first enabled ability in priority order that wants control wins.
    // Returns null (with a one-time warning) when none does.
    private ParkourAbility SelectAbility()
    {
        foreach (ParkourAbility ability in abilities)
        {
            if (!ability.isActiveAndEnabled) continue;
            if (ability.WantsControl()) return ability;
        }

        if (!warnedNoAbility)
        {
            warnedNoAbility = true;
            Debug.LogWarning($"{name}: no ability wants control, the player keeps its velocity without gravity. AirMoveAbility is the fallback state: make sure it is on the player and enabled.", this);
        }
        return null;
    }

    private void SwitchTo(ParkourAbility next)
    {
        // The same ability, including null to null, fires no exit and enter pair.
        if (next == activeAbility) return;

        ParkourAbility from = activeAbility;
        if (from != null) from.OnExit();
        activeAbility = next;
        // OnEnter receives the previous ability, which can be null, so it can carry state over.
        if (next != null) next.OnEnter(from);

        currentState = next != null ? next.State : PlayerState.Airborne;
    }

    public void Teleport(Vector3 position, float yaw, float pitch)
    {
        // An enabled CharacterController can override a direct transform write, so it is disabled
        // around the move.
        controller.enabled = false;
        transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
        controller.enabled = true;

        // Zeroing both velocities keeps speed from before the teleport out of the next Move.
        velocity = Vector3.zero;
        frameVelocity = Vector3.zero;
        look.SetPitch(pitch);
        OnTeleported?.Invoke();
    }

    public float JumpVelocity(float height)
    {
        // Gives the launch speed needed to reach a height, with gravity negative. Height 2 at
        // gravity -40 gives sqrt(160), about 12.65. A negative height gives NaN.
        return Mathf.Sqrt(height * -2f * gravity);
    }

    public Vector3 GetDesiredMove()
    {
        Vector2 input = inputs.Move;
        // Only backward input is scaled. With the defaults, input (1, -1) gives side 0.75 and
        // forward -0.5. The result is not normalized.
        float forwardInput = input.y > 0f ? input.y : input.y * backwardSpeedMultiplier;
        float sideInput = input.x * strafeSpeedMultiplier;

        return transform.right * sideInput + transform.forward * forwardInput;
    }

    /// <summary>
    /// Calls within one frame add up, and the sum is cleared at the start of the next Update.
    /// </summary>
    public void AddFrameVelocity(Vector3 extra)
    {
        frameVelocity += extra;
    }

    /// <summary>
    /// Returns a unit horizontal direction. A vertical or zero vector gives zero.
    /// </summary>
    public static Vector3 Flatten(Vector3 v)
    {
        v.y = 0f;
        return v.normalized;
    }

    public void RaiseJumped() => OnJumped?.Invoke();
    public void RaiseWallJumped() => OnWallJumped?.Invoke();
    public void RaiseLanded(float impactSpeed) => OnLanded?.Invoke(impactSpeed);

    [ContextMenu("Add Missing Parkour Components")]
    private void AddMissingComponentsFromMenu()
    {
        AddMissingComponents(isRuntime: false);
    }

    private void AddMissingComponents(bool isRuntime)
    {
        bool addedAny = false;

        // Core systems: always present, the controller does not work without them
        addedAny |= AddIfMissing<ParkourInput>(isRuntime);
        addedAny |= AddIfMissing<ParkourLook>(isRuntime);
        addedAny |= AddIfMissing<ParkourWallSensor>(isRuntime);
        addedAny |= AddIfMissing<ParkourDebugHUD>(isRuntime);

        // The default state machine. Any ability (built-in, external asset, or
        // project-specific) can be on the object instead: runtime leaves them
        // untouched then, the context menu still offers every built-in ability
        // the prefab does not have yet.
        bool hasAnyAbility = GetComponent<ParkourAbility>() != null;
        // At runtime the three default abilities are added only when the object has no ability at
        // all. The menu adds each one that is missing.
        if (!isRuntime || !hasAnyAbility)
        {
            addedAny |= AddIfMissing<GroundMoveAbility>(isRuntime);
            addedAny |= AddIfMissing<AirMoveAbility>(isRuntime);
            addedAny |= AddIfMissing<WallRideAbility>(isRuntime);
        }

        // Optional abilities
        if (!isRuntime)
        {
            // The grapple is added from the menu, never at runtime.
            addedAny |= AddIfMissing<GrappleAbility>(isRuntime);
        }

        if (addedAny && isRuntime)
        {
            Debug.LogWarning($"{name}: parkour components were missing and were added at runtime. Use the ParkourController context menu 'Add Missing Parkour Components' to save them in the prefab.", this);
        }
    }

    private bool AddIfMissing<T>(bool isRuntime) where T : Component
    {
        // Returns whether a component was added, so callers can OR the results together.
        if (GetComponent<T>() != null) return false;

        gameObject.AddComponent<T>();
        return true;
    }
}
