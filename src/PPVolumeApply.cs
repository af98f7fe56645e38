using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using LorroRa;

/// <summary>
/// Applies the fisheye preference to the post-processing <see cref="Volume"/> it is placed on.
/// The state is taken over on enable (so a reloaded scene reacts to the current preference) and
/// updated whenever the preference changes on <see cref="OptionsTool"/>.
/// </summary>
public class PPVolumeApply : MonoBehaviour
{
    [SerializeField] private Volume volume;

    private OptionsTool _options;
    private PaniniProjection _panini;

    private void Awake()
    {
        if (volume == null)
        {
            volume = GetComponent<Volume>();
        }

        if (volume == null)
        {
            Debug.LogError("No Volume found.", this);
            enabled = false;
            return;
        }

        // Without the options tool there is nothing to follow, so the component disables itself.
        _options = APS.instance != null ? APS.instance.GetTool<OptionsTool>() : null;
        if (_options == null)
        {
            Debug.LogError("[PPVolumeApply] OptionsTool not found.", this);
            enabled = false;
            return;
        }

        var profile = volume.profile;
        // The effect is added to the profile when it is missing, so the toggle always has an
        // override to flip.
        if (!profile.TryGet(out _panini))
        {
            _panini = profile.Add<PaniniProjection>(true);
        }

        // The parameter is always part of the override so toggling the effect only flips 'active'.
        _panini.distance.overrideState = true;
        ApplyFisheye();
    }

    private void OnEnable()
    {
        // Null only when Awake bailed out, in which case there is nothing to subscribe to.
        if (_options == null)
        {
            return;
        }

        // This subscription is paired with the unsubscription in OnDisable, so a disabled volume
        // stops reacting.
        _options.OnFisheyeViewChanged += ApplyFisheye;

        // Pick up the current preference, also after the scene was re-entered (e.g. restart).
        ApplyFisheye();
    }

    private void OnDisable()
    {
        if (_options == null)
        {
            return;
        }

        _options.OnFisheyeViewChanged -= ApplyFisheye;
    }

    private void ApplyFisheye()
    {
        // Only the override's active flag changes. The distance keeps the value set in the
        // profile.
        _panini.active = _options.CurrentUseFisheyeView;
    }
}
