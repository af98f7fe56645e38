using UnityEngine;

/// <summary>
/// Googly eyes: the eyeball chases a target and overshoots, so the eyes
/// lag behind whatever they follow and wobble when it moves.
///
/// Apply the script to the eyeball itself. The lag works in the target's
/// local space, so it's readable whether you turn your head or move your feet.
///
/// The lag can never push the eye off its spot: it's clamped to a tiny sphere
/// around the ideal position, measured in the target's scale (the default), or in
/// plain world units. The sphere is drawn in the editor at the ideal position.
///
/// Both sliders and the boundary can be changed mid-play to tune the look.
///
/// The follow never changes a parent transform, only its own.
/// </summary>
[DefaultExecutionOrder(10000)]
public class GooglyEyeFollow : MonoBehaviour
{
    [Header("Target")]
    public Transform target;

    [Tooltip("Where the eye wants to sit, in the target's local space.")]
    [SerializeField]
    private Vector3 positionOffset = Vector3.zero;

    [Tooltip("Extra rotation applied on top of the target's rotation.")]
    [SerializeField]
    private Vector3 rotationOffsetEuler = Vector3.zero;

    [Header("Follow Speeds (lower = lazier, more googly)")]
    [SerializeField, Min(0f)]
    private float positionSpeed = 6f;

    [SerializeField, Min(0f)]
    private float rotationSpeed = 4f;

    [SerializeField]
    private bool followRotation = true;

    [Header("Sphere Boundary")]
    [Tooltip("Max distance from the ideal position. Can be tiny, e.g. 0.005.")]
    [SerializeField, Min(0f)]
    private float boundaryRadius = 0.01f;

    [Tooltip("ON: radius is in the target's local units (scales with the model).\nOFF: radius is in world units (meters).")]
    [SerializeField]
    private bool radiusInTargetSpace = true;

    // position lag stored in the target's local space
    private Vector3 _localLag;
    private Quaternion _rotation;
    private bool _initialized;

    private void OnEnable()
    {
        // Snap to the ideal pose the first frame after (re)activation —
        // the eye starts in place instead of wobbling in from somewhere stale.
        _initialized = false;
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        if (!_initialized)
        {
            _localLag = Vector3.zero;
            // Rotation restarts from the ideal pose instead of slerping from a stale orientation.
            _rotation = GetIdealRotation();
            _initialized = true;
        }

        // LateUpdate after every animation pass, so the bone ends up on top.
        float dt = Time.deltaTime;
        // Frame-rate independent decay: speed 6 at 1/60 s gives 1 - e^-0.1 ≈ 0.095, so about 9.5%
        // of the lag goes each frame. Speed 0 keeps the lag, still clamped.
        float lerpPos = 1f - Mathf.Exp(-positionSpeed * dt);
        float lerpRot = 1f - Mathf.Exp(-rotationSpeed * dt);

        Vector3 idealPos = GetIdealPosition();
        // Measured from where the eye actually is, so target motion since last frame becomes lag.
        Vector3 worldLag = transform.position - idealPos;

        // The lag moves with the target, so re-express it each frame:
        // decay towards zero, then clamp into the sphere (in target-local units),
        // then convert back to a world position.
        Vector3 lag = target.InverseTransformVector(worldLag);
        lag = Vector3.Lerp(lag, Vector3.zero, lerpPos);
        // The clamp comes after the decay, so the eye never ends a frame outside the sphere.
        lag = Vector3.ClampMagnitude(lag, GetLocalRadius());

        _localLag = lag;
        transform.position = idealPos + target.TransformVector(_localLag);

        if (followRotation)
        {
            // Rotation lag has no boundary; only rotationSpeed limits it. With followRotation off,
            // rotation is left untouched.
            _rotation = Quaternion.Slerp(_rotation, GetIdealRotation(), lerpRot);
            transform.rotation = _rotation;
        }
    }

    private Vector3 GetIdealPosition()
    {
        return target.TransformPoint(positionOffset);
    }

    private Quaternion GetIdealRotation()
    {
        return target.rotation * Quaternion.Euler(rotationOffsetEuler);
    }

    // Same sphere, expressed in target-local units (what the clamp uses)
    private float GetLocalRadius()
    {
        if (radiusInTargetSpace)
        {
            return boundaryRadius;
        }

        // Only the x scale is used. E.g. 0.01 m at scale 2 gives 0.005 local units; the floor
        // avoids dividing by zero.
        float scale = Mathf.Max(Mathf.Abs(target.lossyScale.x), 0.000001f);
        return boundaryRadius / scale;
    }

    // And in world units (what the gizmo draws)
    private float GetWorldRadius()
    {
        if (!radiusInTargetSpace)
        {
            return boundaryRadius;
        }

        return boundaryRadius * Mathf.Abs(target.lossyScale.x);
    }

    private void OnDrawGizmos()
    {
        if (target == null)
        {
            return;
        }

        Vector3 idealPos = GetIdealPosition();

        // Max wander distance
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(idealPos, GetWorldRadius());

        // Where the eye actually is relative to its ideal spot
        Gizmos.color = Color.red;
        Gizmos.DrawLine(idealPos, transform.position);
    }
}
