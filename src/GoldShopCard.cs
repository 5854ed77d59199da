/*
 * Drives one card in the gold shop, which either sells a store product or grants gold for watching
 * a rewarded video. Store purchases go through InAppShop.Buy and, on success, send the encoded
 * product key to the server through SWGateway; the first four bytes of the reply are the player's
 * new gold total, which is passed to OnUserGoldUpdate. Ad cards limit views per time window and
 * keep the attempt count and window end in PlayerPrefs. WatchAds starts loading under an
 * AdSafeguard timeout, and LateUpdate shows the video once ready, keeps the countdown label
 * current and reports each rewarded view to the server the same way as a purchase. Init must run
 * first because it reads limits and the reward from DataManager.Settings.
 */
using System;
using System.Text;
using JsonFx.Json;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using Object = UnityEngine.Object;


public class GoldShopCard : MonoBehaviour
{
    private const string adsWatchSafeTimeKey = "adsWatchSafeTime";
    private const string adsWatchLimitKey = "adsWatchLimit";
    private const string adsWatchTimeLimitKey = "adsWatchTimeLimit";
    const string adsWatchAttemptKey = "adsWatchAttemptKey";
    const string adsWatchTimeKey = "adsWatchTimeKey";

    private const string FreeLabel = "Watch Now";
    private const string LoadingLabel = "Loading...";

    public UnityEvent OnAction;
    public UserGoldUpdateHandler OnUserGoldUpdate;
    [HideInInspector]
    public RectTransform rectTransform;
    public ProductType productType;

    public bool isWatchAds = false;

    [Header("Card Settings")]
    public int Index;
    public bool isIOS = false;
    public bool isAndroid = false;
    public string googleKey = string.Empty;
    public GameObject BuyButton;
    public Text RewardText;
    public Text PriceText;
    public Text CashType;

    public Image Cross;
    public Text Timer;

    public GoldShopOldPrice oldPrice;
    public AdSafeguard adSafeguard;

    [HideInInspector]
    public bool isTimerOn = false;

    [HideInInspector]
    public int Reward = 0;

    private bool isAdsReady = false;
    private bool isInit = false;

    public int adsWatchLimitHours = 1;
    private DateTime DateTimeLimit;
    private int adsWatchAttempt = 0;

    private bool isButtonActive = true;
    private bool isWatchAdsNotAvailable = false;

    private bool isAdsNotLoaded = false;

    private int adsSafeTime;

    public void Init(int index)
    {
        isInit = true;

        Index = index;
        rectTransform = GetComponent<RectTransform>();

        // Both keys are read with the indexer, so Settings must already hold them or Init throws
        // KeyNotFoundException.
        adsWatchLimitHours = DataManager.Settings[adsWatchTimeLimitKey];
        adsSafeTime = DataManager.Settings[adsWatchSafeTimeKey];

        // TryGetValue runs only when RewardText is set, and a miss leaves Reward at 0; with no
        // RewardText, Reward keeps its previous value, which GoldShop.SelectNecessaryGoldCard
        // sorts by.
        if (RewardText != null && DataManager.Settings.TryGetValue(googleKey, out Reward))
        {
            RewardText.text = DataManager.NumberFormatter(DataManager.Settings[googleKey]);
        }

        if (isWatchAds)
        {
            try
            {
                // Starts loading a video in advance with an empty completion callback; exceptions
                // from the ad layer are logged, not rethrown.
                AdManager.RequestVideoAds((() => { }));
            }
            catch (Exception e)
            {
                Debug.Log("Intersitial exception at: " + e);
            }
        }
    }

    void OnEnable()
    {
        // OnEnable can fire before GoldShop calls Init, while the limits are unread, so it returns
        // early until then.
        if (!isInit) return;
        if (isWatchAds)
        {
            LoadSettings();
            CheckWatchAdsAvailablty();
        }
    }


