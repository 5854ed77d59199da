/*
 * Runs a rewarded-video button that grants coins, followed by a cooldown before the next reward.
 * WatchAds shows a safeguard and flags an ad as ready once a video is loaded. LateUpdate then
 * plays it, and on completion it starts the cooldown, saves it to PlayerPrefs and sends a request
 * whose reply sets the user's money. CheckWatchAdsAvailablty derives isButtonActive and isTimerOn
 * from the saved limit and attempt count, and LateUpdate uses them to show a countdown or a label.
 * OnEnable needs both limits in DataManager.Settings before it preloads a video and restores the
 * saved state.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


public class GoldRushEventObject : MonoBehaviour {
    #region Fields

    /// <summary>
    /// When false, OnEnable neither preloads a video nor restores the saved cooldown.
    /// </summary>
    public bool isWatchAds;

    #region UI

    public AdSafeguard adSafeguard;
    public Text Timer;
    #endregion

    #region Hidden

    /// <summary>
    /// True while the cooldown runs; it blocks WatchAds and switches LateUpdate to the countdown
    /// text.
    /// </summary>
    [HideInInspector]
    public bool isTimerOn;

    #endregion

    #region Private

    private const int adsWatchLimitKey = 1;
    private const string adsWatchSafeTimeKey = "adsWatchSafeTime";
    private const string adsWatchTimeLimitKey = "adsWatchTimeLimit";
    private const string adsWatchAttemptKey = "adsGoldRushWatchAttemptKey";
    private const string adsWatchTimeKey = "adsGoldRushWatchTimeKey";

    private const string FreeLabel = "FREE COINS";
    private const string LoadingLabel = "Loading...";

    /// <summary>
    /// Set by WatchAds and consumed by the next LateUpdate, which clears it first so each request
    /// plays at most once.
    /// </summary>
    private bool isAdsReady;
    private bool isInit;
    /// <summary>
    /// End of the cooldown, set at the first reward and saved as an invariant-culture string.
    /// </summary>
    private DateTime DateTimeLimit;
    /// <summary>
    /// Rewards since the cooldown started; reset to 0 once the limit has passed.
    /// </summary>
    private int adsWatchAttempt;
    private bool isWatchAdsNotAvailable;
    /// <summary>
    /// Set by the safeguard callback so that a video loading late is not flagged as ready.
    /// </summary>
    private bool isAdsNotLoaded;
    /// <summary>
    /// Replaced in OnEnable from settings and added as minutes, so a value of 1 gives a one-minute
    /// cooldown.
    /// </summary>
    public int adsWatchLimitHours = adsWatchLimitKey;
    public string googleKey = string.Empty;
    private int adsSafeTime = 0;

    #endregion

    #endregion


    #region Logic

    /// <summary>
    /// Stays false from a click until the ad ends or fails, and through the cooldown; LateUpdate
    /// then shows "Loading..." if no timer runs.
    /// </summary>
    private bool isButtonActive = true;

    void LateUpdate() {
        if (isTimerOn) {

            if (Timer != null) {
                // Hours are counted into the minutes, so a remaining time of 1h 2m 5s displays as
                // "62m 5s".
                TimeSpan DateTimeDif = DateTimeLimit - DateTime.Now;
                Timer.text = string.Format("{0}m {1}s", (int)DateTimeDif.TotalMinutes, DateTimeDif.Seconds);
            }
            // The check uses a strict "later than", so at exact equality the timer stays on until
            // a later frame.
            if (DateTimeLimit - DateTime.Now <= new TimeSpan(0, 0, 0)) {
                CheckWatchAdsAvailablty();
            }
        }
        else {
            if (Timer != null) {
                if (!isButtonActive) {
                    Timer.text = LoadingLabel;
                } else
                    Timer.text = FreeLabel;
            }
        }

        if (isAdsReady) {
            try {
                // Cleared before the call, so neither an exception nor a slow callback replays the
                // ad.
                isAdsReady = false;

                AdManager.ShowVideoAds(
                    delegate {

                        // Only the first reward starts the cooldown: at 12:00:00 with a limit of
                        // 1, DateTimeLimit is 12:01:00, the attempt becomes 1 and the button
                        // locks.
                        if (adsWatchAttempt == 0) {
                            DateTimeLimit = DateTime.Now.AddMinutes(adsWatchLimitHours);
                        }

                        adsWatchAttempt++;

                        // Saved before the check so that a restart keeps the cooldown.
                        SaveSettings();
                        CheckWatchAdsAvailablty();

                        // The reply's first four bytes become the new coin total; only then are
                        // the safeguard and the button released.
                        SWGateway.Main.Send(0, 8, EncodePurchaseKeyData(false),
                           delegate (byte[] settingsBytes) {

                               DataManager.User.Money = BitConverter.ToInt32(settingsBytes, 0);

                               MainController.instance.UpdateUserGoldUI();
                               adSafeguard.Close();
                               isButtonActive = true;
                           });
                    },
                    delegate {
                        // The second callback re-checks availability and releases the button
                        // without granting a reward.
                        CheckWatchAdsAvailablty();
                        
                        adSafeguard.Close();
                        isButtonActive = true;
                    });
            }
            catch (Exception exc) {
                Debug.Log("Intersitial exception at: " + exc);
            }
        }
    }
    #endregion

    #region Save/load

    void OnEnable() {
        // If either setting is missing, the method returns before preloading or loading.
        if (!DataManager.Settings.TryGetValue(adsWatchTimeLimitKey, out adsWatchLimitHours)) {
            return;
        }

        if (!DataManager.Settings.TryGetValue(adsWatchSafeTimeKey, out adsSafeTime)) {
            return;
        }

        if (isWatchAds) {
            try {
                AdManager.RequestVideoAds(delegate {
                },
                null);
            }
            catch (Exception exc) {
                Debug.Log("Intersitial exception at: " + exc);
            }

            LoadSettings();
            CheckWatchAdsAvailablty();
        }
    }

    void SaveSettings() {
        // Written with the invariant culture to match the parse in LoadSettings.
        PlayerPrefs.SetString(adsWatchTimeKey, DateTimeLimit.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(adsWatchAttemptKey, adsWatchAttempt);

        PlayerPrefs.Save();
    }

    void LoadSettings() {
        // With nothing saved, the limit defaults to now plus the cooldown, so zero attempts fall
        // into the first available case.
        string watchAdsTime = PlayerPrefs.GetString(adsWatchTimeKey, DateTime.Now.AddMinutes(adsWatchLimitHours).ToString(CultureInfo.InvariantCulture));
        if (!string.IsNullOrEmpty(watchAdsTime)) {
            // Parsed with the invariant culture, matching the ToString used in SaveSettings, so a
            // change of the device's language or region does not break it.
            DateTimeLimit = DateTime.Parse(watchAdsTime, CultureInfo.InvariantCulture);
        }
        else
            DateTimeLimit = DateTime.Now;

        adsWatchAttempt = PlayerPrefs.GetInt(adsWatchAttemptKey, 0);
    }

    #endregion

    /// <summary>
    /// With a future limit and 0 attempts the button is free; once the limit has passed, attempts
    /// reset and the button is free; a future limit with 1 or more attempts locks the button and
    /// starts the timer.
    /// </summary>
    private bool CheckWatchAdsAvailablty() {
        if (DateTime.Now < DateTimeLimit && adsWatchAttempt < 1) {
            isButtonActive = true;
            isTimerOn = false;
            return true;
        }
        else if (DateTime.Now > DateTimeLimit) {
            adsWatchAttempt = 0;
            isButtonActive = true;
            isTimerOn = false;
            return true;
        }

        isButtonActive = false;
        isTimerOn = true;
        return false;
    }
    #region Reward data

    /// <summary>
    /// Layout: a BitConverter int holding googleKey.Length, then the key's UTF-8 bytes, then one
    /// bool byte; for a key "ab" that is 4+2+1 = 7 bytes.
    /// </summary>
    private byte[] EncodePurchaseKeyData(bool NoAds) {
        byte[] GoogleKeyLenght = BitConverter.GetBytes(googleKey.Length);
        byte[] GoogleKey = new UTF8Encoding().GetBytes(googleKey);
        byte[] NoAdsByte = BitConverter.GetBytes(NoAds);
        byte[] purchaseKeyData = new byte[GoogleKeyLenght.Length + GoogleKey.Length + NoAdsByte.Length];
        GoogleKeyLenght.CopyTo(purchaseKeyData, 0);
        GoogleKey.CopyTo(purchaseKeyData, GoogleKeyLenght.Length);
        NoAdsByte.CopyTo(purchaseKeyData, GoogleKeyLenght.Length + GoogleKey.Length);

        return purchaseKeyData;
    }
    #endregion


    /// <summary>
    /// Ignored while the cooldown runs or a request is pending; if a video is already loaded it is
    /// flagged at once, otherwise it is flagged when loading finishes.
    /// </summary>
    public void WatchAds() {
        if (isTimerOn) {
            return;
        }

        if (!isButtonActive) {
            return;
        }

        isButtonActive = false;


        // Reset before Show so that only this attempt's safeguard callback can block the flag.
        isAdsNotLoaded = false;

        adSafeguard.Show(adsSafeTime, () => {
            isAdsNotLoaded = true;
            isButtonActive = true;
            CheckWatchAdsAvailablty();
        });

        try {
            if(AdManager.IsVideoLoad) {
                if (!isAdsNotLoaded) {
                    isAdsReady = true;
                }
            }
            else {
                AdManager.RequestVideoAds(delegate {
                    if (!isAdsNotLoaded) {
                        isAdsReady = true;
                    }
                },
                null);
            }
        }
        catch (Exception exc) {
            Debug.Log("Intersitial exception at: " + exc);
        }
    }
}
