/*
 * Deletes all PlayerPrefs, level progress and tool state, then saves at once instead of waiting on
 * the Prefs delay before returning to the menu.
 */
using UnityEngine;
using LorroRa;
using LorroRa.Scripts.Utilities;

public class ResetEverythingTool : MonoBehaviour, IAPSTool {
    public void ResetAll() {
        PlayerPrefs.DeleteAll();
        APS.instance.LevelDataSystem.ResetAllProgress();
        APS.instance.ResetAllTools();
        PlayerPrefs.Save();
        Debug.LogWarning("All settings and saved data has been reset.");
        APS.instance.LevelDataSystem.GoToMenu();
    }
}
