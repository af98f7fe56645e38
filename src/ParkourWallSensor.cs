using UnityEngine;

/// <summary>
/// Which kind of wall is next to the player, by its angle to the facing direction.
/// None is 0, so an unset zone reads as None.
/// </summary>
public enum WallZone
{
    None,
    /// <summary>Wall in front of the player: climb zone, no wall ride.</summary>
    Climb,
    /// <summary>Wall to the side of or behind the player: wall ride + wall jump.</summary>
    WallRun
}

/// <summary>
/// Detects walls around the player. A wall contact reported by the CharacterController
/// in the last frame is used first; otherwise a ring of horizontal rays is cast.
/// Classifies the wall by its angle to the facing direction and reports whether it
/// is on the left or the right (IsWallLeft / IsWallRight).
/// </summary>
[RequireComponent(typeof(ParkourController))]
[DisallowMultipleComponent]
public class ParkourWallSensor : MonoBehaviour
{
    [Header("Wall Detection")]
    [Tooltip("Ray length, measured from the capsule center.")]
    public float wallCheckDistance = 0.55f;
    [Tooltip("Number of rays cast horizontally all around the player.")]
    [Range(4, 32)] public int wallCheckRayCount = 16;
    [Tooltip("How far from vertical a surface may lean and still count as a wall (steep slopes, slight overhangs).")]
    [Range(0f, 60f)] public float maxWallTilt = 30f;

    [Header("Wall Angles (0° = facing wall, 90° = parallel, 180° = back to wall)")]
    [Tooltip("Below this angle the wall is in front of the player: climb zone, no wall ride.")]
    [Range(0f, 89f)] public float climbAngle = 30f;
    [Tooltip("Up to this angle the player can wall ride / wall jump.")]
    [Range(90f, 180f)] public float maxWallRunAngle = 120f;

    public bool HasWall { get; private set; }
    public WallZone Zone { get; private set; }
    /// <summary>Angle between the player's facing and the wall (0° = facing the wall).</summary>
    public float Angle { get; private set; }
    /// <summary>Surface normal of the wall, pointing away from the wall.</summary>
    public Vector3 Normal { get; private set; }
    /// <summary>The contact or hit point on the wall.</summary>
    public Vector3 Point { get; private set; }
    public int Layer { get; private set; }
    public bool IsWallLeft { get; private set; }
    public bool IsWallRight { get; private set; }

    private ParkourController motor;
    private CharacterController controller;

    // Last wall contact reported by the CharacterController. It is used for up to
    // one frame after the contact, ahead of the raycasts.
    private Vector3 contactNormal;
    private Vector3 contactPoint;
    private int contactLayer;
    /// <summary>
    /// Starts far enough back that the contact branch is skipped until a real contact is recorded.
    /// </summary>
    private int contactFrame = -10;

    private void Awake()
    {
        motor = GetComponent<ParkourController>();
        controller = GetComponent<CharacterController>();
    }

