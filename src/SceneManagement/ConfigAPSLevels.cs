/*
 * Editor-created asset that lists the level assets plus the menu and end scenes. TryFindLevel
 * searches the list by scene path, and the scene navigation loads the two scenes from it.
 */
using System.Collections.Generic;
using Tymski;
using UnityEngine;

namespace LorroRa.SceneManagement
{
    [CreateAssetMenu(fileName = "NewLevelData", menuName = "ScriptableObjects/ConfigAPSLevels", order = 1)]
    public class ConfigAPSLevels : ScriptableObject
    {
        // List of LevelData assets
        [SerializeField]
        private List<LevelData> levelDataAssets;
        
        //Main Menu scene  
        [SerializeField]
        private SceneReference menuScene;

        //End Scene to show after finishing levels
        [SerializeField]
        private SceneReference endScene;

        public List<LevelData> LevelDataAssets => levelDataAssets;
        public SceneReference MenuScene => menuScene;
        public SceneReference EndScene => endScene;

    }
}
