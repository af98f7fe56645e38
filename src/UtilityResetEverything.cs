/*
 * Lets the inspector context menu run ResetEverythingTool.ResetAll, and does nothing when that
 * tool is not found.
 */
using UnityEngine;
using LorroRa;

public class UtilityResetEverything : MonoBehaviour {
    [ContextMenu("ResetEverything")]
    public void ResetEverything() {
        ResetEverythingTool resetEverythingTool = APS.instance.GetTool<ResetEverythingTool>();

        if (resetEverythingTool != null) {
            resetEverythingTool.ResetAll();
        }
    }
}
