using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;
using UnityTools.Localization;

/// <summary>
/// Signs the player in on the main game server and loads the game data before the menu. Lives in
/// the sign-in scene next to AuthForm, which calls ConnectToServer once the player is known.
/// </summary>
public class GameLoader : MonoBehaviour
{
    /// <summary>
    /// Address of the main game server, set in the scene.
    /// </summary>
    public string Ip = "127.0.0.1";
    public int Port = 7700;

    public AuthForm Auth;

    /// <summary>
    /// Data sets asked for one after another with (0,2); each reply is the set's JSON text.
    /// </summary>
    private static readonly string[] DataSets =
    {
        "settings", "skins", "weapons", "ranks", "maps", "abilitys", "achievements", "locales"
    };

    /// <summary>
    /// A soft update is offered once per run; after "Later" the next sign-in goes on to the menu.
    /// </summary>
    private static bool _updateOffered;

    private string _achievements;

    /// <summary>
    /// The bundle index and the player's language are read as the sign-in scene starts, before
    /// the sign-in screen shows any text.
    /// </summary>
    private void Start()
    {
        StartCoroutine(SWBundleManager.LoadBundlesData(OnBundlesData));
    }

    /// <summary>
    /// Fades in the loading screen, then connects to the main server. The cookies say who signs
    /// in: the stored guest uid (empty for a new player), the nick, the platform account id and
    /// the provider as a number.
    /// </summary>
    public void ConnectToServer(string uid, string nick, string socialId, AuthProviders provider)
    {
        SWLoadManager.Show(delegate
        {
            var net = SWGateway.Main;
            net.Ready = false;
            net.OnDisconnect += OnDisconnect;
            net.Connect(Ip, Port, "wss://game.example", null,
                new KeyValuePair<string, string>("uid", uid ?? string.Empty),
                new KeyValuePair<string, string>("nick", nick ?? string.Empty),
                new KeyValuePair<string, string>("socialId", socialId ?? string.Empty),
                new KeyValuePair<string, string>("provider", ((int)provider).ToString()),
                new KeyValuePair<string, string>("platform", Application.platform.ToString()));
            // The sign-in reply is the first packet, which SWNetController handles before Ready.
            net.Send(0, 1, OnSignIn);
        }, true);
    }

    /// <summary>
    /// Reply to (0,1): {"uid", "versionState"}. A hard update, or a soft one not yet offered,
    /// closes the connection and shows the update form instead of the menu.
    /// </summary>
    private void OnSignIn(byte[] bytes)
    {
        var data = JsonReader.Deserialize(Encoding.UTF8.GetString(bytes)) as Dictionary<string, object>;
        Debug.Log("Signed in as " + data["uid"]);
        GameConfig.VersionUpdateState = (UpdateTypes)Convert.ToInt32(data["versionState"]);

        if (GameConfig.VersionUpdateState == UpdateTypes.Hard ||
            (GameConfig.VersionUpdateState == UpdateTypes.Soft && !_updateOffered))
        {
            _updateOffered = true;
            SWGateway.Main.OnDisconnect -= OnDisconnect;
            SWGateway.Main.Stop();
            SWLoadManager.Hide(Auth.ShowUpdateForm);
            return;
        }

        // Replies after the first one are read only once Ready is set.
        SWGateway.Main.Ready = true;
        LoadData(0);
    }

    /// <summary>
    /// Asks for the data set at index i, decodes it and goes on with the next one; after the last
    /// one the achievements are loaded and the menu follows, with the bar left up; the menu hides
    /// it once the player's data is in.
    /// </summary>
    private void LoadData(int i)
    {
        if (i >= DataSets.Length)
        {
            AchivManager.Init(_achievements, () =>
            {
                SWGateway.Main.OnDisconnect -= OnDisconnect;
                SWLoadManager.LoadLevel((int)Scenes.Main, false);
            });
            return;
        }
        SWGateway.Main.Send(0, 2, Encoding.UTF8.GetBytes(DataSets[i]), bytes =>
        {
            Decode(DataSets[i], Encoding.UTF8.GetString(bytes));
            SWLoadManager.AddProgress(0.05f);
            LoadData(i + 1);
        });
    }

    private void Decode(string set, string json)
    {
        switch (set)
        {
            case "settings":
                DataManager.DecodeSettings(json);
                break;
            case "skins":
                DataManager.DecodeSkins(json);
                break;
            case "weapons":
                DataManager.DecodeWeapons(json);
                break;
            case "ranks":
                DataManager.DecodeRanks(json);
                break;
            case "maps":
                DataManager.DecodeMaps(json);
                break;
            case "abilitys":
                DataManager.DecodeAbilitys(json);
                break;
            case "achievements":
                _achievements = json;
                break;
            case "locales":
                DataManager.Locales = new List<LocaleData>((LocaleData[])JsonReader.Deserialize(json, typeof(LocaleData[])));
                break;
        }
    }

    /// <summary>
    /// The bundle index is read; then the player's language is loaded from its bundle
    /// ("translation.<lang>", as OptionsWindow loads it).
    /// </summary>
    private void OnBundlesData(bool result)
    {
        Debug.Log("Bundles data: " + result);
        SWBundleManager.LoadResource<TextAsset>("translation." + SettingsManager.Language, true, OnTranslation);
    }

    private void OnTranslation(TextAsset translation)
    {
        if (translation != null)
        {
            LanguageManager.SetTranslations(SettingsManager.Language, translation);
        }
    }

    /// <summary>
    /// A lost connection before the menu takes the player back to the sign-in form.
    /// </summary>
    private void OnDisconnect()
    {
        Debug.Log("Main server disconnected");
        SWGateway.Main.OnDisconnect -= OnDisconnect;
        SWLoadManager.Hide(Auth.ShowForm);
    }
}
