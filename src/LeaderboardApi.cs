using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using LorroRa;

/// <summary>
/// Client of the leaderboard backend: downloads rankings and top ghosts with GET requests
/// and uploads finished runs as a POST form.
/// Failures are logged as errors,
/// never thrown: the level flow must not break because the backend is offline.
/// </summary>
public static class LeaderboardApi
{
    private const string FetchEndpoint = "get_leaderboard.php";
    private const string UploadEndpoint = "upload_time.php";
    private const string TopGhostsEndpoint = "get_top_ghosts.php";

    private const int TimeoutSeconds = 10;

    // Longer downloads: the responses carry replay data.
    private const int GhostTimeoutSeconds = 20;

    /// <summary>
    /// Requests the ranking of a level. Coroutine only, no request is sent until it is started. The
    /// callback is invoked even on failure (with null) so the UI can always hide its loader
    /// and show that no ranking is available.
    /// </summary>
    /// <param name="levelApiName">The API name of the level.</param>
    /// <param name="time">The finished run time in seconds, used to rank the unsaved time.</param>
    /// <param name="username">The current player. Empty = not sent. Passed escaped.</param>
    /// <param name="onComplete">Receiver of the <see cref="LeaderboardResponse"/>, null on failure.</param>
    public static IEnumerator Fetch(string levelApiName, float time, string username,
        System.Action<LeaderboardResponse> onComplete)
    {
        // Names are escaped for the query. The time uses the invariant format, e.g. 83.5 is sent
        // as "83.500".
        var url = Url(FetchEndpoint)
                  + "?level=" + UnityWebRequest.EscapeURL(levelApiName)
                  + "&time=" + FormatTime(time);
        // An empty or null username leaves the parameter out entirely.
        if (!string.IsNullOrEmpty(username))
            url += "&username=" + UnityWebRequest.EscapeURL(username);

        // The URL is built at call time, but the request is sent only once the returned enumerator
        // runs.
        return GetJson<LeaderboardResponse>(url, TimeoutSeconds, "leaderboard", onComplete);
    }

    /// <summary>
    /// Requests the best runs of a level that carry a recorded ghost. Same failure handling as
    /// <see cref="Fetch"/>: null is delivered on failure.
    /// </summary>
    public static IEnumerator FetchTopGhosts(string levelApiName, int count,
        System.Action<TopGhostsResponse> onComplete)
    {
        var url = Url(TopGhostsEndpoint)
                  + "?level=" + UnityWebRequest.EscapeURL(levelApiName)
                  + "&count=" + count;

        return GetJson<TopGhostsResponse>(url, GhostTimeoutSeconds, "top ghosts", onComplete);
    }

    /// <summary>
    /// Uploads a finished run as multipart form data. The ghost is optional, runs recorded without a
    /// <see cref="GhostRecorderTool"/> still upload.
    /// </summary>
    /// <param name="levelApiName">The API name of the level.</param>
    /// <param name="playerName">The player name that ranks the run.</param>
    /// <param name="time">The final run time in seconds.</param>
    /// <param name="ghost">The serialized run, null if not recorded.</param>
    /// <param name="onComplete">Optional receiver of whether the request succeeded.</param>
    public static IEnumerator Upload(string levelApiName, string playerName, float time, byte[] ghost,
        System.Action<bool> onComplete = null)
    {
        var form = new WWWForm();
        form.AddField("level_name", levelApiName);
        form.AddField("player_name", playerName);
        form.AddField("session_time", FormatTime(time));

        // An empty array is treated like no ghost, so no file part is sent.
        if (ghost != null && ghost.Length > 0)
            form.AddBinaryData("ghost_file", ghost, "ghost.dat");

        using (var www = UnityWebRequest.Post(Url(UploadEndpoint), form))
        {
            // The timeout is in seconds. It ends the wait with a failed result instead of a hang.
            www.timeout = TimeoutSeconds;
            yield return www.SendWebRequest();

            // Success reflects only the transfer and the HTTP status. The response body is logged,
            // not checked.
            var accepted = www.result == UnityWebRequest.Result.Success;
            if (accepted)
                Debug.Log("Leaderboard: upload answered " + www.downloadHandler.text);
            else
                Debug.LogError("Leaderboard: upload failed (" + www.error + ")");

            onComplete?.Invoke(accepted);
        }
    }

    private static IEnumerator GetJson<T>(string url, int timeout, string what, System.Action<T> onComplete)
        where T : class
    {
        using (var www = UnityWebRequest.Get(url))
        {
            www.timeout = timeout;
            yield return www.SendWebRequest();

            // This covers connection, HTTP error status and data processing failures alike.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Leaderboard: " + what + " request failed (" + www.error + ")");
                onComplete?.Invoke(null);
                yield break;
            }

            // Stays null when parsing throws, and the callback still receives that null.
            T response = null;
            try
            {
                response = JsonUtility.FromJson<T>(www.downloadHandler.text);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Leaderboard: invalid " + what + " JSON (" + e.Message + ")");
            }

            // The callback sits outside the try, so exceptions thrown by the receiver are not
            // reported as invalid JSON.
            onComplete?.Invoke(response);
        }
    }

    private static string Url(string endpoint)
    {
        // A domain with or without a trailing slash yields exactly one '/' before the endpoint.
        return APS.instance.WebDomain.TrimEnd('/') + "/" + endpoint;
    }

    /// <summary>Invariant culture, so the decimal separator is always a point.</summary>
    private static string FormatTime(float seconds)
    {
        // Three decimals keep millisecond precision, e.g. 12.3456 becomes "12.346".
        return seconds.ToString("F3", CultureInfo.InvariantCulture);
    }
}
