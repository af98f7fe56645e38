using System.Collections;
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

/// <summary>
/// Tool attached to WinScene to manage the winning scene scripts
/// </summary>
public class LevelCompletedWinTool : MonoBehaviour, IAPSTool
{
    [SerializeField] GameObject uiSpecific;
    [SerializeField] GameObject music;

    LevelCompletedSceneTool _levelCompleted;

    #region UNITY CALLS

    void Awake()
    {
        //register this class to the APS
        Welradex.Singleton<APS>.instance.RegisterTool(this);

        // hide Win ui
        if (uiSpecific != null)
        {
            // Hidden until Start knows the run is a win.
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

        // False when there is no result, so the win UI stays hidden.
        if (_levelCompleted.IsWin)
        {
            Debug.Log("Player got a better score : WIN", this);

            // display Win ui
            if (uiSpecific != null)
            {
                uiSpecific.SetActive(true);
            }

            // activate the music
            if (music != null)
            {
                music.SetActive(true);
            }
        }
        yield return null;
    }

    #endregion
}
