using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Pause menu overlay. Toggles with the menu key (an input action reference),
/// pauses by setting Time.timeScale to 0. <br/>
/// The cursor is locked and unlocked through the MouseLockTool, resolved at
/// runtime from APS; without it the panel sets the cursor state itself.
/// </summary>
public class PausePanel : MonoBehaviour, IAPSTool
{
    [Header("Input")]
    [SerializeField] private InputActionReference callKeyMenu;

    [Header("UI References")]
    [SerializeField] private GameObject pauseMenuUI;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button menuButton;

    private MouseLockTool _mouseLock;
    private bool _isLeavingLevel;

    public bool IsPaused { get; private set; }

    public event Action OnResumeGame;

    private void Awake()
    {
        continueButton.onClick.AddListener(Resume);
        restartButton.onClick.AddListener(Restart);
        menuButton.onClick.AddListener(ReturnToMenu);

        // Start unpaused.
        IsPaused = false;
        pauseMenuUI.SetActive(false);
        // Forces normal time whenever the panel wakes, whatever state the previous scene left
        // behind.
        Time.timeScale = 1f;

        // Registered so other tools can find the panel through APS; OnDestroy removes it again.
        APS.instance.RegisterTool(this);
    }

    private void Start()
    {
        // The MouseLockTool may not be registered yet during Awake, resolve it here.
        _mouseLock = APS.instance.GetTool<MouseLockTool>();
        SetCursorLocked(true);
    }

    private void OnEnable()
    {
        if (callKeyMenu != null)
        {
            // Subscription is paired with OnDisable, so a disabled panel ignores the menu key.
            callKeyMenu.action.performed += HandleEscapePressed;
        }
    }

    private void OnDisable()
    {
        if (callKeyMenu != null)
        {
            callKeyMenu.action.performed -= HandleEscapePressed;
        }
    }

    private void OnDestroy()
    {
        // Never leave the game frozen.
        if (IsPaused)
        {
            Time.timeScale = 1f;
        }

        // The APS may be being destroyed at the same time, skip it then.
        if (APS.isActive)
        {
            APS.instance.RemoveTool(this);
        }
    }

    private void HandleEscapePressed(InputAction.CallbackContext context)
    {
        // While the scene is switching, the menu key does nothing.
        if (_isLeavingLevel)
        {
            return;
        }

        SetMenuState(!IsPaused);
    }

    /// <summary>
    /// Opens or closes the pause overlay and synchronises Time.timeScale and cursor state.
    /// </summary>
    /// <param name="isOpen">True to show the pause panel and stop gameplay time, false to resume gameplay.</param>
    public void SetMenuState(bool isOpen)
    {
        // Ignored once the level is being left.
        if (_isLeavingLevel)
        {
            return;
        }

        IsPaused = isOpen;
        pauseMenuUI.SetActive(isOpen);
        // At timeScale 0, scaled time stops for gameplay. Unscaled time, such as the music fades,
        // keeps running.
        Time.timeScale = isOpen ? 0f : 1f;
        SetCursorLocked(!isOpen);
    }

    private void SetCursorLocked(bool locked)
    {
        // Resolve on demand if the tool was not available yet.
        if (_mouseLock == null && APS.isActive)
        {
            _mouseLock = APS.instance.GetTool<MouseLockTool>();
        }

        if (_mouseLock != null)
        {
            _mouseLock.SetCursorLock(locked);
            return;
        }

        // Fallback so the panel still works without a MouseLockTool.
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;
    }

    #region Button Methods

    private void Resume()
    {
        SetMenuState(false);
        // OnResumeGame fires only from the Continue button. Closing the menu with the menu key
        // does not raise it.
        OnResumeGame?.Invoke();
    }

    private void Restart()
    {
        LeaveLevel(() => APS.instance.LevelDataSystem.RestartLevel());
    }

    private void ReturnToMenu()
    {
        LeaveLevel(() => APS.instance.LevelDataSystem.GoToMenu());
    }

    // Shared prelude of both exits from the level: stop listening for the menu key,
    // restore gameplay time, then hand over to the level data service.
    private void LeaveLevel(Action loadScene)
    {
        if (_isLeavingLevel)
        {
            return;
        }

        // Set before loading, so a second click or a menu key press during the switch is ignored.
        _isLeavingLevel = true;

        if (callKeyMenu != null)
        {
            callKeyMenu.action.performed -= HandleEscapePressed;
        }

        IsPaused = false;
        // Restored before the load call, so the next scene does not start frozen.
        Time.timeScale = 1f;

        loadScene();
    }

    #endregion
}
