/*
 * Shows AdMob banner and interstitial ads for the whole game and limits them by a daily ad-click
 * count kept in PlayerPrefs. The first instance initializes the SDK, survives scene loads and
 * builds both requests, while any later copy destroys itself. Ad callbacks may arrive off the
 * Unity main thread, so anything that touches PlayerPrefs or rebuilds an ad is queued through
 * UnityMainThreadDispatcher. A close or a load failure detaches the handlers and queues a fresh
 * request, which is skipped once ShouldShowAds returns false. A banner opening or an interstitial
 * leaving the app counts as a click, and ShouldShowAds clears the count on a new day.
 */
using System;
using GoogleMobileAds.Api;
using System.Collections;
using UnityEngine;


public class AdmobMan : MonoBehaviour {

    /// <summary>
    /// Static, so the guard holds across scene loads even when a later scene carries another
    /// AdmobMan.
    /// </summary>
    public static bool IsInitialize = false;
    private static BannerView BannerObj = null;
    

    public  static InterstitialAd  InterstitialObj = null;
    

    /// <summary>
    /// Set only by the instance that initialized the SDK; RewardADMan goes through it to count
    /// clicks.
    /// </summary>
    public static AdmobMan Intence = null;
    
    
    private const string AdmobID = "YOUR_ADMOB_APP_ID";
    private const string BannerID = "YOUR_BANNER_AD_UNIT_ID";
    private const string InterstitialID = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    private void Awake()
    {
        // A later copy is destroyed at once, so the SDK is initialized and the requests are built
        // a single time.
        if (!IsInitialize) {
            Intence = this;
            DontDestroyOnLoad(this.gameObject);

            MobileAds.Initialize(AdmobID);

            BuildBannerADRequest();
            BuildInterstitialADRequest();
            IsInitialize = true;
        } else {
            DestroyImmediate(this.gameObject);
        }
    }


    //Banner Logic
    private void BuildBannerADRequest()
    {
        
        if(!ShouldShowAds()){return;}
        
        // A new view is made on each build; the previous one was destroyed in the close handler.
        BannerObj = new BannerView(BannerID, AdSize.Banner, AdPosition.Top);
        BannerObj.OnAdFailedToLoad += HandleOnAdFailedToLoad__BannerObj;
        BannerObj.OnAdOpening += HandleOnAdOpened__BannerObj;
        BannerObj.OnAdClosed += HandleOnAdClosed__BannerObj;
        AdRequest request = new AdRequest.Builder().Build();
        BannerObj.LoadAd(request);
    }
    
    
    /// <summary>
    /// A failed banner load is handled like a close, so a new banner request is built on the main
    /// thread.
    /// </summary>
    public void HandleOnAdFailedToLoad__BannerObj(object sender, AdFailedToLoadEventArgs args)
    {
        HandleOnAdClosed__BannerObj(null,null);
    }

