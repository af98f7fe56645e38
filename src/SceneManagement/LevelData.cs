/*
 * Per-level asset holding a scene, a picture, a display name, a win threshold, a save key and
 * music settings, all exposed read-only. ApiName is the key for the level's save folder and cached
 * progress, so changing it on an asset makes the level read a different folder.
 */
using Tymski;
using UnityEngine;

namespace LorroRa.SceneManagement
{
    [CreateAssetMenu(fileName = "NewLevelData", menuName = "ScriptableObjects/LevelData", order = 1)]
    public class LevelData : ScriptableObject
    {
        [SerializeField]
        private SceneReference scene;  

        [SerializeField]
        private Texture tutorialImage; 

        [SerializeField]
        private string levelName;

        /// <summary>
        /// LevelResult.IsWin counts a win only when FinalTime is strictly below this value.
        /// </summary>
        [SerializeField]
        private float thresholdWin = 60f; // Default threshold for winning (60 seconds = 1 minute)

        [SerializeField]
        private string apiName;

        [SerializeField]
        private AudioClip levelMusic;

        [SerializeField]
        private float musicVolume = 1f;

        public string ScenePath => scene.ScenePath;
        public Texture LevelThumbnail => tutorialImage;
        public string LevelName => levelName;
        public string ApiName => apiName;
        public float ThresholdWin => thresholdWin;
        public AudioClip LevelMusic => levelMusic;
        public float MusicVolume => musicVolume;
    }
}
