/*
 * Turns a replay body into a ghost that does not interact with anything, tinted with one color and
 * carrying a name plate. Awake disables every collider and makes every rigidbody kinematic without
 * collisions. It also collects body renderers when none are assigned and caches the shader
 * property ids. Setup writes the color through a single MaterialPropertyBlock that all body
 * renderers share, so the shared materials stay untouched. SetVisible switches the visual object
 * and the label on or off. While the ghost is visible, LateUpdate turns the label toward the main
 * camera and hides it beyond the configured distance.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Root script of the ghost prefab. Strips the replay body of everything it should not have and
/// gives code easy access to the pieces that differ between ghosts:
/// the color-tinted renderers and the world-space name plate.
/// </summary>
[DisallowMultipleComponent]
[DefaultExecutionOrder(10000)]
public class GhostVisual : MonoBehaviour
{
    [Tooltip("World-space TextMeshPro (TextMeshPro, not TextMeshProUGUI) placed above the head.")]
    [SerializeField] private TMP_Text label;
    [Tooltip("Renderers tinted with the ghost color. Empty = every renderer in the prefab except the label.")]
    [SerializeField] private Renderer[] bodyRenderers;

    [Tooltip("Shader color properties to set: _BaseColor (URP/HDRP Lit), _Color (Built-in). Missing ones are ignored.")]
    [SerializeField] private string[] colorProperties = { "_BaseColor", "_Color" };

    [Tooltip("Label hidden beyond this distance from the camera. 0 = always visible.")]
    [SerializeField] private float labelMaxDistance = 0f;

	/// <summary>
	/// The object switched by SetVisible; if it is null, only the label is hidden.
	/// </summary>
	[SerializeField] private GameObject visual;

    [Tooltip("Point used to hide the ghost when it overlaps the camera, relative to the pivot. Roughly chest height.")]
    [SerializeField] private Vector3 centerOffset = new Vector3(0f, 1f, 0f);
    [SerializeField] private bool        billboardLabel = true;

    /// <summary>
    /// Transforming the offset means the point follows the ghost's rotation and scale.
    /// </summary>
    public Vector3 Center => transform.TransformPoint(centerOffset);

    /// <summary>
    /// Starts true, so a first SetVisible(true) changes nothing.
    /// </summary>
    private bool     _visible = true;
    private MaterialPropertyBlock _block;
    private int[]    _colorIds;

    private void Awake()
    {
        // Passing true also catches inactive children, which could otherwise be enabled later with
        // live colliders.
        foreach (var col in GetComponentsInChildren<Collider>(true))
            col.enabled = false;

        foreach (var rb in GetComponentsInChildren<Rigidbody>(true))
        {
            rb.isKinematic = true;
            rb.detectCollisions = false;
        }

        if (bodyRenderers == null || bodyRenderers.Length == 0)
        {
            var found = new System.Collections.Generic.List<Renderer>();
            foreach (var r in GetComponentsInChildren<Renderer>(true))
            {
                // Renderers under the label are skipped, so the name plate is not tinted with the
                // translucent body color.
                if (label != null && r.transform.IsChildOf(label.transform))
                    continue;
                found.Add(r);
            }
            bodyRenderers = found.ToArray();
        }

        // Ids are computed once, in the same order as colorProperties, so Setup only loops over
        // integers.
        _colorIds = new int[colorProperties.Length];
        for (var i = 0; i < colorProperties.Length; i++)
            _colorIds[i] = Shader.PropertyToID(colorProperties[i]);
    }

    /// <summary>Tints the body and sets the label. The color is expected to already contain the alpha.</summary>
    public void Setup(Color color, string text)
    {
        if (_block == null)
            _block = new MaterialPropertyBlock();

        // Setup relies on Awake having filled bodyRenderers.
        foreach (var r in bodyRenderers)
        {
            if (r == null)
                continue;

            // Reading the renderer's current block first keeps any other overrides it already had.
            // Only the color ids are then overwritten.
            r.GetPropertyBlock(_block);
            foreach (var id in _colorIds)
                _block.SetColor(id, color);
            r.SetPropertyBlock(_block);
        }

        if (label != null)
        {
            label.text = text;
            // The name plate keeps full brightness; only the body is translucent.
            label.color = new Color(color.r, color.g, color.b, 1f);
        }
    }

    /// <summary>Sets position and yaw directly.</summary>
    public void SetPose(Vector3 position, float yaw)
    {
        // Pitch and roll are always zero; only yaw comes from the caller.
        transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
    }
	
	public void SetVisible(bool visible)
	{
		if (_visible == visible)
			return;

		_visible = visible;

		if (visual != null)
			visual.SetActive(visible);
		if (label != null)
			label.enabled = visible;
	}

    private void LateUpdate()
    {
        // Hidden ghosts skip the distance check, which would otherwise switch the label back on
        // while SetVisible(false) is in effect.
        if (!_visible || label == null)
            return;

        var cam = Camera.main;
        if (cam == null)
            return;

        var camTransform = cam.transform;

        // Copying the camera's rotation, instead of pointing at its position, keeps the text
        // parallel to the screen.
        if (billboardLabel)
            label.transform.rotation = camTransform.rotation;

        if (labelMaxDistance > 0f)
        {
            // Squared distances avoid a square root. For example, a max distance of 20 is compared
            // as 400.
            var toCam = (label.transform.position - camTransform.position).sqrMagnitude;
            label.enabled = toCam <= labelMaxDistance * labelMaxDistance;
        }
    }
}
