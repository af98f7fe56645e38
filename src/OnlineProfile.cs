/*
 * Holds the player's username, loaded from PlayerPrefs in CallOnceFirst and written back, with a
 * deferred Prefs save, whenever it changes or is reset. Being registered means only that the name
 * is non-empty, and both ChangeUserName and Reset raise OnRegistrationStatusChanged.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using LorroRa.Scripts.Utilities;

public class OnlineProfile : MonoBehaviour, IAPSTool, ICallOnceFirst, IResettable {
    private const string USERNAME_KEY = "PlayerUsername";

    private string username = "";
    public event System.Action OnRegistrationStatusChanged;
    public string CurrentUsername => username;
    public bool IsUserRegistred => !string.IsNullOrEmpty(username);

    public void CallOnceFirst() {
        username = PlayerPrefs.GetString(USERNAME_KEY, "");
        Debug.Log("is registered?" + IsUserRegistred, this);
    }


    public void ChangeUserName(string newName) {
        if (string.IsNullOrWhiteSpace(newName)) {
            Debug.LogWarning("Username cannot be empty.");
            return;
        }

        // Drops every character other than ASCII letters, digits and underscore, so " bob!"
        // becomes "bob" and "!!!" becomes empty.
        string sanitizedName = Regex.Replace(newName, @"[^a-zA-Z0-9_]", "");

        if (string.IsNullOrEmpty(sanitizedName)) {
            Debug.LogWarning("Username contains no valid characters.");
            return;
        }

        username = sanitizedName;

        PlayerPrefs.SetString(USERNAME_KEY, username);
        Prefs.SetDirty();

        OnRegistrationStatusChanged?.Invoke();
    }

    public void Reset() {
        username = "";

        PlayerPrefs.DeleteKey(USERNAME_KEY);
        Prefs.SetDirty();

        OnRegistrationStatusChanged?.Invoke();
    }
}
