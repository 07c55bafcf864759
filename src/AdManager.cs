/*
 * Shows banner and interstitial ads unless the saved unlock type is Purchase, keeping a single
 * instance. Once the remote config fetch succeeds, it picks ad unit ids, caches the unlock type
 * and orientation, and preloads an interstitial. Each level load then shows the banner or requests
 * one, and ShowInterstitial shows an interstitial on every second call. StartGame before a
 * successful fetch uses the fields' initial values. Native ad objects are released in OnDestroy.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private void Awake()
    {
        // A second AdManager destroys its own GameObject, so Instance stays the first one.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // FirebaseRC must be assigned in the inspector before Start, since the subscription
        // dereferences it.
        FirebaseRC.FetchCompleteSuccess += OnFetchCompleteSuccess;
        // The banner comes with every level loaded from the menu.
        LevelLoader.Instance.LevelSceneLoadedEvent += StartGame;
    }

    private void OnFetchCompleteSuccess()
    {
        SetAdIds();

        // Cached here for StartGame; ShowInterstitial reads it again from SaveManager on each
        // call.
        unlockType = SaveManager.Instance.unlockType;
        prevOrientation = Screen.orientation;

        if (unlockType != UnlockType.Purchase) {
            RequestInterstitial();
        }
    }

    public void OnPurchaseFinished()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
        }
    }

    public void StartGame()
    {
        if (unlockType != UnlockType.Purchase)
        {
            if (bannerView != null) {
                bannerView.Show();
            } else {
                RequestBanner();
            }
        }
    }

    public void ShowInterstitial()
    {
        // Read afresh, so a purchase made since the fetch stops interstitials from this call on.
        unlockType = SaveManager.Instance.unlockType;

        if (unlockType != UnlockType.Purchase)
        {
            interstitialCounter++;
            // With interstitialFreq 2, calls 2, 4, 6 show an ad; when none is loaded on such a
            // call, a new load starts and no ad shows that turn.
            if (interstitialCounter % interstitialFreq == 0)
            {
                if (interstitial != null && interstitial.IsLoaded())
                {
                    interstitial.Show();
                }
                else
                {
                    RequestInterstitial();
                }
            }
        }
    }
    
    private void SetAdIds() {
        bool result = Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
        
        var frequency = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ad_frequency").DoubleValue;
        // The int overload of Range excludes the upper bound, so this draws 1 to 100; an
        // ad_frequency of 30 picks the first id set about 30 times in 100.
        var randomValue = UnityEngine.Random.Range(1, 101);

        // Convert.ToInt32 rounds to the nearest integer, so 29.6 becomes 30.
        int frequencyInt = Convert.ToInt32(frequency);

        if (randomValue <= frequencyInt) {
            adUnitBannerId = "YOUR_BANNER_AD_UNIT_ID";
            adUnitIdInterstitial = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        } else {
            adUnitBannerId = string.Empty;
            adUnitIdInterstitial = "YOUR_ALTERNATE_INTERSTITIAL_AD_UNIT_ID";
        }
    }

    private void RequestBanner()
    {
        AdSize adSize = new AdSize(adWidth, adHeight);

        // A new banner is built only when none exists or the orientation cached at fetch differs
        // from the one the last banner was built for.
        if (bannerView == null || bannerLoadedFor != prevOrientation)
        {
            bannerLoadedFor = Screen.orientation;

            bannerView = new BannerView(adUnitBannerId, AdSize.SmartBanner, AdPosition.Bottom);

            // Create an empty ad request.
            AdRequest request = new AdRequest.Builder()
                    .AddKeyword("game")
                    .AddTestDevice("TEST_DEVICE_ID_1")
                    .AddTestDevice("TEST_DEVICE_ID_2")
                    .AddTestDevice("TEST_DEVICE_ID_1")
                    .Build();
            bannerView.LoadAd(request);
        }
    }

    private void RequestInterstitial()
    {
        // Each call destroys the previous interstitial object and replaces it with a fresh load.
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitIdInterstitial);
        AdRequest request = new AdRequest.Builder()
            .AddKeyword("game")
            .AddTestDevice("TEST_DEVICE_ID_2")
            .AddTestDevice("TEST_DEVICE_ID_1")
            .Build();

        interstitial.LoadAd(request);
    }

    void HandleAdClosed(object obj, EventArgs args)
    {
    }

    private void CalcBannerSize()
    {
        // Converts pixels to density-independent units at 160 dpi: 1080 px at 480 dpi gives 360.
        adWidth = (int)(Screen.width / (Screen.dpi / 160f));

        float height = Screen.height / (Screen.dpi / 160f);
        if (height <= 400f)         // 320x32 Banner 		
        {
            adHeight = 32;
        }
        else if (height > 400f && height < 720f)
        {
            adHeight = 50;
        }
        else if(height >= 720f)         // 728x90 IAB Leaderboard 		 
        {
            adHeight = 90;
        }
    }

    /// <summary>
    /// Native banner and interstitial are released with this object.
    /// </summary>
    private void OnDestroy()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
    }

    #region 指定广告尺寸

    private int adWidth = 360;
    private int adHeight = 50;

    #endregion

    public static AdManager Instance;

    public FirebaseRemoteControlInit FirebaseRC;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private int interstitialCounter;

    private ScreenOrientation prevOrientation = ScreenOrientation.LandscapeLeft;
    private ScreenOrientation bannerLoadedFor = ScreenOrientation.LandscapeLeft;

    private UnlockType unlockType;
    private int interstitialFreq = 2;
    private string adUnitBannerId = string.Empty;
    private string adUnitIdInterstitial = "YOUR_INTERSTITIAL_AD_UNIT_ID";
}