    /// <summary>Called by the motor to update the wall readouts.</summary>
    public void Tick()
    {
        HasWall = false;

        // Accepts a contact from this frame or the previous one. A recorded contact wins over the
        // rays, even if a ray would hit closer.
        if (Time.frameCount - contactFrame <= 1)
        {
            HasWall = true;
            Normal = contactNormal;
            Point = contactPoint;
            Layer = contactLayer;
        }
        else
        {
            // Cast from the capsule's centre, all around, starting at the facing
            // direction. The closest wall hit wins.
            Vector3 origin = transform.TransformPoint(controller.center);
            // Example: 16 rays gives a step of 22.5° between rays.
            Vector3 flatForward = ParkourController.Flatten(transform.forward);
            float step = 360f / wallCheckRayCount;

            float best = float.MaxValue;
            for (int i = 0; i < wallCheckRayCount; i++)
            {
                // Ray 0 points along the facing direction.
                Vector3 dir = Quaternion.AngleAxis(step * i, Vector3.up) * flatForward;
                // triggers are not obstacles
                if (!Physics.Raycast(origin, dir, out RaycastHit hit, wallCheckDistance,
                        motor.environmentLayers, QueryTriggerInteraction.Ignore))
                    continue;

                // On equal distance the earlier ray wins. Non-wall hits such as ramps are skipped
                // without blocking walls further out.
                if (hit.distance >= best || !IsWallSurface(hit.normal)) continue;

                best = hit.distance;
                HasWall = true;
                Normal = hit.normal;
                Point = hit.point;
                Layer = hit.collider.gameObject.layer;
            }
        }

        // With no wall, only HasWall, Zone and the side flags are reset. Angle, Normal, Point and
        // Layer keep their last values, so check HasWall first.
        if (!HasWall)
        {
            Zone = WallZone.None;
            IsWallLeft = IsWallRight = false;
            return;
        }

        // XZ component only, so walls with a vertical tilt don't affect the angle
        Vector3 flatNormal = ParkourController.Flatten(Normal);
        Vector3 flatFacing = ParkourController.Flatten(transform.forward);

        // 0° = wall surface directly in front, 90° = parallel, 180° = wall directly behind
        Angle = Vector3.Angle(flatFacing, -flatNormal);

        // With the defaults, below 30° is Climb, 30–120° is WallRun, and above 120° (wall mostly
        // behind) is None.
        if (Angle < climbAngle)
            Zone = WallZone.Climb;          // wall in front of the player
        else if (Angle <= maxWallRunAngle)
            Zone = WallZone.WallRun;        // wall to the side / behind
        else
            Zone = WallZone.None;

        // Side indicators.
        // Normal is away from the wall, so the wall direction from the player is -normal.
        float side = Vector3.Dot(transform.right, -flatNormal);
        // A wall straight ahead or straight behind sets neither side flag.
        IsWallRight = side > 0.01f;   // small dead zone
        IsWallLeft = side < -0.01f;
    }

    /// <summary>
    /// Is this surface a wall or a ramp? A wall is roughly vertical; anything within
    /// the CharacterController's slope limit is ground.
    /// </summary>
    public bool IsWallSurface(Vector3 normal)
    {
        // The tilt is 90° for a vertical wall. Above 90° the surface faces downward (an overhang).
        float tilt = Vector3.Angle(normal, Vector3.up);

        // Example: with slopeLimit 45 and maxWallTilt 30, tilts up to 45° are ground and 60–120°
        // are walls. Tilts between 45° and 60° are neither.
        if (tilt <= controller.slopeLimit) return false;            // slope / ramp: not a wall
        return Mathf.Abs(tilt - 90f) <= maxWallTilt;                // vertical wall, slight overhangs allowed
    }

    /// <summary>
    /// Runs while the CharacterController moves. The frame number lets Tick tell how old the
    /// contact is.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only surfaces on the environment layers can be walls.
        if (((1 << hit.gameObject.layer) & motor.environmentLayers) == 0) return;

        if (!IsWallSurface(hit.normal)) return;

        contactNormal = hit.normal;
        contactPoint = hit.point;
        contactLayer = hit.gameObject.layer;
        contactFrame = Time.frameCount;
    }

    /// <summary>Contribute the wall readouts to the motor's debug HUD.</summary>
    public void DrawDebugGUI(GUIStyle style)
    {
        GUILayout.Label("--- WALL DEBUG ---", style);
        GUILayout.Label("Wall: " + HasWall + "  (Left: " + IsWallLeft + " / Right: " + IsWallRight + ")", style);
        GUILayout.Label("Wall Angle: " + (HasWall ? Angle.ToString("F0") + "°" : "-"), style);
        GUILayout.Label("Wall Zone: " + Zone, style);
        GUILayout.Label("Wall Layer: " + (HasWall ? LayerMask.LayerToName(Layer) : "-"), style);
        GUILayout.Label("Wall Normal: " + Normal, style);
    }
}
