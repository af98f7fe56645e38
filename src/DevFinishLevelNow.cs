using UnityEngine;
using LorroRa;

/// <summary>
/// Dev helper, not for the final build: right-click its Inspector (or its component's "..." menu) >
/// "FinishLevelNow" in play mode forces the victory flow, without touching checkpoints or the door.
/// </summary>
public class DevFinishLevelNow : MonoBehaviour
{
    [ContextMenu("FinishLevelNow")]
    public void FinishLevelNow()
    {
        // Outside play mode the menu entry does nothing.
        if (Application.isPlaying)
            APS.instance.GetTool<LevelLogicTool>().DebugFinishLevel();
    }
}
