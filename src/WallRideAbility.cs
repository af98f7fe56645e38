using System;
using UnityEngine;

/// <summary>
/// Vertical wall movement: wall ride + wall jump.
///
/// While riding, the horizontal velocity follows the wall's tangent (from the wall's
/// real normal, not the camera angle) and the fall speed is capped.
/// </summary>
[DisallowMultipleComponent]
public class WallRideAbility : ParkourAbility
{
    [Header("Wall Ride")]
    public float minWallRideSpeed = 2.5f;
    [Tooltip("Maximum fall speed while wall riding.")]
    public float wallRideGravity = -2f;
    [Tooltip("Keep the upward momentum of a jump when reaching a wall, instead of snapping to wallRideGravity.")]
    public bool keepUpwardMomentumOnWall = true;
    [Tooltip("Small push into the wall so the controller follows curved walls. Not stored in velocity.")]
    public float wallStickForce = 2f;
    [Tooltip("Same as the air control of AirMoveAbility: how fast the velocity aligns with the wall.")]
    public float wallAlignSpeed = 5f;

    [Header("Wall Jump")]
    [Tooltip("Walls on these layers can be wall ridden but not jumped off. They must also be in ParkourController.environmentLayers.")]
    public LayerMask noWallJumpLayers = 0;
    [Tooltip("Wall jump height in meters.")]
    public float wallJumpUpForce = 1.5f;
    public float wallJumpSideForce = 15f;
    [Tooltip("Push away from the wall relative to the look direction. 1 = 45° off a parallel wall.")]
    [Range(0f, 3f)] public float wallJumpAwayWeight = 1f;
    [Tooltip("Delay after a wall jump before a wall can be grabbed again. The same wall is allowed: wall jumps stay unlimited.")]
    public float wallRegrabDelay = 0.2f;

    [Header("Same Wall Climb Limit")]
    [Tooltip("Jumping again off the same wall can't lift the player above the highest point that wall already gave. Alternating between different walls still gains height. Resets on ground.")]
    public bool limitSameWallClimb = true;
    [Tooltip("Max angle between two wall normals to count as the same wall.")]
    [Range(0f, 90f)] public float sameWallAngle = 30f;
    [Tooltip("Max distance between two wall planes to count as the same wall (modular pieces of one facade count as one wall).")]
    public float sameWallDistance = 0.5f;

    private float wallRegrabTime;

    private bool hasLastJumpWall;
    private Vector3 lastJumpWallNormal;
    private float lastJumpWallOffset;
    private float lastJumpWallApex;
    private bool lastJumpWasSameWall;

    public override ParkourController.PlayerState State => ParkourController.PlayerState.WallRiding;
    public override int Priority => 20;

    private void OnEnable()
    {
        Motor.OnLanded += HandleLanded;
    }

    private void OnDisable()
    {
        if (Motor != null) Motor.OnLanded -= HandleLanded;
    }

    /// <summary>
    /// Clears the same wall record, so after landing the next wall jump off any wall gets full
    /// height.
    /// </summary>
    private void HandleLanded(float impactSpeed)
    {
        // Same wall climbing is limited while airborne. Once the player lands,
        // that constraint resets.
        hasLastJumpWall = false;
    }

    public override bool WantsControl()
    {
        // Forward input is needed; without it this ability doesn't ask for control.
        bool wantsWall = Inputs.Move.y > 0f;
        bool hasRegrabTimeExpired = Time.time >= wallRegrabTime;

        // The regrab delay blocks every wall, including the one just jumped off.
        return (wantsWall && hasRegrabTimeExpired) && Walls.HasWall && Walls.Zone == WallZone.WallRun;
    }
    public override void HandleInput(ref Vector3 velocity)
    {
        // A held jump fires a wall jump whenever this runs on a jumpable wall; no fresh press is
        // needed.
        if (Inputs.JumpHeld && CanWallJumpOffCurrentWall)
            WallJump(ref velocity);
    }

    public bool CanWallJumpOffCurrentWall
    {
        get
        {
            int layerBit = 1 << Walls.Layer;
            return (layerBit & noWallJumpLayers) == 0;
        }
    }

