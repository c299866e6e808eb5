/*
 * Sets up the game's online services through one lazily created singleton component. load signs in
 * to Google Play Games with saved games enabled, initialises the Facebook SDK, hooks the Firebase
 * Messaging events and logs a login event. When the ads preference is 1, it also starts loading an
 * interstitial and a bottom smart banner. The interstitial is kept ready by requesting a new one
 * whenever it closes or is not loaded at show time. Static fields hold the ad objects and a
 * 14-slot cloud data array for other code.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Firebase;
using Firebase.Messaging;
using Firebase.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;

public class NetworkCtr : MonoBehaviour
{
    public static InterstitialAd interstitial;
    public static BannerView bannerView;
    /** singleton */
    static NetworkCtr instance;
    bool isSaving;
    public static NetworkCtr Instance
    {
        get
        {
            // Unity's bool conversion treats a destroyed component as false, so a new GameObject
            // carrying this component is created when none exists or the previous one was
            // destroyed.
            if (!instance)
            {
                instance = new GameObject("NetworkCtr").AddComponent<NetworkCtr>();
            }
            return instance;
        }
    }

    /** Awake */
    void Awake()
    {
        // The last component to wake becomes the singleton, and the shared static cloud array is
        // reset to 14 null slots.
        instance = this;
        cloudData01 = new string[14];
    }

    /** firebase dependent */
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public void load()
    {
        /** gpg */
        SignIn();
        Facebook.Unity.FB.Init();
        /** firebase */
        FirebaseMessaging.TokenReceived += this.OnTokenReceived;
        FirebaseMessaging.MessageReceived += this.OnMessageReceived;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);

        /** ad */
        if (PlayerPrefs.GetInt(GameLoad._ADS) == 1)
        {
            // Ads load only when the stored flag is exactly 1; GetInt returns 0 for a missing key,
            // so no ads are requested until the flag has been set.
            RequestInterstitial();
            RequestBanner();
            GameLoad.adsLoad = true;
        }
    }
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
    }
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
    }

    /** gpg util */
    public void SignIn()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        // The sign-in result is ignored here, so later score reports run whether or not
        // authentication succeeded.
        Social.localUser.Authenticate((bool success) => {
        });
    }
    public static void AddScoreToLeaderboard(string leaderboardId, long score)
    {
        Social.ReportScore(score, leaderboardId, (bool success) => { });
    }
    public static void ShowLeaderboardsUI()
    {
        if (FScript.checkConect())
        {
            FirebaseAnalytics.LogEvent("view_leadbord", "percent", 1);
            Social.ShowLeaderboardUI();
        }
    }

    /** ad manager */
    public void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }
    public void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // The previous interstitial is destroyed before its reference is replaced, so only one of
        // these ad objects is held at a time.
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);

        // Closing a shown ad calls RequestInterstitial again, so the next ShowInterstitial
        // normally finds a loaded ad.
        interstitial.OnAdClosed += OnInterstitialClosed;
    }
    void OnInterstitialClosed(object sender, EventArgs args)
    {
        RequestInterstitial();
    }
    public void ShowInterstitial()
    {
        if (PlayerPrefs.GetInt(GameLoad._ADS) == 1 && FScript.checkConect())
        {
            // An ad still loading is not waited for: a new request replaces it, and this call
            // shows nothing.
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
            else
            {
                RequestInterstitial();
            }
        }
    }

    /* data load save */
    public static string[] cloudData01 = new string[14];
}
