using UnityEngine;


/// <summary>
/// Bootstrapper component that destroys itself in Awake.
/// (That it is destroyed in Awake is okay because it is not meant to be around on scene
/// level anyway, just a bootstrapper.)
/// </summary>
[DisallowMultipleComponent]
public class EditorFramerateCap : MonoBehaviour {

    /// <summary>
    /// Removes only this component. The GameObject stays.
    /// </summary>
    private void Awake() {
        Destroy(this);
    }
}
