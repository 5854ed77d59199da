using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// SettingsManager's defaults and the values it keeps in PlayerPrefs.
/// </summary>
[Collection("Game statics")]
public class SettingsTests
{
    [Fact]
    public void SettingsStartAtTheirDefaultsAndKeepWhatIsSet()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "settingstests");
        Directory.CreateDirectory(Application.persistentDataPath);
        PlayerPrefs.DeleteAll();

        Assert.True(SettingsManager.SoundEnabled);
        Assert.Equal(MobileControlType.manual, SettingsManager.Control);
        Assert.Equal("en", SettingsManager.Language);
        Assert.Equal(AuthProviders.None, SettingsManager.Provider);
        Assert.Equal(ServerType.online, SettingsManager.serverType);
        Assert.Equal(string.Empty, SettingsManager.GetAnonymousUID());

        // As the options window's callback and the sign-in store them.
        SettingsManager.SoundEnabled = false;
        SettingsManager.Control = (MobileControlType)1;
        SettingsManager.Language = "ru";
        SettingsManager.Provider = AuthProviders.Google;
        SettingsManager.SetAnonymousUID("u1");

        Assert.False(SettingsManager.SoundEnabled);
        Assert.Equal(MobileControlType.auto, SettingsManager.Control);
        Assert.Equal("ru", SettingsManager.Language);
        Assert.True(SettingsManager.Provider > AuthProviders.Anonymous);
        Assert.Equal("u1", SettingsManager.GetAnonymousUID());
        PlayerPrefs.DeleteAll();
    }
}
