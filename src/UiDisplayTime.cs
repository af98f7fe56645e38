/*
 * Shows the timer's CurrentTime each LateUpdate as minutes, seconds and centiseconds.
 */
using Welradex;
using TMPro;
using UnityEngine;
using LorroRa;

public class UiDisplayTime : MonoBehaviour
{
    [SerializeField] private TMP_Text uiTimer;
    private TimerTool _timerTool;

    private void Start()
    {
        _timerTool = Singleton<APS>.instance.GetTool<TimerTool>();
    }

    private void LateUpdate()
    {
        if (_timerTool != null)
        {
            uiTimer.text = FormatTime(_timerTool.CurrentTime);
        }
    }

    private static string FormatTime(float time)
    {
        // Truncates toward zero. For example, 125.678 becomes 12567, which reads "02:05.67".
        var totalCentiseconds = Mathf.FloorToInt(Mathf.Abs(time) * 100f);
        // A value that rounds to zero, such as -0.004, prints without a minus sign.
        var sign = time < 0f && totalCentiseconds > 0 ? "-" : "";
        // Minutes are not capped, so 100 minutes reads "100:00.00".
        var minutes = totalCentiseconds / 6000;
        var seconds = (totalCentiseconds / 100) % 60;
        var centiseconds = totalCentiseconds % 100;
        return $"{sign}{minutes:00}:{seconds:00}.{centiseconds:00}";
    }
}