    public void SetPurchaseInfo(ProductMetadata data)
    {
        if (data == null) return;

        // A product the store reports as available is shown as owned: the price is blanked, the
        // label reads Owned, the button is disabled, the cross is shown and no price is set.
        if (InAppShop.CheckAvailability(googleKey))
        {
            //Card already bought
            if (CashType != null)
            {
                PriceText.text = string.Empty;
                CashType.text = "Owned";
                var button = GetComponentInChildren<Button>();
                if (button)
                {
                    button.enabled = false;
                }
                else
                {
                    print("Can't find button for shop card: " + gameObject.name);
                }
            }
            Cross.gameObject.SetActive(true);
            return;
        }

        if (PriceText != null)
        {
            PriceText.text = PriceFormatter(data.localizedPrice);
        }
        if (CashType != null)
        {
            CashType.text = data.isoCurrencyCode.ToUpper();
        }

        if (oldPrice != null)
        {
            oldPrice.Init();
        }
    }

    /// <summary>
    /// Layout: a 4-byte googleKey.Length in the platform's byte order, then the key's UTF-8 bytes,
    /// then one byte for the flag; a 6-character ASCII key gives 4 + 6 + 1 = 11 bytes. The length
    /// counts characters, which equals the byte count for ASCII keys.
    /// </summary>
    byte[] EncodePurchaseKeyData(bool NoAds)
    {
        byte[] length = BitConverter.GetBytes(googleKey.Length);

        byte[] key = new UTF8Encoding().GetBytes(googleKey);
        byte[] noads = BitConverter.GetBytes(NoAds);
        byte[] data = new byte[length.Length + key.Length + noads.Length];

        length.CopyTo(data, 0);
        key.CopyTo(data, length.Length);
        noads.CopyTo(data, length.Length + key.Length);

        return data;
    }

    string PriceFormatter(decimal price)
    {
        // Uses the current culture's separators with two decimals, so 1234.5 becomes "1,234.50"
        // under an English culture.
        return string.Format("{0:#,0.00}", price);
    }

    private void SaveSettings()
    {
        // The window end is saved as text in the current culture and read back with DateTime.Parse
        // in LoadSettings, so both sides use the same format.
        PlayerPrefs.SetString(adsWatchTimeKey, DateTimeLimit.ToString());
        PlayerPrefs.SetInt(adsWatchAttemptKey, adsWatchAttempt);
        PlayerPrefs.Save();
    }

    private void LoadSettings()
    {
        // With nothing stored, the default window end is now plus adsWatchLimitHours passed to
        // AddMinutes, so the first check counts attempts inside an open window.
        var adsWatchTime = PlayerPrefs.GetString(adsWatchTimeKey, (DateTime.Now.AddMinutes(adsWatchLimitHours).ToString()));
        if (!string.IsNullOrEmpty(adsWatchTime))
        {
            DateTimeLimit = DateTime.Parse(adsWatchTime);
        }
        else
        {
            DateTimeLimit = DateTime.Now;
        }
        adsWatchAttempt = PlayerPrefs.GetInt(adsWatchAttemptKey, 0);
    }

    //Check watching availability for gift ads
    private bool CheckWatchAdsAvailablty()
    {
        // There are three cases. Before the window end, with attempts under the adsWatchLimit
        // setting, the card is available. After the end, attempts reset to 0 and the card is
        // available. Otherwise, including an exact tie with the end, the card locks and the timer
        // starts; with a limit of 3 and three views made, it stays locked until the end passes.
        if (DateTime.Now < DateTimeLimit)
        {
            if (adsWatchAttempt < DataManager.Settings[adsWatchLimitKey])
            {
                Cross.gameObject.SetActive(false);
                BuyButton.SetActive(true);
                isButtonActive = true;
                isTimerOn = false;
                return true;
            }
        }

        else if (DateTime.Now > DateTimeLimit)
        {
            // The reset lives only in memory until SaveSettings runs after the next rewarded view.
            adsWatchAttempt = 0;
            Cross.gameObject.SetActive(false);
            BuyButton.SetActive(true);
            isButtonActive = true;
            isTimerOn = false;
            return true;
        }
        Cross.gameObject.SetActive(true);
        BuyButton.SetActive(false);
        isButtonActive = false;
        isTimerOn = true;
        return false;
    }


    public void BuyGold()
    {
        InAppShop.Buy(googleKey, (val, result) =>
        {
            if (!result)
            {
                Debug.Log("No buy " + val);
                return;
            }
            var requestData = EncodePurchaseKeyData(false);

            SWGateway.Main.Send(0, (byte)GatewayState.PURCHASE_GOLD, requestData, (settingsBytes) =>
            {
                OnUserGoldUpdate(BitConverter.ToInt32(settingsBytes, 0));
            });
        });
    }

