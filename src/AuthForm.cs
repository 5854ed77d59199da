/*
 * Runs the sign-in screen by switching between three panels: provider selector, nickname form and
 * update prompt. On Android it signs in through Play Games, on iPhone through Unity's Social API,
 * and anonymous players pick a nickname. Each successful path ends in Loader.ConnectToServer with
 * the stored anonymous id, a name, a platform id (empty when anonymous) and
 * SettingsManager.Provider. A failed platform sign-in shows a localized alert and returns to the
 * selector through ShowForm.
 */
using System;
using System.Text.RegularExpressions;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using UnityTools.Localization;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing.MiniJSON;

public class AuthForm : MonoBehaviour
{

    public GameObject Form;
    public GameObject Selector;
    public GameObject UpdateForm;

    /// <summary>
    /// Static copies are filled in Awake from the inspector fields above.
    /// </summary>
    private static GameObject _form;
    private static GameObject _selector;
    private static GameObject _updateForm;

    public InputField NickField;
    public GameLoader Loader;

    private string userServerId;

    private void Awake()
    {
        // An empty id makes the selector's anonymous path open the nickname form instead of
        // connecting.
        userServerId = SettingsManager.GetAnonymousUID();

        _form = Form;
        _selector = Selector;
        _updateForm = UpdateForm;

        EventsManager.SetActiveEventsDecorations(true);
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        GoogleAnalytics.Log(StatEventGroup.UsersActions, "UserEnterInGame", "UserEnterInGame", 1);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StopAllCoroutines();
            Application.Quit();
        }
    }

    public void ShowForm()
    {
        // Signs out of an active Play Games session before the provider is reset to Anonymous.
        if(Social.localUser.authenticated && Social.Active is GooglePlayGames.PlayGamesPlatform)
        {
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
        }
        SettingsManager.Provider = AuthProviders.Anonymous;
        SetRandomNick();
        _selector.SetActive(true);
        _form.SetActive(false);
        _updateForm.SetActive(false);
    }

    public void ShowUpdateForm()
    {
        _updateForm.SetActive(true);
        _selector.SetActive(false);
        _form.SetActive(false);
    }

    private void HideForms()
    {
        _selector.SetActive(false);
        _form.SetActive(false);
        _updateForm.SetActive(false);
    }

    public void CheckAuth()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppleProvider();
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            GoogleProvider();
        }
    }

    private void GoogleProvider()
    {
        SettingsManager.Provider = AuthProviders.Google;
        PlayGamesPlatform.Activate();
        // Sign-in has two steps, Social.localUser.Authenticate and then
        // PlayGamesPlatform.Instance.Authenticate; the player connects only if both succeed, and
        // either failure leads to OnTokenReadError.
        Social.localUser.Authenticate((success, message) =>
        {
            Debug.Log("1 auth: " + success + " message: " + message);
            if (success)
            {
                PlayGamesPlatform.Instance.Authenticate(
                    (result, msg) =>
                    {
                        Debug.Log("2 auth: " + result + " message: " + msg);
                        if(result)
                        {
                            Loader.ConnectToServer(userServerId, Social.localUser.userName, Social.localUser.id, SettingsManager.Provider);
                        }
                        else
                        {
                            OnTokenReadError();
                        }
                    }, true);
            }
            else
            {
                OnTokenReadError();
            }
        });
    }

    private void AppleProvider()
    {
        SettingsManager.Provider = AuthProviders.Apple;
        Social.localUser.Authenticate((success, message) =>
        {
            if (success)
            {
                Loader.ConnectToServer(userServerId, Social.localUser.userName, Social.localUser.id, SettingsManager.Provider);
            }
            else
            {
                OnTokenReadError(true);
            }
        });
    }

    private void AnonProvider(bool isPlay)
    {
        // Enum values above Anonymous, as set by the Google and Apple paths, go back to platform
        // sign-in instead.
        if (SettingsManager.Provider > AuthProviders.Anonymous)
        {
            CheckAuth();
            return;
        }
        SettingsManager.Provider = AuthProviders.Anonymous;
        // A name under 3 characters is replaced by NameGen.Generate with a random argument from 5
        // to 8, since the int Random.Range excludes its upper bound.
        if (NickField.text.Length < 3)
        {
            var nick = NameGen.Generate(UnityEngine.Random.Range(5, 9));
            NickField.text = nick;
        }
        // Only a selector click with no stored id opens the form. PlayClick, or any click once an
        // id exists, connects at once with the field's text.
        if (string.IsNullOrEmpty(userServerId) && !isPlay)
        {
            _selector.SetActive(false);
            var nick = NameGen.Generate(7);
            NickField.text = nick;
            _form.SetActive(true);
        }
        else
        {
            _form.SetActive(false);
            Debug.Log(userServerId);
            Loader.ConnectToServer(userServerId, NickField.text, string.Empty, SettingsManager.Provider);
        }
    }

    private void TestProvider()
    {
        // The editor-only provider is -1, which sits below Anonymous in the enum.
        SettingsManager.Provider = (AuthProviders)(-1);
        Loader.ConnectToServer(userServerId, "Tester", string.Empty, SettingsManager.Provider);
    }

    public void SelectProvider()
    {
        if (Application.isEditor)
        {
            _form.SetActive(false);
            TestProvider();
        }
        else
        {
            HideForms();
            CheckAuth();
        }
    }

    public void SelectAnounimus()
    {
        AnonProvider(false);
    }

    public void PlayClick()
    {
        AnonProvider(true);
    }

    public void UpdateClick()
    {
        string androidBundledId = $"market://details?id={Application.identifier}";
        string iosBundledId = "APP_STORE_ID"; // app id
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSNative.RedirectToAppStoreRatingPage(iosBundledId);
        else
            AndroidNative.RedirectToAppStoreRatingPage(androidBundledId);
    }

    public void LaterClick()
    {
        // Leaving the update prompt resumes platform sign-in if one was chosen; otherwise it
        // returns to the anonymous selector.
        if (SettingsManager.Provider > AuthProviders.Anonymous)
        {
            HideForms();
            CheckAuth();            
        }
        else
        {
            ShowForm();
        }
    }

    public void VerifyNick(string val)
    {
        var nick = val;
        // Pure letters and digits are left alone. Otherwise every character that is not a letter,
        // digit, space or hyphen is removed, so "ab_c!" becomes "abc".
        if (Regex.IsMatch(nick, @"^[a-zA-Z0-9]*$")) return;
        Regex rgx = new Regex("[^a-zA-Z0-9 -]");
        nick = rgx.Replace(nick, "");
        NickField.text = nick;
    }

    public void SetRandomNick()
    {
        var nick = NameGen.Generate(UnityEngine.Random.Range(5, 9));
        NickField.text = nick;
    }

    private void OnTokenReadError(bool apple = false)
    {
        AlertManager.Show(LanguageManager.Get(apple ? "$errorreadtokenIOS" : "$errorreadtoken"), 1f);
        // ShowForm goes to SWLoadManager.Hide, which brings back the selector with Anonymous and a
        // new random nick.
        SWLoadManager.Hide(ShowForm);
    }
}
