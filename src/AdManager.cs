using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// All state is static, so every instance shares one interstitial and one pending follow-up action.
/// </summary>
public class AdManager : MonoBehaviour
{
    static BannerView bannerView;
    static InterstitialAd interstitial;
    static RewardBasedVideoAd rewardBasedVideo;
    
    static string outputMessage = string.Empty;

    static string adUnitIdInt = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    static string adUnitIdBanner = "YOUR_BANNER_AD_UNIT_ID";
    static string adUnitIdVideo = "YOUR_VIDEO_AD_UNIT_ID";

    private const string NoAdsKey = "noAds";

    private float deltaTime = 0.0f;

    [HideInInspector]
    private static bool _loaded;
    private static bool _needShow;
    private static bool _requestNew;
    private static bool _showed;
    private static UnityAction _callback;
    private static UnityAction _videoLoaded;
    private static UnityAction _videoFailed;
    private static UnityAction _afterShow;
    private static UnityAction _afterSkip;
    private static bool _rewarded;

    /// <summary>
    /// Set for good by DisableAds (kept in PlayerPrefs); interstitials and the banner are then off.
    /// </summary>
    public static bool AdsDisable
    {
        get { return PlayerPrefs.GetInt(NoAdsKey, 0) > 0; }
    }

    public static bool IsInterstitialLoaded
    {
        get { return interstitial != null && interstitial.IsLoaded(); }
    }

    public static bool IsVideoLoad
    {
        get { return rewardBasedVideo != null && rewardBasedVideo.IsLoaded(); }
    }

    private void Awake()
    {
    }

    void Start()
    {
        _needShow = false;
        _showed = false;

        RequestInterstitial(null, null);
    }

    void LateUpdate()
    {
    }

    public static void RequestInterstitial(UnityAction onLoaded, UnityAction onFailed)
    {
        Debug.Log("RequestInterstitial");
        if (AdsDisable)
        {
            if (onFailed != null)
            {
                onFailed();
            }
            return;
        }
        // Any earlier ad is destroyed before a new one takes its place.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(adUnitIdInt);
        _showed = false;

        //loaded
        interstitial.OnAdLoaded += (sender, args) =>
        {
            Debug.Log("OnAdLoaded");
            if (onLoaded != null)
            {
                onLoaded();
            }
        };
        //close
        interstitial.OnAdClosed += (sender, args) =>
        {
            OnAdClose();
        };
        //fail
        interstitial.OnAdFailedToLoad += (a, b) =>
        {
            Debug.Log("OnAdFailedToLoad " + a + ":" + b);
            // Running the follow-up when loading fails keeps the game moving when no ad can
            // appear.
            if (_callback != null)
            {
                _callback();
            }

            _requestNew = true;
            if (onFailed != null)
            {
                onFailed();
            }
        };

        interstitial.OnAdOpening += (a, b) =>
        {
            Debug.Log("OnAdOpening " + a + ":" + b);
        };
        interstitial.OnAdLeavingApplication += (a, b) =>
        {
            Debug.Log("OnAdLeavingApplication " + a + ":" + b);
        };

        // Create an ad request.
        AdRequest request = CreateAdRequest();

        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    static void OnAdClose()
    {
        Debug.Log("OnAdClosed");
        if (_callback != null)
        {
            _callback();
        }

        // Cleared so that a later close does not run the same action a second time.
        _callback = null;
        _requestNew = true;
    }

    public void ClickCloseBanner()
    {
    }

    private static AdRequest CreateAdRequest()
    {
        Debug.Log("CreateAdRequest");
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        return request;
    }

    public static void ShowInterstitial(UnityAction callback)
    {
        // Stored before showing, so the close or failure handler can run it later.
        _callback = callback;
        Debug.Log("ShowInterstitial ");

        // When ads are off or no ad is ready, the follow-up runs at once.
        if (AdsDisable)
        {
            _callback = null;
            callback();
            return;
        }
        if (IsInterstitialLoaded)
        {
            Debug.Log("interstitial.IsLoaded");

            interstitial.Show();
        }
        else
        {
            Debug.Log("interstitial not Loaded - request");
            // Cleared first, so a failed load of the new request does not run it a second time.
            _callback = null;
            RequestInterstitial(null, null);
            callback();
        }
    }

    public static void DisableAds()
    {
        Debug.Log("DisableAds");
        PlayerPrefs.SetInt(NoAdsKey, 1);
        PlayerPrefs.Save();
        HideBanner();
    }

    public static void ShowBanner(UnityAction onShown)
    {
        Debug.Log("ShowBanner");
        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        bannerView = new BannerView(adUnitIdBanner, AdSize.Banner, AdPosition.Bottom);
        bannerView.OnAdLoaded += (sender, args) =>
        {
            if (onShown != null)
            {
                onShown();
            }
        };
        bannerView.LoadAd(CreateAdRequest());
    }

    public static void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    /// <summary>
    /// The video's events are wired once; each request replaces the pending load callbacks.
    /// </summary>
    public static void RequestVideoAds(UnityAction onLoaded, UnityAction onFailed = null)
    {
        Debug.Log("RequestVideoAds");
        if (rewardBasedVideo == null)
        {
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += (sender, args) =>
            {
                Debug.Log("OnVideoLoaded");
                if (_videoLoaded != null)
                {
                    _videoLoaded();
                }
            };
            rewardBasedVideo.OnAdFailedToLoad += (sender, args) =>
            {
                Debug.Log("OnVideoFailedToLoad " + args.Message);
                if (_videoFailed != null)
                {
                    _videoFailed();
                }
            };
            rewardBasedVideo.OnAdRewarded += (sender, args) =>
            {
                _rewarded = true;
            };
            rewardBasedVideo.OnAdClosed += (sender, args) =>
            {
                Debug.Log("OnVideoClosed rewarded: " + _rewarded);
                var callback = _rewarded ? _afterShow : _afterSkip;
                _afterShow = null;
                _afterSkip = null;
                if (callback != null)
                {
                    callback();
                }
            };
        }

        _videoLoaded = onLoaded;
        _videoFailed = onFailed;
        rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitIdVideo);
    }

    /// <summary>
    /// afterShow runs when the video was watched to the end, afternSkip when it was closed early or none was loaded.
    /// </summary>
    public static void ShowVideoAds(UnityAction afterShow, UnityAction afternSkip)
    {
        Debug.Log("ShowVideoAds");
        if (!IsVideoLoad)
        {
            if (afternSkip != null)
            {
                afternSkip();
            }
            return;
        }

        _afterShow = afterShow;
        _afterSkip = afternSkip;
        _rewarded = false;
        rewardBasedVideo.Show();
    }
}
