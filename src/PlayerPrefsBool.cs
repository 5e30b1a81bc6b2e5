using UnityEngine;

/// <summary>
/// Booleans kept in PlayerPrefs as "true" or "false".
/// </summary>
public static class PlayerPrefsBool
{
    public static bool GetBool(string key, bool defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
            return defaultValue;
        return PlayerPrefs.GetString(key) == bool.TrueString;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }
}
