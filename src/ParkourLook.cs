using LorroRa;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// Camera look: horizontal rotation on the player, vertical pitch and its limits
/// on the playerCamera.
/// </summary>
[RequireComponent(typeof(ParkourController))]
[DisallowMultipleComponent]
public class ParkourLook : MonoBehaviour
{
    [Tooltip("Used only when OptionsTool isn't available.")]
    [SerializeField] private float fallbackMouseSensitivity = 2f;

    [Tooltip("How far past straight up (world Y) the camera can tilt, in degrees.")]
    [SerializeField, Range(0f, 60f)] private float lookUpBeyondVertical = 20f;
    [Tooltip("Maximum downward pitch, in degrees.")]
    [SerializeField, Range(0f, 89f)] private float maxLookDown = 89f;

    private ParkourController motor;
    private OptionsTool _optionsTool;
    private float cameraPitch;

    public float Pitch => cameraPitch;
    /// <summary>
    /// Negative pitch tilts the camera up. With lookUpBeyondVertical 20 the limit is -110°, which
    /// is 20° past straight up.
    /// </summary>
    private float MinPitch => -(90f + lookUpBeyondVertical);

    private void Awake()
    {
        motor = GetComponent<ParkourController>();
    }

    private void Start()
    {
        APS aps = APS.instance;

        aps.GetTool<MouseLockTool>().SetCursorLock(true);

        _optionsTool = aps.GetTool<OptionsTool>();
    }

    /// <summary>Called by the motor each frame to apply the look input.</summary>
    public void Tick()
    {
        float sensitivity = _optionsTool != null ? _optionsTool.CurrentMouseSensitivity : fallbackMouseSensitivity;

        Vector2 look = motor.Inputs.LookDelta * sensitivity;

        // Yaw turns the whole player, so movement follows it. Pitch only turns the camera.
        transform.Rotate(Vector3.up * look.x);

        // Mouse up (positive y) lowers the pitch, which tilts the camera up.
        cameraPitch = Mathf.Clamp(cameraPitch - look.y, MinPitch, maxLookDown);
        ApplyPitch();
    }

    /// <summary>Directly sets the camera pitch, clamped to the look limits.</summary>
    public void SetPitch(float pitch)
    {
        cameraPitch = Mathf.Clamp(pitch, MinPitch, maxLookDown);
        ApplyPitch();
    }

    private void ApplyPitch()
    {
        Transform cam = motor.playerCamera;
        if (cam != null) cam.localRotation = Quaternion.AngleAxis(cameraPitch, Vector3.right);
    }
}
