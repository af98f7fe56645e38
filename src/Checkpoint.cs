using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Trigger zone the player must reach, in order, during the stunt zone. States and colors:
/// locked = red, next = blue, reached = invisible.
///
/// The renderers and the number are tinted at runtime (material instances are created so the
/// prefab's materials are never modified).
///
/// Setup for the number: a 3D 'Text - TextMeshPro' object (not the UI one) as a child, sitting at
/// the whole object's center, ScreenSizeBillboard on it, and the CheckpointXRay material assigned
/// to numberMaterial.
/// </summary>
public class Checkpoint : PlayerTrigger
{
    public enum State
    {
        Locked,
        Next,
        Reached,
    }

    [Tooltip("Alpha controls how see-through the checkpoint is.")]
    [SerializeField] Color lockedColor = new Color(1f, 0.2f, 0.2f, 0.35f);
    [SerializeField] Color nextColor = new Color(0.2f, 0.5f, 1f, 0.35f);

    [Tooltip("Where the player's pivot is placed when respawning at this checkpoint. " +
             "Put it slightly above the ground. Only its position is used: the rotation is " +
             "the one the player had when entering the checkpoint.")]
    [SerializeField] Transform respawnPoint;

    [Header("Number")]
    [Tooltip("A 3D 'Text - TextMeshPro' child (not the UI one), with ScreenSizeBillboard on it.")]
    [SerializeField] TMP_Text numberLabel;
    [Tooltip("A material using Jam/CheckpointXRay. Its texture is replaced by the font atlas at runtime.")]
    [SerializeField] Material numberMaterial;

    // One material instance shared by every number of the level
    static Material _sharedNumberMaterial;

    CheckpointTool _tool;
    Renderer[] _renderers;

    /// <summary>
    /// Respawn pivot position, or the checkpoint's own transform when no respawn point is set.
    /// </summary>
    public Transform RespawnPoint => respawnPoint != null ? respawnPoint : transform;

    public State CurrentState { get; private set; }

    /// <summary>Called by CheckpointTool once at startup, before any SetState.</summary>
    public void Init(CheckpointTool tool, int number)
    {
        _tool = tool;

        if (respawnPoint == null)
        {
            Debug.LogWarning(
                $"Checkpoint '{name}': no respawn point set, the checkpoint's own position will be used.",
                this);
        }

        SetupNumber(number);
    }

    void SetupNumber(int number)
    {
        if (numberLabel == null) return;

        numberLabel.text = number.ToString();

        if (numberMaterial == null) return;

        if (_sharedNumberMaterial == null)
        {
            // The queue is one above Transparent so the number draws after the see-through
            // checkpoint bodies. Culling is off so the number also shows from behind.
            _sharedNumberMaterial = new Material(numberMaterial) { renderQueue = (int)RenderQueue.Transparent + 1 };
            _sharedNumberMaterial.mainTexture = numberLabel.font.atlasTexture;
            // Vertex color on and main color white let numberLabel.color, set in SetColor, tint
            // the number.
            _sharedNumberMaterial.SetFloat("_UseVertexColor", 1f);
            _sharedNumberMaterial.SetFloat("_Cull", (float)CullMode.Off);
            _sharedNumberMaterial.color = Color.white;
        }

        numberLabel.fontSharedMaterial = _sharedNumberMaterial;
    }

    public void SetState(State state)
    {
        CurrentState = state;

        switch (state)
        {
            case State.Locked:
                // SetActive(true) is needed because Reached deactivates the object. Going back to
                // Locked or Next must show it again.
                gameObject.SetActive(true);
                SetColor(lockedColor);
                break;
            case State.Next:
                gameObject.SetActive(true);
                SetColor(nextColor);
                break;
            case State.Reached:
                // Deactivating the whole object also removes its trigger, so a reached checkpoint
                // cannot be entered again.
                gameObject.SetActive(false);
                break;
        }
    }

    void SetColor(Color color)
    {
        if (_renderers == null)
        {
            // Cached on first use and includes inactive children. The TMP renderer is left out so
            // the number keeps the shared number material.
            _renderers = GetComponentsInChildren<Renderer>(true)
                .Where(r => r.GetComponent<TMP_Text>() == null)
                .ToArray();
        }

        // Reading r.material creates a per-renderer instance the first time, so the prefab's
        // shared material is not changed.
        foreach (var r in _renderers) r.material.color = color;

        // the 3D number always shows at full alpha
        if (numberLabel != null) numberLabel.color = new Color(color.r, color.g, color.b, 1f);
    }

    protected override void OnPlayerEnter()
    {
        // Before Init, _tool is null and entering does nothing.
        if (_tool != null) _tool.TryReach(this);
    }
}
