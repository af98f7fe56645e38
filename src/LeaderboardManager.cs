/*
 * Shows the board from the level-completed scene tool as instantiated row prefabs. Start
 * subscribes to OnBoardChanged and also draws any board that is already built, so a board finished
 * earlier is not missed; OnDestroy unsubscribes. Each Display clears the container and rebuilds it
 * from SelectVisible. A separator is added before the gap row when a separator prefab is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.SceneManagement;

/// <summary>
/// Fills the board with the level leaderboard, showing at most maxRows rows
/// and an optional separator before the rows around the current run.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Transform entryContainer;
    [SerializeField] private LeaderboardRowUI entryPrefab;
    [Tooltip("Optional. Placed between the top of the board and the rows around the current run (not counted in Max Rows).")]
    [SerializeField] private GameObject separatorPrefab;

    [Header("Layout")]
    [SerializeField, Min(1)] private int maxRows = 12;
    [Tooltip("When the current run is below the top rows, how many neighbours to show above and below it.")]
    [SerializeField, Min(0)] private int rowsAroundRun = 2;

    private LevelCompletedSceneTool levelCompletedScene;

    private void Start()
    {
        // Without the scene tool, nothing is subscribed and the container stays as it is.
        levelCompletedScene = Welradex.Singleton<LorroRa.APS>.instance.GetTool<LevelCompletedSceneTool>();
        if (levelCompletedScene == null)
        {
            return;
        }

        levelCompletedScene.OnBoardChanged += Display;
        if (levelCompletedScene.Board != null)
        {
            Display(levelCompletedScene.Board);
        }
    }

    private void OnDestroy()
    {
        if (levelCompletedScene != null)
        {
            levelCompletedScene.OnBoardChanged -= Display;
        }
    }

    private void Display(LeaderboardBoard board)
    {
        Clear();
        var visible = LeaderboardBuilder.SelectVisible(board, maxRows, rowsAroundRun, out int gapIndex);
        for (int i = 0; i < visible.Count; i++)
        {
            if (i == gapIndex && separatorPrefab != null)
            {
                Instantiate(separatorPrefab, entryContainer);
            }
            Instantiate(entryPrefab, entryContainer).Setup(visible[i]);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old children are still under the
    /// container while the new rows are added in the same Display call.
    /// </summary>
    private void Clear()
    {
        foreach (Transform child in entryContainer)
        {
            Destroy(child.gameObject);
        }
    }
}
