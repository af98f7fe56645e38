/*
 * Draws the grapple rope as a cube that Awake creates on its own, with no parent and no collider,
 * and that LateUpdate shows only while the GrappleAbility reports attached. Each frame the cube is
 * centred between the origin and the rope's far end, aimed along that span and stretched to its
 * length. After AttachTime, the far end slides from the origin to the anchor over throwTime.
 */
using UnityEngine;

/// <summary>
/// Simple rope: a cube stretched between the player and the anchor while the
/// hook is attached. No end caps or tip point — just the line.
/// </summary>
public class GrappleLineVisual : MonoBehaviour
{
    [Tooltip("Leave empty to use the GrappleAbility found in parents.")]
    [SerializeField]
    private GrappleAbility grapple;

    [Header("Origin")]
    [Tooltip("Where the rope starts (a hand bone later). Empty: the aim camera + Origin Offset.")]
    [SerializeField]
    private Transform lineOrigin;

    [Tooltip("Offset in the aim camera's local space, so the rope doesn't start exactly on the crosshair.")]
    [SerializeField]
    private Vector3 originOffset = new Vector3(0.25f, -0.3f, 0.4f);

    [Header("Look")]
    [SerializeField]
    private float thickness = 0.04f;

    [Tooltip("Optional. Empty = the default cube material.")]
    [SerializeField]
    private Material material;

    [Tooltip("Time for the line to reach the anchor after a throw. 0 = instant.")]
    [SerializeField]
    private float throwTime = 0.08f;

    private Transform line;

    private void Awake()
    {
        if (grapple == null)
        {
            grapple = GetComponentInParent<GrappleAbility>();
        }

        if (grapple == null)
        {
            Debug.LogError($"{name}: GrappleLineVisual found no GrappleAbility. Assign it in the inspector.", this);
            enabled = false;
            return;
        }

        // A cube primitive is one unit on each side and centred on its pivot. Centring it between
        // the two ends and scaling Z by the distance makes it run exactly from end to end.
        GameObject segment = GameObject.CreatePrimitive(PrimitiveType.Cube);
        segment.name = "GrappleLine";
        segment.layer = LayerMask.NameToLayer("Ignore Raycast");
        Destroy(segment.GetComponent<Collider>());

        Renderer rend = segment.GetComponent<Renderer>();
        rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        if (material != null)
        {
            rend.sharedMaterial = material;
        }

        line = segment.transform;
        // Hidden until the hook first attaches.
        line.gameObject.SetActive(false);
    }

    /// <summary>
    /// The cube is a separate root object, so it must be hidden here and destroyed in OnDestroy;
    /// disabling or destroying this component alone would leave it in the scene.
    /// </summary>
    private void OnDisable()
    {
        if (line != null)
        {
            line.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (line != null)
        {
            Destroy(line.gameObject);
        }
    }

    private void LateUpdate()
    {
        // grapple is non-null here, because Awake disables the component, which stops LateUpdate,
        // whenever it finds none.
        if (!grapple.IsAttached)
        {
            if (line.gameObject.activeSelf)
            {
                line.gameObject.SetActive(false);
            }

            return;
        }

        Vector3 from = lineOrigin != null
            ? lineOrigin.position
            : grapple.AimTransform.TransformPoint(originOffset);

        // The rope flies out toward the hook instead of snapping to it
        Vector3 to = Vector3.Lerp(from, grapple.AnchorPoint,
            throwTime > 0f ? Mathf.Clamp01((Time.time - grapple.AttachTime) / throwTime) : 1f);

        // With throwTime 0.08, 0.04 s after AttachTime the far end sits halfway to the anchor, so
        // span covers half of the full rope.
        Vector3 span = to - from;
        float length = span.magnitude;

        // A near-zero span has no usable direction for LookRotation, so the rope is hidden
        // instead.
        if (length < 0.001f)
        {
            line.gameObject.SetActive(false);
            return;
        }

        line.gameObject.SetActive(true);
        line.SetPositionAndRotation(from + span * 0.5f, Quaternion.LookRotation(span));
        // For example, thickness 0.04 and a 10 m span give a 0.04 × 0.04 × 10 box.
        line.localScale = new Vector3(thickness, thickness, length);
    }
}
