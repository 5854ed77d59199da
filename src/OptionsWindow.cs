/*
 * Runs the options window. Open shows the given sound, music, control and language values and
 * keeps two callbacks. Every change reports all four current values through the first callback,
 * and a language change loads its translation asset before refreshing every TextTranslator.
 * Closing hides the window, drops the settings callback and passes the exit flag to the close
 * callback.
 */
using System;
using UnityTools.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class OptionsWindow : MonoBehaviour, IEscapeHandler
{
    public Toggle SoundToggle;
    public Toggle MusicToggle;
    public GroupToggle Group;

    public GameObject[] Languages;

    public GameObject RestoreButton;

    public RectTransform Controls;

    public TaskBar LangLoadBar;

    int _controlIndex;
    string _language;
    UnityAction<bool, bool, int, string> _callback;
    UnityAction<bool> _onClose;

    public void Open(bool snd, bool mus, int ctrl, string lng, UnityAction<bool, bool, int, string> cb, UnityAction<bool> onClose)
    {
        transform.localScale = Vector3.one;
        GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

        _callback = cb;
        _onClose = onClose;

        SoundToggle.isOn = snd;
        MusicToggle.isOn = mus;

        Group.SelectToggle(ctrl);
        _controlIndex = ctrl;
        _language = lng;

        Group.OnChange = ControlChange;

        // Outside iPhone the restore button is hidden and the control group is moved to Y 42.8
        // with height 452.2.
        if (Application.platform != RuntimePlatform.IPhonePlayer) {
            RestoreButton.SetActive (false);
            Controls.anchoredPosition = new Vector2 (Controls.anchoredPosition.x, controlToggleRepositionY);
            Controls.sizeDelta = new Vector2 (Controls.sizeDelta.x, controlToggleResizeHeight);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Instance field initializers run on creation, so these are set before Open runs although
    /// declared after it.
    /// </summary>
    float controlToggleResizeHeight = 452.2f;
    float controlToggleRepositionY = 42.8f;

    /// <summary>
    /// val is ignored; both toggles are read, so the report holds both current states.
    /// </summary>
    public void SoundChange(bool val) {
        if (_callback != null)
            _callback(SoundToggle.isOn, MusicToggle.isOn, _controlIndex, _language);
    }

    public void ControlChange(int index)
    {
        _controlIndex = index;
        if (_callback != null)
            _callback(SoundToggle.isOn, MusicToggle.isOn, _controlIndex, _language);
    }

    /// <summary>
    /// Choosing the same language does nothing; otherwise the asset "translation.&lt;lang&gt;" is
    /// loaded and SetTranslation applies it.
    /// </summary>
    public void LanguageChange(string lang)
    {
        if (_language == lang)
            return;

        int index = 0;
        for (int i = 0; i < DataManager.Locales.Count; i++)
        {
            if (DataManager.Locales[i].Key == lang)
                index = i;
        }
        _language = lang;
        SWBundleManager.LoadResource<TextAsset>("translation." + _language, true, SetTranslation);
    }

    /// <summary>
    /// Runs when the asset has loaded; settings are reported last, and only if the window is still
    /// open, since CloseWindow clears _callback.
    /// </summary>
    void SetTranslation(TextAsset t)
    {
        LanguageManager.SetTranslations(_language, t);
        var translators = FindObjectsOfType<TextTranslator>();
        foreach (var textTranslator in translators)
        {
            textTranslator.UpdateText();
        }
        LangLoadBar.gameObject.SetActive(false);
        if (_callback != null)
            _callback(SoundToggle.isOn, MusicToggle.isOn, _controlIndex, _language);
    }

    /// <summary>
    /// _callback is cleared before onClose so later changes, such as a translation arriving after
    /// closing, aren't reported; _onClose is cleared after its call so a second close doesn't run
    /// it again.
    /// </summary>
    public void CloseWindow(bool exit)
    {
        gameObject.SetActive(false);
        _callback = null;
        if (_onClose != null)
            _onClose(exit);
        _onClose = null;

    }

    public void EscapeHandler()
    {
        CloseWindow(false);
    }
    /// <summary>
    /// Same purchase flow as the menu's shop button: a failed buy is logged, and an exception from
    /// disabling ads is logged rather than passed on.
    /// </summary>
    public void ClickNoAds()
    {
        InAppShop.Buy("no_ads", (val, result) =>
        {
            if (!result)
            {
                Debug.Log("No buy " + val);
                return;
            }
            try
            {
                AdManager.DisableAds();
            }
            catch (Exception ex)
            {
                Debug.Log("Intersitial exception at: " + ex);
            }
        });
    }

    public void RestorePurchasing () {
        InAppShop.RestorePurchases();
    }
}
