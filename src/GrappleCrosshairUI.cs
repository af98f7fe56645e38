using UnityEngine;

/// <summary>
/// Swaps the crosshair art while a hookable surface is under it: the normal
/// crosshair changes to the hook one when <see cref="SetCanHook"/> is given true,
/// and goes back when it is given false.
///
/// Registers itself as an IAPSTool so other scripts can find it. Place it in the
/// scene (under the canvas that holds the crosshair).
/// </summary>
public class GrappleCrosshairUI : MonoBehaviour, LorroRa.Scripts.Utilities.IAPSTool
{
    [Tooltip("Shown only while a hookable surface is under the crosshair.")]
    [SerializeField]
    private GameObject hookCrosshair;

    [Tooltip("Optional: the normal crosshair, hidden while the hook crosshair is shown.")]
    [SerializeField]
    private GameObject defaultCrosshair;

    private bool canHook;

    public bool CanHook => canHook;

    private void Awake()
    {
        // Hides the hook crosshair and shows the default one from the start, since SetCanHook
        // skips values equal to the current one.
        ApplyState();
        Welradex.Singleton<LorroRa.APS>.instance.RegisterTool(this, false);
    }

    private void OnDestroy()
    {
        // Only unregisters while the APS singleton is still active; otherwise instance is not
        // touched.
        if (Welradex.Singleton<LorroRa.APS>.isActive)
        {
            Welradex.Singleton<LorroRa.APS>.instance.RemoveTool(this);
        }
    }

    public void SetCanHook(bool value)
    {
        // Repeated calls with the same value change nothing and skip SetActive.
        if (value == canHook)
        {
            return;
        }

        canHook = value;
        ApplyState();
    }

    private void ApplyState()
    {
        if (hookCrosshair != null)
        {
            hookCrosshair.SetActive(canHook);
        }

        if (defaultCrosshair != null)
        {
            defaultCrosshair.SetActive(!canHook);
        }
    }
}
