using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs so they last between runs. Sound and music start
/// on, the control manual, the language "en", the provider None and the server type online.
/// </summary>
public static class SettingsManager
{
    private const string SoundKey = "sound";
    private const string MusicKey = "music";
    private const string ControlKey = "control";
    private const string LanguageKey = "language";
    private const string ProviderKey = "provider";
    private const string ServerTypeKey = "serverType";
    private const string AnonymousUIDKey = "anonymousUID";

    public static bool SoundEnabled
    {
        get { return PlayerPrefs.GetInt(SoundKey, 1) == 1; }
        set { SetInt(SoundKey, value ? 1 : 0); }
    }

    public static bool MusicEnabled
    {
        get { return PlayerPrefs.GetInt(MusicKey, 1) == 1; }
        set { SetInt(MusicKey, value ? 1 : 0); }
    }

    public static MobileControlType Control
    {
        get { return (MobileControlType)PlayerPrefs.GetInt(ControlKey, (int)MobileControlType.manual); }
        set { SetInt(ControlKey, (int)value); }
    }

    public static string Language
    {
        get { return PlayerPrefs.GetString(LanguageKey, "en"); }
        set
        {
            PlayerPrefs.SetString(LanguageKey, value);
            PlayerPrefs.Save();
        }
    }

    public static AuthProviders Provider
    {
        get { return (AuthProviders)PlayerPrefs.GetInt(ProviderKey, (int)AuthProviders.None); }
        set { SetInt(ProviderKey, (int)value); }
    }

    public static ServerType serverType
    {
        get { return (ServerType)PlayerPrefs.GetInt(ServerTypeKey, (int)ServerType.online); }
        set { SetInt(ServerTypeKey, (int)value); }
    }

    /// <summary>
    /// The uid of the first profile received on this device; empty until one is stored.
    /// </summary>
    public static string GetAnonymousUID()
    {
        return PlayerPrefs.GetString(AnonymousUIDKey, string.Empty);
    }

    public static void SetAnonymousUID(string uid)
    {
        PlayerPrefs.SetString(AnonymousUIDKey, uid);
        PlayerPrefs.Save();
    }

    private static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
