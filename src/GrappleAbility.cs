using System;
using UnityEngine;
using LorroRa;

/// <summary>
/// Grapple hook: hooks a surface under the crosshair and swings on a rope.
///
/// Input mode is a switch:
///    - Single input (default): Primary throws. Aimed at a hookable surface it
///      hooks and reels in by itself; aimed anywhere else it unhooks. The Release
///      action is ignored.
///    - Two inputs: Primary throws and HOLDS to reel in to a shorter rope,
///      Release unhooks.
/// Unhooking keeps the current velocity, so the player carries on along the
/// current trajectory.
/// </summary>
[DisallowMultipleComponent]
public class GrappleAbility : ParkourAbility
{
    /// <summary>
    /// The rope counts as taut within 5 cm of its length, e.g. a 10 m rope at 9.95 m.
    /// </summary>
    private const float TautTolerance = 0.05f;
    /// <summary>
    /// Only the first 8 hits are examined, so with more overlapping colliders on the ray the
    /// nearest may be missed.
    /// </summary>
    private const int AimBufferSize = 8;

    [Header("Input Mode")]
    [Tooltip("ON: one button. Press on a hookable surface = hook it and reel in automatically. " +
             "Press anywhere else = unhook. The Release action is ignored.\n" +
             "OFF: press = throw, hold = reel in, Release button = unhook.")]
    [SerializeField] private bool singleInputMode = true;

    [Header("Targeting")]
    [Tooltip("Ray origin and direction (the crosshair). Empty: Camera.main, else ParkourController.playerCamera.")]
    public Transform aimOrigin;

    [Tooltip("Layers that can be hooked. Other environment layers still block the aim.")]
    public LayerMask hookableLayers = 0;

    public float maxGrappleDistance = 40f;

    [Header("Rope")]
    [Tooltip("Reel speed in m/s (automatic in single input mode, while the grapple button is held otherwise).")]
    public float reelSpeed = 12f;
    [Tooltip("The rope can't be reeled shorter than this.")]
    public float minRopeLength = 1f;
    [Tooltip("Release automatically when the capsule center gets this close to the anchor.")]
    public float autoReleaseDistance = 1.5f;

    [Header("Swing")]
    [Tooltip("Acceleration from movement input while swinging. Additive (not a lerp), so it never brakes the swing.")]
    public float swingControl = 10f;
    [Tooltip("Speed cap while attached, keeps the rope from launching the player absurdly fast.")]
    public float maxSwingSpeed = 40f;

    private readonly RaycastHit[] aimHits = new RaycastHit[AimBufferSize];
    private bool canHook;
    private RaycastHit aimHit;
    private GrappleCrosshairUI crosshair;
    private Collider anchorCollider;
    private Vector3 localAnchor;
    private Vector3 lastAnchorWorld;
    private float ropeLength;
    private ParkourController subscribedMotor;

    /// <summary>True while hanging on a rope.</summary>
    public bool IsAttached { get; private set; }
    /// <summary>True while the crosshair is aimed at a hookable surface in range.</summary>
    public bool CanHook => canHook;
    /// <summary>Current rope length in meters.</summary>
    public float RopeLength => ropeLength;
    /// <summary>Time.time of the last attach.</summary>
    public float AttachTime { get; private set; }

    // Fires when the hookable/non-hookable state of the aim flips.
    public event Action<bool> OnAimChanged;
    public event Action<Vector3> OnHookAttached;
    public event Action OnHookFailed;
    public event Action<GrappleReleaseReason> OnHookReleased;

    public override ParkourController.PlayerState State => ParkourController.PlayerState.Grappling;
    public override int Priority => 50;

    // Follows the hooked collider, so a moving anchor drags the rope along. Falls
    // back to the last known position once the collider is gone.
    /// <summary>World position of the rope anchor.</summary>
    public Vector3 AnchorPoint
    {
        get
        {
            if (anchorCollider != null)
            {
                // The getter also refreshes lastAnchorWorld, so the fallback position is the last
                // place the collider was seen.
                lastAnchorWorld = anchorCollider.transform.TransformPoint(localAnchor);
            }

            return lastAnchorWorld;
        }
    }

    /// <summary>Ray origin and direction of the crosshair (see <see cref="aimOrigin"/>).</summary>
    public Transform AimTransform
    {
        get
        {
            if (aimOrigin != null)
            {
                return aimOrigin;
            }

            Camera mainCamera = Camera.main;
            if (mainCamera != null)
            {
                return mainCamera.transform;
            }

            // If the controller has no camera either, fall back to its own transform.
            return Motor.playerCamera != null ? Motor.playerCamera : transform;
        }
    }

