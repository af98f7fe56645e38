/*
 * Airborne fallback ability: with priority 0 and a WantsControl that is always true, it runs
 * whenever no higher-priority ability claims control, easing horizontal velocity toward the input
 * and adding gravity.
 */
using UnityEngine;

/// <summary>
/// The "nothing else wants control" ability: falling and moving in the air.
/// Lowest priority on purpose.
/// </summary>
[DisallowMultipleComponent]
public class AirMoveAbility : ParkourAbility
{
    [Header("Air Control")]
    public float airControl = 5f;
    public float maxAirSpeed = 14f;

    public override ParkourController.PlayerState State => ParkourController.PlayerState.Airborne;
    public override int Priority => 0;

    public override bool WantsControl()
    {
        return true;
    }

    public override void Tick(ref Vector3 velocity, float dt)
    {
        Vector3 moveInput = Motor.GetDesiredMove();

        Vector3 horizontal = new Vector3(velocity.x, 0f, velocity.z);
        // The cap never drops below the current horizontal speed, so momentum above maxAirSpeed
        // isn't braked: at 20 m/s the target stays 20, not 14.
        float currentMaxSpeed = Mathf.Max(horizontal.magnitude, maxAirSpeed);

        Vector3 targetHorizontal = moveInput * currentMaxSpeed;

        // The lerp factor is airControl * dt: at 5 and dt 0.02 it closes 10% of the gap per tick.
        velocity.x = Mathf.Lerp(velocity.x, targetHorizontal.x, airControl * dt);
        velocity.z = Mathf.Lerp(velocity.z, targetHorizontal.z, airControl * dt);
        velocity.y += Motor.gravity * dt;
    }
}
