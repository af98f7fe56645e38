/*
 * Refreshes the text once in Start, then on every OnCountChanged event, and unsubscribes in
 * OnDestroy.
 */
using Welradex;
using TMPro;
using UnityEngine;
using LorroRa;

/// <summary>Displays the <c>{collected}/{total}</c> collectibles of the running level.</summary>
public class UiDisplayCollectible : MonoBehaviour
{
    [SerializeField] private TMP_Text uiCollectible;

    private CollectibleTool _collectibleTool;

    private void Start()
    {
        _collectibleTool = APS.instance.GetTool<CollectibleTool>();
        // Without the tool, the text keeps its authored value.
        if (_collectibleTool == null)
            return;

        _collectibleTool.OnCountChanged += UpdateDisplay;
        UpdateDisplay();
    }

    private void OnDestroy()
    {
        if (_collectibleTool != null)
            _collectibleTool.OnCountChanged -= UpdateDisplay;
    }

    private void UpdateDisplay()
    {
        // For example, 2 of 5 collected reads "2/5". uiCollectible must be assigned.
        uiCollectible.text = $"{_collectibleTool.CollectedCount}/{_collectibleTool.TotalCount}";
    }
}