    private bool IsAnchorValid()
    {
        // A disabled collider or an inactive object counts as a lost anchor, the same as a
        // destroyed one.
        return anchorCollider != null && anchorCollider.enabled && anchorCollider.gameObject.activeInHierarchy;
    }

    public override void PreUpdate(float dt)
    {
        // The aim is refreshed before input, so a press uses this frame's hit.
        UpdateAim();

        // Release checks run before the press below, so a press in the same frame can hook again
        // at once.
        if (IsAttached)
        {
            if (!IsAnchorValid())
            {
                // The anchor is gone, the player drops.
                Release(GrappleReleaseReason.AnchorLost);
            }
            else if (!singleInputMode && Inputs.ReleasePressed)
            {
                Release(GrappleReleaseReason.Manual);
            }
            else if (Vector3.Distance(Motor.Center, AnchorPoint) <= autoReleaseDistance)
            {
                // Reached the anchor.
                Release(GrappleReleaseReason.ReachedAnchor);
            }
        }

        if (Inputs.GrapplePressed)
        {
            if (canHook)
            {
                // Re-throwing while attached releases the old rope first.
                if (IsAttached)
                {
                    Release(GrappleReleaseReason.Rethrown);
                }

                Attach(aimHit);
            }
            else
            {
                OnHookFailed?.Invoke();

                // Single input mode: pressing away from a hookable surface unhooks.
                if (singleInputMode && IsAttached)
                {
                    Release(GrappleReleaseReason.Manual);
                }
            }
        }

        if (WantsReel)
        {
            // At 12 m/s and dt 0.02, the rope shortens 0.24 m per step and never goes below
            // minRopeLength.
            ropeLength = Mathf.Max(minRopeLength, ropeLength - reelSpeed * dt);
        }
    }

    // Closest hit along the crosshair ray, ignoring the player's own colliders.
    // Environment layers block the aim, only hookable layers can be hooked.
    private void UpdateAim()
    {
        Transform aim = AimTransform;
        // Environment layers are in the mask so a wall in front blocks a hookable surface behind
        // it.
        int aimMask = hookableLayers | Motor.environmentLayers;
        int hitCount = Physics.RaycastNonAlloc(aim.position, aim.forward, aimHits, maxGrappleDistance, aimMask,
                                               QueryTriggerInteraction.Ignore);

        bool found = false;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < hitCount; i++)
        {
            RaycastHit hit = aimHits[i];
            // Skips the player's own colliders and keeps only the nearest remaining hit.
            if (hit.collider.transform.IsChildOf(transform) || hit.distance >= closestDistance)
            {
                continue;
            }

            closestDistance = hit.distance;
            aimHit = hit;
            found = true;
        }