    public void BuyPremium()
    {
        InAppShop.Buy(googleKey, (val, result) =>
        {
            if (!result)
            {
                Debug.Log("No buy " + val);
                return;
            }
            var requestData = EncodePurchaseKeyData(true);

            SWGateway.Main.Send(0, (byte)GatewayState.PURCHASE_GOLD, requestData, (settingsBytes) =>
            {
                OnUserGoldUpdate(BitConverter.ToInt32(settingsBytes, 0));
                AdManager.DisableAds();
            });
        });
    }

    public void BuyNoAds()
    {
        InAppShop.Buy(googleKey, (val, result) =>
        {
            if (!result)
            {
                Debug.Log(googleKey + val);
            }
            else
            {
                try
                {
                    AdManager.DisableAds();
                }
                catch (Exception e)
                {
                    Debug.Log("Intersitial exception at: " + e);
                }
            }
        });
    }

    public void WatchAds()
    {
        if (isTimerOn)
        {
            return;
        }

        if (!isButtonActive) return;
        isButtonActive = false;

        isAdsNotLoaded = false;
        // The safeguard's timeout callback sets isAdsNotLoaded, which keeps a video that finishes
        // loading later from being shown, and frees the button again.
        adSafeguard.Show(adsSafeTime, () =>
        {
            isAdsNotLoaded = true;
            isButtonActive = true;
            CheckWatchAdsAvailablty();
        });

        try
        {
            // Both branches only set isAdsReady; the video itself is shown from LateUpdate.
            if (AdManager.IsVideoLoad)
            {
                if (!isAdsNotLoaded)
                {
                    isAdsReady = true;
                }
            }
            else
            {
                AdManager.RequestVideoAds(
                    () =>
                    {
                        if (!isAdsNotLoaded)
                        {
                            isAdsReady = true;
                        }

                    });
            }
        }
        catch (Exception e)
        {
            Debug.Log("Intersitial exception at: " + e);
        }
    }

    void LateUpdate()
    {
        if (isTimerOn)
        {
            if (Timer != null)
            {
                var timeDiff = DateTimeLimit - System.DateTime.Now;
                // Only the Hours, Minutes and Seconds parts are shown, so 1 h 5 min 9 s reads
                // "01:05:09" and whole days are dropped.
                Timer.text =
              string.Format("{0:D2}:{1:D2}:{2:D2}", timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);
            }
            // Once the countdown passes zero, the recheck resets the attempts and unlocks the
            // card.
            if (DateTimeLimit - System.DateTime.Now <= new TimeSpan(0, 0, 0))
            {
                CheckWatchAdsAvailablty();
            }
        }
        else if (Timer != null)
        {
            if (!isButtonActive) {
                Timer.text = LoadingLabel;
            }
            else
            {
                Timer.text = FreeLabel;
            }
        }

        if (isAdsReady)
        {
            try
            {
                // Cleared before showing, so one ready flag shows a single video.
                isAdsReady = false;
                AdManager.ShowVideoAds((
                    () =>
                    {
                        // The first rewarded view after a reset opens a new window measured from
                        // now; later views only raise the count.
                        if (adsWatchAttempt == 0)
                        {
                            DateTimeLimit = DateTime.Now.AddMinutes(adsWatchLimitHours);
                        }
                        adsWatchAttempt++;
                        SaveSettings();
                        CheckWatchAdsAvailablty();

                        var requestData = EncodePurchaseKeyData(false);

                        // The button is re-enabled and the safeguard closed only after the server
                        // returns the new total.
                        SWGateway.Main.Send(0, (byte)GatewayState.PURCHASE_GOLD, requestData, (settingsBytes) =>
                        {
                            OnUserGoldUpdate(BitConverter.ToInt32(settingsBytes, 0));
                            adSafeguard.Close();
                            isButtonActive = true;
                        });
                    }), (
                    () =>
                    {
                        // This second callback passed to ShowVideoAds rechecks the card, closes
                        // the safeguard and frees the button without counting an attempt or
                        // sending a reward request.
                        CheckWatchAdsAvailablty();
                        adSafeguard.Close();
                        isButtonActive = true;
                    }));
            }
            catch (Exception e)
            {
                Debug.Log("Intersitial exception at: " + e);
            }
        }

    }
}
