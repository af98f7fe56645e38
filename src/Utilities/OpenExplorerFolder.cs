using System.IO;
using UnityEngine;

namespace LorroRa.Utilities
{
    public class OpenExplorerFolder : MonoBehaviour
    {
        [SerializeField]
        private string folderName = "";

        /// <summary>
        /// Attempts to OpenPath the StreamingAssets folder using the OS default file explorer
        /// </summary>
        public void OpenStreamingAssets()
        {
            // Get absolute path
            string path = Path.Combine(Application.streamingAssetsPath, folderName);
            // Resolves ".." segments, so the result can lie outside StreamingAssets.
            path = Path.GetFullPath(path);

            // Perform an explorer OpenPath of the folder to view it
            if (Directory.Exists(path))
                Application.OpenURL("file://" + path);
            else
                Debug.LogError("Path doesn't exist: " + path);
        }
    }
}
