using System.Collections;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Tool attached to LooseScene to manage the loosing scene scripts
/// </summary>
public class LevelCompletedLooseTool : MonoBehaviour, IAPSTool
{
    [SerializeField] Transform cameraLoosePosition;
    [SerializeField] GameObject uiSpecific;
    [SerializeField] GameObject music;

    LevelCompletedSceneTool _levelCompleted;

    #region UNITY CALLS

    void Awake()
    {
        //register this class to the APS
        Welradex.Singleton<APS>.instance.RegisterTool(this);

        // hide Loose ui
        if (uiSpecific != null)
        {
            // Hidden until Start knows the run is a loss.
            uiSpecific.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if(Welradex.Singleton<APS>.isActive)
            Welradex.Singleton<APS>.instance.RemoveTool(this);
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        //get level completed script
        _levelCompleted = Welradex.Singleton<APS>.instance.GetTool<LevelCompletedSceneTool>();

        // IsWin is false when there is no result, so a missing result shows the lose UI.
        if (!_levelCompleted.IsWin)
        {
            Debug.Log("Player got a worse score : LOOSE", this);

            // display Loose ui
            if (uiSpecific != null)
            {
                uiSpecific.SetActive(true);
            }

            // activate the music
            if (music != null)
            {
                music.SetActive(true);
            }

            // set camera at the end of level
            Camera camera = Camera.main;
            if(camera != null && cameraLoosePosition != null)
            {
                // Only the lose screen moves the camera.
                camera.transform.SetPositionAndRotation(cameraLoosePosition.position, cameraLoosePosition.rotation);
            }
        }
        yield return null;
    }
    #endregion
}
