using UnityEngine;

/// <summary>
/// Walking, standing still and jumping off the ground.
///
/// While grounded with velocity.y at most 0, WantsControl() stays true and the
/// manager keeps this ability active:
///    - 1. Moving down (y < 0): velocity.y is set to a small downward value
///         (GroundStickVelocity) to keep the capsule on the ground.
///    - 2. Jump input held: velocity.y is replaced with the jump velocity for jumpForce,
///         velocity.y > 0, WantsControl() turns false and the manager hands control
///         to another ability.
/// </summary>
[DisallowMultipleComponent]
public class GroundMoveAbility : ParkourAbility
{
    /// <summary>
    /// A small constant downward speed keeps the capsule pressed to the ground on slopes and steps.
    /// </summary>
    private const float GroundStickVelocity = -2f;

    [Header("Ground Movement")]
    public float groundSpeed = 17f;
    public float groundAcceleration = 5f;

    [Tooltip("Jump height in meters.")]
    public float jumpForce = 1.5f;

    public override ParkourController.PlayerState State => ParkourController.PlayerState.Grounded;
    public override int Priority => 30;

    public override bool WantsControl()
    {
        // Once a jump sets velocity.y above 0, this returns false and the manager switches
        // abilities.
        return Motor.IsGrounded && Motor.Velocity.y <= 0f;
    }

    public override void OnEnter(ParkourAbility previous)
    {
        // Landing speed is passed as a positive value, e.g. falling at -8 m/s reports 8.
        Motor.RaiseLanded(-Motor.Velocity.y);
    }

    public override void HandleInput(ref Vector3 velocity)
    {
        // Checks "held", not "pressed", so holding jump jumps again as soon as the player lands.
        if (Inputs.JumpHeld)
        {
            velocity.y = Motor.JumpVelocity(jumpForce);
            Motor.RaiseJumped();
        }
    }

    public override void Tick(ref Vector3 velocity, float dt)
    {
        Vector3 desiredVelocity = Motor.GetDesiredMove() * groundSpeed;
        // Each step closes groundAcceleration * dt of the gap to the target speed, e.g. 5 × 0.02 =
        // 10%.
        velocity.x = Mathf.Lerp(velocity.x, desiredVelocity.x, groundAcceleration * dt);
        velocity.z = Mathf.Lerp(velocity.z, desiredVelocity.z, groundAcceleration * dt);

        // Positive y is left untouched, so a jump set in HandleInput survives this step.
        if (velocity.y < 0f)
        {
            velocity.y = GroundStickVelocity;
        }
    }
}
