using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LorroRa;
using LorroRa.SceneManagement;

/// <summary>
/// Ce script gère le comportement et l'apparance des éléments des niveau de
/// la liste de niveaux.
/// </summary>
public class LevelDiv : MonoBehaviour
{
    [SerializeField] LevelData levelToUse;
    [SerializeField] Button button;
    [SerializeField] TextMeshProUGUI uiLevelName;
    [SerializeField] TextMeshProUGUI uiBestTime;
    [SerializeField] TextMeshProUGUI uiCollectible;
    [SerializeField] RawImage uiThumbnail;

    void Start()
    {
        // Listen to button clicks
        if (button != null)
        {
            // Removed in OnDestroy.
            button.onClick.AddListener(ButtonClick);
        }

        // Fill the level description
        if (uiThumbnail != null)
        {
            uiThumbnail.texture = levelToUse.LevelThumbnail;
        }
        if (uiLevelName != null)
        {
            uiLevelName.text = levelToUse.LevelName;
        }

        // Public so the list can refresh after the save changes.
        RefreshProgress();
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(ButtonClick);
        }
    }

    /// <summary>Updates the trial progress from the level save data.</summary>
    public void RefreshProgress()
    {
        LevelSaveData save = Welradex.Singleton<APS>.instance.LevelDataSystem.GetSave(levelToUse);

        if (uiBestTime != null)
        {
            // A null save passes a null best time to the formatter.
            uiBestTime.text = TimeFormat.Format(save?.BestTime);
        }
        if (uiCollectible != null)
        {
            // A level never completed shows "-".
            if (save == null || !save.HasBeenCompleted)
            {
                uiCollectible.text = "-";
            }
            else if (save.knownCollectibleCount > 0)
            {
                uiCollectible.text = $"{save.CollectedCount}/{save.knownCollectibleCount}";
            }
            else
            {
                // Total count unknown: show the collected count only.
                uiCollectible.text = save.CollectedCount.ToString();
            }
        }
    }

    /// <summary>
    /// Load the attached level
    /// </summary>
    public void ButtonClick()
    {
        // Without the transition tool, the level loads at once.
        VRHeadsetTransition headsetTransition = Welradex.Singleton<APS>.instance.GetTool<VRHeadsetTransition>(registerIfMissing: true);
        if (headsetTransition == null)
        {
            LoadLevel();
            return;
        }
        // The button is disabled only when PutOn returns true.
        if (headsetTransition.PutOn(LoadLevel) && button != null)
        {
            // The level loads once the headset is on, avoid a double click in between.
            button.interactable = false;
        }
    }

    private void LoadLevel()
    {
        Welradex.Singleton<APS>.instance.LevelDataSystem.GoToSpecificLevel(levelToUse);
    }
}