    /// <summary>
    /// A banner opening is counted as an ad click.
    /// </summary>
    public void HandleOnAdOpened__BannerObj(object sender, EventArgs args)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(ADClickGenerated());
    }

    /// <summary>
    /// Handlers come off the old view, and it is destroyed, before the rebuild, because
    /// BuildBannerADRequest adds them again on a new view. The rebuild reads PlayerPrefs, so it is
    /// queued to the main thread.
    /// </summary>
    public void HandleOnAdClosed__BannerObj(object sender = null, EventArgs args = null)
    {
        BannerObj.OnAdFailedToLoad -= HandleOnAdFailedToLoad__BannerObj;
        BannerObj.OnAdOpening -= HandleOnAdOpened__BannerObj;
        BannerObj.OnAdClosed -= HandleOnAdClosed__BannerObj;
        BannerObj.Destroy();
        UnityMainThreadDispatcher.Instance().Enqueue(BuildBannerADRequest);
    }
    

    //Inter Logic
    private void BuildInterstitialADRequest () {
        
        
        if(!ShouldShowAds()){return;}
        
        // The interstitial object is made once and reused for every reload; only the request and
        // the handlers are renewed.
        if (InterstitialObj == null) {
            InterstitialObj = new InterstitialAd(InterstitialID);
        }
        AdRequest request = new AdRequest.Builder().Build();
        InterstitialObj.OnAdLoaded += HandleOnAdLoaded;
        InterstitialObj.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        InterstitialObj.OnAdOpening += HandleOnAdOpened;
        InterstitialObj.OnAdClosed += HandleOnAdClosed;
        InterstitialObj.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        InterstitialObj.LoadAd(request);
    }
    public void HandleOnAdLoaded(object sender, EventArgs args){}

    /// <summary>
    /// A failed load takes the close path, so the handlers are detached and a new load is queued.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args){HandleOnAdClosed(null,null);}

    public void HandleOnAdOpened(object sender, EventArgs args){}

    /// <summary>
    /// Handlers come off before BuildInterstitialADRequest adds them again; otherwise each reload
    /// would stack another set. The reload reads PlayerPrefs, so it is queued to the main thread.
    /// </summary>
    public void HandleOnAdClosed(object sender = null, EventArgs args = null)
    {
        InterstitialObj.OnAdLoaded -= HandleOnAdLoaded;
        InterstitialObj.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        InterstitialObj.OnAdOpening -= HandleOnAdOpened;
        InterstitialObj.OnAdClosed -= HandleOnAdClosed;
        InterstitialObj.OnAdLeavingApplication -= HandleOnAdLeavingApplication;
        UnityMainThreadDispatcher.Instance().Enqueue(BuildInterstitialADRequest);
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(ADClickGenerated());
    }


    /// <summary>
    /// Called when the game scene starts; if the ad has not loaded yet, nothing is shown and
    /// nothing waits for it.
    /// </summary>
    public static void ShowInterstitialAD()
    {
        if(!ShouldShowAds()){return;}
        if (InterstitialObj != null && InterstitialObj.IsLoaded()) {
            InterstitialObj.Show();
        }
    }
    
    
    /// <summary>
    /// Coroutine run on the main thread: it adds one to the stored click count, kept as a string,
    /// and stamps today's date, e.g. "3" becomes "4".
    /// </summary>
    public IEnumerator ADClickGenerated()
    {
        int TotalAdClick = 0;
        
            if (PlayerPrefs.GetString("TotalAdClick") != string.Empty)
            {
                TotalAdClick = int.Parse(PlayerPrefs.GetString("TotalAdClick"));
            }   TotalAdClick++; 
        PlayerPrefs.SetString("TotalAdClick",TotalAdClick.ToString());
        PlayerPrefs.SetString("LastAdClick",DateTime.Now.ToString("yyyy/MM/dd"));
        yield return null;
    }
    
    /// <summary>
    /// Ads are allowed while no count is stored or the count is 3 or below. From 4 they stay off
    /// until the stored date differs from today; then both keys are removed and ads return. E.g. a
    /// fourth click today gives false for the rest of the day.
    /// </summary>
    public static bool ShouldShowAds()
    {
        int TotalAdClick = 0;
            if (PlayerPrefs.GetString("TotalAdClick") != string.Empty)
            {
                TotalAdClick = int.Parse(PlayerPrefs.GetString("TotalAdClick"));
            }
            else
            {
                return true;
            }


            if (TotalAdClick <= 3) {
                return true;
            }

            string LastADClick = PlayerPrefs.GetString("LastAdClick");
            string timeStampTookByClients = DateTime.Now.ToString("yyyy/MM/dd");
            
            
            if (LastADClick != timeStampTookByClients) {
                
                PlayerPrefs.DeleteKey("TotalAdClick");
                PlayerPrefs.DeleteKey("LastAdClick");
                return true;
            }
          
            
            return false;
    }
    
}
