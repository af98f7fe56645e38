/*
 * Stores mouse sensitivity, vertical field of view and a fisheye flag, loading them from
 * PlayerPrefs in CallOnceFirst with the serialized values as fallbacks. Each Change method sets
 * one value, writes its key, schedules a Prefs save and raises that value's own event. Reset
 * restores the defaults, writes all three and raises all three events. Values are stored as given,
 * with no range check.
 */
using UnityEngine;
using LorroRa.Scripts.Utilities;

public class OptionsTool : MonoBehaviour, IAPSTool, ICallOnceFirst, IResettable {
    private const string SENSITIVITY_KEY = "MouseSensitivity";
    private const string FOV_KEY = "HorizontalFov";
    private const string FISHEYE_KEY = "UseFisheyeView";

    [Header("Default Settings")]
    [SerializeField] private float defaultMouseSensitivity = 1f;
    [SerializeField] private float defaultVerticalFov = 85f;
    /// <summary>
    /// Acts as the default for CurrentUseFisheyeView in CallOnceFirst and Reset; ChangeFisheye
    /// leaves it untouched.
    /// </summary>
    [SerializeField] private bool useFisheyeView = true;

    public float CurrentMouseSensitivity { get; private set; }
    public float CurrentVerticalFov { get; private set; }
    public bool CurrentUseFisheyeView { get; private set; }

    public event System.Action OnMouseSensitivityChanged;
    public event System.Action OnVerticalFovChanged;
    public event System.Action OnFisheyeViewChanged;

    public void CallOnceFirst() {
        CurrentMouseSensitivity = PlayerPrefs.GetFloat(SENSITIVITY_KEY, defaultMouseSensitivity);
        CurrentVerticalFov = PlayerPrefs.GetFloat(FOV_KEY, defaultVerticalFov);

        // The flag is kept as an int of 1 or 0, so any other stored value reads back as false.
        int defaultFishEyeValue = useFisheyeView ? 1 : 0;
        CurrentUseFisheyeView = PlayerPrefs.GetInt(FISHEYE_KEY, defaultFishEyeValue) == 1;
    }

    public void ChangeSensitivity(float newSensitivity) {
        CurrentMouseSensitivity = newSensitivity;
        PlayerPrefs.SetFloat(SENSITIVITY_KEY, CurrentMouseSensitivity);
        Prefs.SetDirty();
        OnMouseSensitivityChanged?.Invoke();
    }

    public void ChangeFov(float newFov) {
        CurrentVerticalFov = newFov;
        PlayerPrefs.SetFloat(FOV_KEY, CurrentVerticalFov);
        Prefs.SetDirty();
        OnVerticalFovChanged?.Invoke();
    }

    public void ChangeFisheye(bool isEnabled) {
        CurrentUseFisheyeView = isEnabled;
        PlayerPrefs.SetInt(FISHEYE_KEY, CurrentUseFisheyeView ? 1 : 0);
        Prefs.SetDirty();
        OnFisheyeViewChanged?.Invoke();
    }

    public void Reset() {
        CurrentMouseSensitivity = defaultMouseSensitivity;
        CurrentVerticalFov = defaultVerticalFov;
        CurrentUseFisheyeView = useFisheyeView;

        // Defaults are written rather than the keys deleted, so the next load reads these same
        // values even if the serialized defaults later differ.
        PlayerPrefs.SetFloat(SENSITIVITY_KEY, CurrentMouseSensitivity);
        PlayerPrefs.SetFloat(FOV_KEY, CurrentVerticalFov);
        PlayerPrefs.SetInt(FISHEYE_KEY, CurrentUseFisheyeView ? 1 : 0);
        Prefs.SetDirty();

        OnMouseSensitivityChanged?.Invoke();
        OnVerticalFovChanged?.Invoke();
        OnFisheyeViewChanged?.Invoke();
    }
}
