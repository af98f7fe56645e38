using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// This class allows to enable and disable input action assets.
/// This can be useful, to disable player input, while dialog is playing.
/// </summary>
public class InputActionManager : MonoBehaviour
{
    /// <summary>
    /// The input action assets this manager will enable or disable.
    /// </summary>
    public List<InputActionAsset> actionAssets
    {
        get => m_ActionAssets;
        // A null list is rejected. Null entries inside the list are allowed and are skipped below.
        set => m_ActionAssets = value ?? throw new ArgumentNullException(nameof(value));
    }
    [SerializeField] [Tooltip("List of InputActionAssets that should be working with this manager.")]
    List<InputActionAsset> m_ActionAssets;
    
    protected void OnEnable()
    {
        // Input follows the component: enabling or disabling it enables or disables every listed
        // asset.
        EnableInput();
    }

    protected void OnDisable()
    {
        DisableInput();
    }

    public void EnableInput()
    {
        if (m_ActionAssets == null)
            return;
        foreach (var asset in m_ActionAssets)
        {
            if (asset != null)
                asset.Enable();
        }
    }

    public void DisableInput()
    {
        if (m_ActionAssets == null)
            return;
        foreach (var asset in m_ActionAssets)
        {
            if (asset != null)
                asset.Disable();
        }
    }
}