    /// <summary>Jumps up and away from the current wall.</summary>
    private void WallJump(ref Vector3 velocity)
    {
        // Starts the regrab delay.
        wallRegrabTime = Time.time + wallRegrabDelay;

        Vector3 normal = ParkourController.Flatten(Walls.Normal);   // points from wall to player
        Vector3 wallPoint = Walls.Point;
        float baseY = transform.position.y;

        float upForce = wallJumpUpForce;
        bool limitClimb = limitSameWallClimb && IsSameWallAsLastJump(normal, wallPoint);
        // Caps the jump at the apex this wall already gave. Example: apex 10, now at 9.2, force
        // 1.5 gives upForce 0.8. From 10.5 the value is negative.
        if (limitClimb)
            upForce = Mathf.Min(upForce, lastJumpWallApex - baseY);

        // With no positive height left, velocity.y is left as it is, so the player does not gain
        // height.
        if (upForce > 0f)
            velocity.y = Motor.JumpVelocity(upForce);

        float resultingApex = baseY + Mathf.Max(upForce, 0f);
        // On the same wall the highest apex is kept, so repeated jumps can't raise the cap. A
        // different wall starts a new record.
        lastJumpWallApex = limitClimb ? Mathf.Max(lastJumpWallApex, resultingApex) : resultingApex;
        lastJumpWallNormal = normal;
        // Plane offset of the wall, compared in IsSameWallAsLastJump.
        lastJumpWallOffset = Vector3.Dot(normal, wallPoint);
        hasLastJumpWall = true;
        lastJumpWasSameWall = limitClimb;

        // Direction: away from the wall, relative to where the player looks
        // (45° off a parallel wall at weight 1).
        Vector3 flatForward = ParkourController.Flatten(transform.forward);
        // Negative means the player looks into the wall.
        float toWall = Vector3.Dot(flatForward, normal);

        // If the player looks into the wall, the part pointing into the wall is
        // removed first, so head-on walls don't push the player back into the wall.
        if (toWall < 0f) flatForward -= normal * toWall;

        // Looking straight into the wall leaves no forward part after the removal, so the jump
        // goes straight along the normal.
        Vector3 awayDir = flatForward.sqrMagnitude > 0.0001f
            ? (flatForward.normalized + normal * wallJumpAwayWeight).normalized
            : normal;

        // Keep horizontal momentum (dash, air move) - never weaker than the base side force.
        float speed = new Vector2(velocity.x, velocity.z).magnitude;
        // Example: at 20 m/s the jump leaves at 20. At 5 m/s it uses wallJumpSideForce, 15.
        float away = Mathf.Max(wallJumpSideForce, speed);

        // Full launch speed, not air control.
        velocity.x = awayDir.x * away;
        velocity.z = awayDir.z * away;

        Motor.RaiseWallJumped();
    }

    public override void Tick(ref Vector3 velocity, float dt)
    {
        Vector3 normal = ParkourController.Flatten(Walls.Normal);
        Vector3 forward = ParkourController.Flatten(transform.forward);

        // Follow the wall tangent instead of the camera.
        Vector3 targetDir = forward - normal * Vector3.Dot(forward, normal);
        // Facing straight along the normal leaves no tangent, so Cross(normal, up) picks one of
        // the two wall directions.
        targetDir = targetDir.sqrMagnitude > 0.0001f
            ? targetDir.normalized
            : Vector3.Cross(normal, Vector3.up);

        // Never rides slower than minWallRideSpeed, even from a standstill.
        float wallSpeed = Mathf.Max(new Vector2(velocity.x, velocity.z).magnitude, minWallRideSpeed);
        Vector3 targetHorizontal = targetDir * wallSpeed;

        // The blend factor is wallAlignSpeed * dt, for example 5 * 0.02 = 0.1 per frame. Lerp
        // clamps it at 1, so from dt 0.2 on the velocity snaps to the target.
        velocity.x = Mathf.Lerp(velocity.x, targetHorizontal.x, wallAlignSpeed * dt);
        velocity.z = Mathf.Lerp(velocity.z, targetHorizontal.z, wallAlignSpeed * dt);

        // Gravity still slows the rise, but the fall never gets faster than wallRideGravity.
        if (keepUpwardMomentumOnWall)
            velocity.y = Mathf.Max(velocity.y + Motor.gravity * dt, wallRideGravity);
        else
            velocity.y = wallRideGravity;

        // Extra movement used only this frame. Do not store it in velocity.
        Motor.AddFrameVelocity(-normal * wallStickForce);
    }

    /// <summary>
    /// Same wall = normals within sameWallAngle and the point within sameWallDistance
    /// of the last jump's wall plane (offset = Dot(normal, point)).
    /// </summary>
    private bool IsSameWallAsLastJump(Vector3 planarNormal, Vector3 point)
    {
        if (!hasLastJumpWall) return false;
        if (Vector3.Angle(planarNormal, lastJumpWallNormal) > sameWallAngle) return false;
        // Compares how far the new point sits from the old wall plane. Example: offsets 4.0 and
        // 4.3 differ by 0.3, within the default 0.5.
        return Mathf.Abs(Vector3.Dot(lastJumpWallNormal, point) - lastJumpWallOffset) <= sameWallDistance;
    }

    public override void DrawDebugGUI(GUIStyle style)
    {
        GUILayout.Label("Can Grab Wall: " + (Time.time >= wallRegrabTime) +
                        "  (wall jump allowed: " + CanWallJumpOffCurrentWall + ")", style);
        GUILayout.Label("Last Wall Apex: " + (hasLastJumpWall ? lastJumpWallApex.ToString("F2") : "-") +
                        "  (same wall: " + lastJumpWasSameWall + ")", style);
    }
}
