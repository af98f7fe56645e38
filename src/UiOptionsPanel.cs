/*
 * Binds sliders, a toggle and a reset button to OptionsTool. A control change calls the matching
 * Change method, and the tool's events write current values back into the controls without
 * re-notifying them, so no loop forms. Control listeners are added in Awake and removed in
 * OnDestroy, while the tool events are subscribed only while the panel is enabled, and each enable
 * refreshes all three displays. Without an OptionsTool the component disables itself and every
 * later hook returns early.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LorroRa;

public class UiOptionsPanel : MonoBehaviour {
    [Header("Sensitivity")]
    [SerializeField] private Slider sliderSensitivity;
    [SerializeField] private TMP_Text textSensitivity;
    /// <summary>
    /// x is the slider minimum and y the maximum.
    /// </summary>
    [SerializeField] private Vector2 rangeSensitivity = new Vector2(0.2f, 3f);

    [Header("FOV")]
    [SerializeField] private Slider sliderFov;
    [SerializeField] private TMP_Text textFov;
    [SerializeField] private Vector2 rangeFov = new Vector2(40, 120);

    [Header("Fisheye")]
    [SerializeField] private Toggle toggleFisheye;

    [Header("Reset")]
    [SerializeField] private Button buttonReset;

    private OptionsTool _options;

    private void Awake() {
        _options = APS.instance != null
            ? APS.instance.GetTool<OptionsTool>()
            : null;

        if (_options == null) {
            Debug.LogError("[UiOptionsPanel] OptionsTool not found.", this);
            enabled = false;
            return;
        }

        if (sliderSensitivity != null) {
            // The slider clamps to this range while the label shows the raw value, so a stored FOV
            // of 130 shows the slider at 120 and the text "130".
            sliderSensitivity.minValue = rangeSensitivity.x;
            sliderSensitivity.maxValue = rangeSensitivity.y;
            // Method-group listeners compare by target and method, so the matching RemoveListener
            // calls in OnDestroy detach these.
            sliderSensitivity.onValueChanged.AddListener(_options.ChangeSensitivity);
        }

        if (sliderFov != null) {
            sliderFov.minValue = rangeFov.x;
            sliderFov.maxValue = rangeFov.y;
            sliderFov.onValueChanged.AddListener(_options.ChangeFov);
        }

        if (toggleFisheye != null)
            toggleFisheye.onValueChanged.AddListener(_options.ChangeFisheye);

        // Reset raises all three tool events, so every display refreshes through the subscriptions
        // made in OnEnable.
        if (buttonReset != null)
            buttonReset.onClick.AddListener(_options.Reset);
    }

    private void OnEnable() {
        if (_options == null) return;

        _options.OnMouseSensitivityChanged += DisplaySensitivity;
        _options.OnVerticalFovChanged += DisplayFov;
        _options.OnFisheyeViewChanged += DisplayFisheye;

        // Changes made while the panel was disabled reached no handler here, so the displays are
        // refreshed on every enable.
        DisplaySensitivity();
        DisplayFov();
        DisplayFisheye();
    }

    private void OnDisable() {
        if (_options == null) return;

        _options.OnMouseSensitivityChanged -= DisplaySensitivity;
        _options.OnVerticalFovChanged -= DisplayFov;
        _options.OnFisheyeViewChanged -= DisplayFisheye;
    }

    private void OnDestroy() {
        if (_options == null) return;

        if (sliderSensitivity != null)
            sliderSensitivity.onValueChanged.RemoveListener(_options.ChangeSensitivity);

        if (sliderFov != null)
            sliderFov.onValueChanged.RemoveListener(_options.ChangeFov);

        if (toggleFisheye != null)
            toggleFisheye.onValueChanged.RemoveListener(_options.ChangeFisheye);

        if (buttonReset != null)
            buttonReset.onClick.RemoveListener(_options.Reset);
    }

    private void DisplaySensitivity() {
        float val = _options.CurrentMouseSensitivity;

        // Without notify, onValueChanged would call ChangeSensitivity again, saving and raising
        // the event once more.
        if (sliderSensitivity != null)
            sliderSensitivity.SetValueWithoutNotify(val);

        if (textSensitivity != null)
            textSensitivity.text = val.ToString("F2");
    }

    private void DisplayFov() {
        float val = _options.CurrentVerticalFov;

        if (sliderFov != null)
            sliderFov.SetValueWithoutNotify(val);

        if (textFov != null)
            textFov.text = val.ToString("F0");
    }

    private void DisplayFisheye() {
        if (toggleFisheye != null)
            toggleFisheye.SetIsOnWithoutNotify(_options.CurrentUseFisheyeView);
    }
}
