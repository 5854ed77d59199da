using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// All state is static, so every instance shares one interstitial and one pending follow-up action.
/// </summary>
public class AdBannerManager : MonoBehaviour
{
    static BannerView bannerView;
    static InterstitialAd interstitial;
    static RewardBasedVideoAd rewardBasedVideo;
    
    static string outputMessage = string.Empty;

    static string adUnitIdInt = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    private float deltaTime = 0.0f;

    [HideInInspector]
    private static bool _loaded;
    private static bool _needShow;
    private static bool _requestNew;
    private static bool _showed;
    private static UnityAction _callback;

    private void Awake()
    {
    }

    void Start()
    {
        _needShow = false;
        _showed = false;

        RequestInterstitial();
    }

    void LateUpdate()
    {
    }

    static void RequestInterstitial()
    {
        Debug.Log("RequestInterstitial");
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

        // Start must have run first, because only RequestInterstitial creates the interstitial.
        // When no ad is ready, the follow-up runs at once.
        if (interstitial.IsLoaded())
        {
            Debug.Log("interstitial.IsLoaded");

            interstitial.Show();
        }
        else
        {
            Debug.Log("interstitial not Loaded - request");
            interstitial.Destroy();
            RequestInterstitial();
            _callback();
        }
    }
}
