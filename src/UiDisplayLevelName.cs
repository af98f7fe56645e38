using TMPro;
using UnityEngine;
using LorroRa;

/// <summary>
/// Ui class that stores the code for displaying the name of a level
/// </summary>
public class UiDisplayLevelName : MonoBehaviour
{

    [SerializeField] TextMeshProUGUI displayLevel;

    private void Awake()
    {
        // Falls back to a message when no level is loaded.
        LorroRa.SceneManagement.LevelData loadedLevel = Welradex.Singleton<APS>.instance.LevelDataSystem.currentlyLoadedLevel;
        if (loadedLevel != null)
        {
            displayLevel.text = loadedLevel.LevelName;
        }
        else
        {
            displayLevel.text = "Level not found!";
        }
    }
}
