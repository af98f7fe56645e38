using UnityEngine;
using LorroRa;

/// <summary>
/// Drives the attached camera's vertical field of view from <see cref="OptionsTool"/>.
/// Attach this to any camera you want the option to affect.
/// </summary>
public class CameraFovOption : MonoBehaviour
{
    Camera _camera;
    OptionsTool _options;

    void Awake()
    {
        _camera = GetComponent<Camera>();
        // With no APS or no OptionsTool the component disables itself and keeps _options null, so
        // OnEnable and OnDisable skip the subscription.
        _options = APS.instance != null ? APS.instance.GetTool<OptionsTool>() : null;

        if (_options == null)
        {
            Debug.LogError("[CameraFovOption] OptionsTool not found.", this);
            enabled = false;
            return;
        }

        ApplyFov();
    }

    void OnEnable()
    {
        if (_options == null) return;
        // OnEnable runs after Awake, so _options is set here. Applying again picks up any change
        // made while the component was disabled.
        _options.OnVerticalFovChanged += ApplyFov;
        ApplyFov();
    }

    void OnDisable()
    {
        if (_options == null) return;
        _options.OnVerticalFovChanged -= ApplyFov;
    }

    void ApplyFov()
    {
        _camera.fieldOfView = _options.CurrentVerticalFov;
    }
}
