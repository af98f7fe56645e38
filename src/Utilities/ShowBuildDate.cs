using TMPro;
using UnityEngine;

namespace LorroRa.Utilities
{
    /// <summary>
    /// Loads the date and time of the build from the attached file. TMPro
    /// </summary>
    public class ShowBuildDate : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text textComponent;

        private void Start()
        {
            // Loads a text asset named BuildDate from any Resources folder. Its text is shown as
            // is, including any trailing newline.
            TextAsset timeFile = Resources.Load<TextAsset>("BuildDate");

            if (timeFile != null)
            {

                // textComponent must be assigned, or this throws.
                textComponent.text = "Build: " + timeFile.text;
            }
            else
            {
                textComponent.text = "Build: Unknown";
            }
        }
    }
}
