/*
 * Refreshes the text once in Start, then on every OnProgressChanged event, and unsubscribes in
 * OnDestroy.
 */
using Welradex;
using TMPro;
using UnityEngine;
using LorroRa;

/// <summary>Displays the <c>{reached}/{total}</c> checkpoints of the running level.</summary>
public class UiDisplayCheckpoint : MonoBehaviour
{
    [SerializeField] private TMP_Text uiCheckpoint;

    private CheckpointTool _checkpointTool;

    private void Start()
    {
        _checkpointTool = APS.instance.GetTool<CheckpointTool>();
        // Without the tool, the text keeps its authored value.
        if (_checkpointTool == null)
            return;

        _checkpointTool.OnProgressChanged += UpdateDisplay;
        UpdateDisplay();
    }

    private void OnDestroy()
    {
        if (_checkpointTool != null)
            _checkpointTool.OnProgressChanged -= UpdateDisplay;
    }

    private void UpdateDisplay()
    {
        // For example, 3 of 8 reached reads "3/8". uiCheckpoint must be assigned.
        uiCheckpoint.text = $"{_checkpointTool.ReachedCount}/{_checkpointTool.TotalCount}";
    }
}