        // Layer bit test, e.g. layer 8 checks bit 1 << 8. Points within autoReleaseDistance are
        // rejected because they would release on the next update.
        bool hookable = found
                        && ((1 << aimHit.collider.gameObject.layer) & hookableLayers) != 0
                        && Vector3.Distance(Motor.Center, aimHit.point) > autoReleaseDistance;
        SetCanHook(hookable);
    }

    private void SetCanHook(bool value)
    {
        if (value != canHook)
        {
            canHook = value;
            OnAimChanged?.Invoke(canHook);
        }

        if (APS.isActive)
        {
            // The crosshair is cached and looked up again only while it is still null.
            if (crosshair == null)
            {
                crosshair = APS.instance.GetTool<GrappleCrosshairUI>(registerIfMissing: true);
            }

            if (crosshair != null)
            {
                crosshair.SetCanHook(canHook);
            }
        }
    }

    private void Attach(RaycastHit hit)
    {
        anchorCollider = hit.collider;
        // Stored in the collider's local space so a moving or rotating collider carries the anchor
        // along.
        localAnchor = hit.collider.transform.InverseTransformPoint(hit.point);
        lastAnchorWorld = hit.point;
        // Never shorter than the minimum rope length.
        ropeLength = Mathf.Max(minRopeLength, Vector3.Distance(Motor.Center, hit.point));
        AttachTime = Time.time;
        IsAttached = true;

        OnHookAttached?.Invoke(hit.point);
    }

    private void Release(GrappleReleaseReason reason)
    {
        IsAttached = false;
        // ropeLength and lastAnchorWorld are left as they are. Only the collider link is cleared.
        anchorCollider = null;

        OnHookReleased?.Invoke(reason);
    }

    private bool IsRopeTaut()
    {
        return Vector3.Distance(Motor.Center, AnchorPoint) >= ropeLength - TautTolerance;
    }

    // Wants control while attached and airborne, or grounded with a taut rope.
    // A slack rope on the ground leaves control to the other abilities.
    public override bool WantsControl()
    {
        if (!IsAttached)
        {
            return false;
        }

        return !Motor.IsGrounded || IsRopeTaut();
    }

    // Gravity and additive air control, then the rope constraint.
    public override void Tick(ref Vector3 velocity, float dt)
    {
        // dt is divided by in the position pass below, so a zero step must not reach it.
        if (dt <= 0f)
        {
            return;
        }

        velocity.y += Motor.gravity * dt;
        // Additive, not a lerp: a lerp toward zero input would rob the swing.
        velocity += Motor.GetDesiredMove() * (swingControl * dt);

        Vector3 anchor = AnchorPoint;
        Vector3 center = Motor.Center;
        Vector3 predicted = center + velocity * dt;
        Vector3 outward = predicted - anchor;
        float distance = outward.magnitude;

        if (distance > ropeLength)
        {
            if (distance <= 0.0001f)
            {
                // Dead center on the anchor: no direction to constrain along.
                velocity = Vector3.ClampMagnitude(velocity, maxSwingSpeed);
                return;
            }

            Vector3 ropeDirection = outward / distance;

            // While reeling in, the rope also pulls inward at reel speed.
            float inwardAllowance = WantsReel && ropeLength > minRopeLength ? reelSpeed : 0f;

            // Bleed off only the motion that stretches the rope, tangential (swing)
            // speed is kept, which is what makes it a swing, not a spring.
            float outwardSpeed = Vector3.Dot(velocity, ropeDirection);
            // Outward 5 m/s with no reel removes 5 m/s along the rope. With reel 12 it leaves 12
            // m/s inward. An inward speed already faster than the allowance is left alone.
            if (outwardSpeed > -inwardAllowance)
            {
                velocity -= ropeDirection * (outwardSpeed + inwardAllowance);
            }

            // Position pass on top: a steep fall gains more than the brake removes
            // in one step, clamp the overshoot back onto the sphere around the anchor.
            Vector3 drifted = center + velocity * dt;
            Vector3 corrected = anchor + (drifted - anchor).normalized * ropeLength;
            // Dividing by dt turns the offset into a speed that covers it in one step, e.g. 0.1 m
            // at dt 0.02 gives 5 m/s.
            Motor.AddFrameVelocity((corrected - drifted) / dt);
        }

        // The speed cap also applies when the rope is slack.
        velocity = Vector3.ClampMagnitude(velocity, maxSwingSpeed);
    }

    public override void DrawDebugGUI(GUIStyle style)
    {
        GUILayout.Space(15);
        GUILayout.Label("--- GRAPPLE DEBUG ---", style);
        GUILayout.Label($"Mode: {(singleInputMode ? "Single input" : "Two inputs")}   Can Hook: {canHook}   Attached: {IsAttached}", style);

        if (IsAttached)
        {
            float distanceToAnchor = Vector3.Distance(Motor.Center, AnchorPoint);
            GUILayout.Label($"Rope: {ropeLength:F1} m   Distance: {distanceToAnchor:F1} m   Taut: {IsRopeTaut()}", style);
        }
    }

    private bool WantsReel
    {
        // Single input mode reels in whenever attached; two-input mode reels only while the button
        // is held.
        get { return IsAttached && (singleInputMode || Inputs.GrappleHeld); }
    }

    private void Start()
    {
        // An empty hookable mask silently hooks nothing, which reads as a broken
        // ability rather than a setup mistake.
        if (hookableLayers == 0)
        {
            UnityEngine.Debug.LogWarning($"{name}: {nameof(GrappleAbility)} has no Hookable Layers set, nothing can be hooked.", this);
        }

        if (!Inputs.HasGrappleActions)
        {
            UnityEngine.Debug.LogWarning($"{name}: {nameof(GrappleAbility)} is on the player but {nameof(ParkourInput)} has no Grapple action assigned.", this);
        }

        // The anchor is world space: a teleport moves the capsule past the hook
        // and the rope would drag it all the way back.
        subscribedMotor = Motor;
        if (subscribedMotor != null)
        {
            subscribedMotor.OnTeleported += HandleTeleported;
        }
    }

    private void OnDestroy()
    {
        if (subscribedMotor != null)
        {
            subscribedMotor.OnTeleported -= HandleTeleported;
        }
    }

    private void OnDisable()
    {
        // Fail closed: never leave the rope live once the ability can no longer run.
        if (IsAttached)
        {
            Release(GrappleReleaseReason.Cancelled);
        }

        // Clears the hookable state so the crosshair does not stay lit for a disabled ability.
        SetCanHook(false);
    }

    private void HandleTeleported()
    {
        if (IsAttached)
        {
            Release(GrappleReleaseReason.Teleported);
        }
    }
}
