/*
 * Shows Heyzap banner and interstitial ads unless the user is premium or has turned ads off, a
 * choice saved in PlayerPrefs. Start begins the remote ad-settings fetch and registers SDK
 * listeners, which route state strings to the event handler methods below. Interstitials are paced
 * by lastAdsTimestamp, which start() and each shown interstitial reset, against the user's
 * adsInterval; pause() carries the elapsed time into the next start(). A callback given to show()
 * runs 0.3 s after the interstitial is dismissed or fails, or at once when ads are off. Banner
 * visibility changes are pushed to board and hud as a height.
 */
using System;

using UnityEngine;
using Heyzap;

public class Ads : MonoBehaviour {

    public bool adsOff;
    public Board board;
    public HUD hud;
    public BottomPanel panel;

    /// <summary>
    /// Banner height in pixels once onAdLoadedEvent has scaled it by screen density; board and hud
    /// reserve this much space.
    /// </summary>
    public float height = 50f;

    /// <summary>
    /// True while board and hud are laid out for a banner; it makes showBanner and hideBanner act
    /// once per change.
    /// </summary>
    private bool isShowing;

    /// <summary>
    /// DateTime.MinValue means no pacing is running, either before start() or after stop().
    /// </summary>
    private DateTime lastAdsTimestamp;
    private int showedInterstitials;

    /// <summary>
    /// Only one callback can be pending; a later show() replaces an unrun one.
    /// </summary>
    private Action myCallback;

    private string myTag = "monetizing";

    /// <summary>
    /// Elapsed time saved by pause(); zero means there is nothing to carry into start().
    /// </summary>
    private TimeSpan whenPaused = TimeSpan.Zero;

    private void
    Start()
    {
        // Premium users get neither the SDK setup nor the settings fetch.
        if (User.premium) {
            adsOff = true;
        } else {
            StartCoroutine(Server.Instance.getAdsData());
            adsOff = PlayerPrefsX.GetBool("Ads_off", false);
            initialize();
        }
    }

    public void
    initialize()
    {
        if (!adsOff) {
            HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
            HeyzapAds.ShowDebugLogs();
            HeyzapAds.ShowThirdPartyDebugLogs();

            // Any state string not tested below is ignored.
            HZBannerAd.AdDisplayListener bannerListener = delegate(string adState, string tag) {
                Debug.Log("UOVO ### BANNER AdDisplayListener.adState: " + adState + ", " + tag);
                if (adState == "loaded")
                    onAdLoadedEvent();
                if (adState == "error")
                    onAdFailedEvent();
                if (adState == "click")
                    onAdClickedEvent();
            };
            
            HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string tag) {
                Debug.Log("UOVO ### INTERSTITIAL AdDisplayListener.adState: " + adState + ", " + tag);
                if (adState.Equals("show"))
                    onInterstitialShownEvent();
                if (adState.Equals("hide"))
                    onInterstitialDismissedEvent();
                if (adState.Equals("click"))
                    onInterstitialClickedEvent();
                if (adState.Equals("failed"))
                    onInterstitialFailedEvent();
                if (adState.Equals("available"))
                    onInterstitialLoadedEvent();
                if (adState.Equals("fetch_failed"))
                    onInterstitialFailedEvent();
            };
            
            HeyzapAds.NetworkCallbackListener networkListener = delegate(string network, string callback) {
                Debug.Log("UOVO ### NetworkCallbackListener: " + network + ", " + callback);
                // Cross-promotion waits until Chartboost reports it is initialized.
                if (network == HeyzapAds.Network.CHARTBOOST && callback == HeyzapAds.NetworkCallback.INITIALIZED) {
                    crossPromotion();
                }
            };
            HeyzapAds.SetNetworkCallbackListener(networkListener);
            
            HZBannerAd.SetDisplayListener(bannerListener);
            HZInterstitialAd.SetDisplayListener(interstitialListener);
        }
    }

    public void
    loadBanner()
    {
        // The banner's "loaded" state comes back through bannerListener to onAdLoadedEvent and
        // then showBanner.
        HZBannerShowOptions showOptions = new HZBannerShowOptions();
        showOptions.Position = "bottom";
        HZBannerAd.ShowWithOptions(showOptions); 
    }

    public void
    showBanner()
    {
        // This does not display the banner itself; it only records the state and shifts the
        // layout.
        if (!User.premium && !adsOff && Singleton<User>.Instance.adsShowingBanners && !isShowing) {

            isShowing = true;

            board.updateForBannerAd(height, isShowing);
            hud.updateForBannerAd(height, isShowing);
        }
    }

    public void
    hideBanner()
    {
        if (isShowing) {

            isShowing = false;
            HZBannerAd.Hide();

            board.updateForBannerAd(height, isShowing);
            hud.updateForBannerAd(height, isShowing);
        }
    }

    public void
    showFullscreen()
    {
        // With ads off, the pending callback runs at once so the caller's flow continues.
        if (!adsOff)
            HZInterstitialAd.ShowWithOptions(new HZShowOptions() { Tag = myTag });
        else
            runCallback();
    }

    public void
    turnOff(bool off=true)
    {
        // Turning ads off destroys the banner and restores the layout; turning them on sets up the
        // SDK again.
        if (off) {
            PlayerPrefsX.SetBool("Ads_off", true);
            adsOff = off;
            HZBannerAd.Destroy();
            hideBanner();
        } else {
            PlayerPrefsX.SetBool("Ads_off", false);
            adsOff = off;
            initialize();
        }
    }

    public void
    prepare()
    {
        print("UOVO ### Screen.dpi = " + Screen.dpi + ", density = " + DisplayMetricsAndroid.Density + ", scaled density = " + DisplayMetricsAndroid.ScaledDensity);
        whenPaused = TimeSpan.Zero;
    }

    public void
    start()
    {
        lastAdsTimestamp = DateTime.Now;
        showedInterstitials = 0;
        
        // Example: pause() 40 s after the last ad stores 40 s, so start() sets lastAdsTimestamp to
        // now minus 40 s and the interval continues from 40.
        if (whenPaused != TimeSpan.Zero) {
            lastAdsTimestamp = DateTime.Now.Add(-whenPaused);
            Debug.Log("UOVO ### start | lastAdsTimestamp = " + lastAdsTimestamp + ", whenPaused = " + whenPaused);
            whenPaused = TimeSpan.Zero;
        }
    }

    public void
    pause()
    {
        // If no pacing is running, the previously stored whenPaused is kept.
        if (lastAdsTimestamp != DateTime.MinValue)
            whenPaused = DateTime.Now - lastAdsTimestamp;
        Debug.Log("UOVO ### pause | whenPaused = " + whenPaused + ", lastAdsTimestamp = " + lastAdsTimestamp + ", DateTime.Now = " + DateTime.Now);
        stop();
    }

    public void
    stop()
    {
        lastAdsTimestamp = DateTime.MinValue;
        showedInterstitials = 0;
    }

    public bool
    shouldShow()
    {
        return shouldShow(false);
    }

    /// <summary>
    /// Forcing lowers the wait to 60 s. For example, with interval 90 and 70 s since the last ad, a
    /// forced call returns true and an unforced one false. With ads off it is always false.
    /// </summary>
    public bool
    shouldShow(bool force)
    {
        bool should = false;
        int secondsDiff = 0;

        if (lastAdsTimestamp != DateTime.MinValue) {
            TimeSpan diff = DateTime.Now - lastAdsTimestamp;
            secondsDiff = (int)diff.TotalSeconds;
            if ((force && secondsDiff > 60) || secondsDiff > Singleton<User>.Instance.adsInterval)
                should = true;
        } else if (force && showedInterstitials == 0) {
            should = true;
        }

        Debug.Log("UOVO ### shouldShow | " + should + ", secondsDiff = " + secondsDiff + ", lastAdsTimestamp = " + lastAdsTimestamp + ", interval = " + Singleton<User>.Instance.adsInterval);
        // adsOff is applied last, so the log still shows the timing result.
        return should && !adsOff;
    }

    public void
    show(Action callback)
    {
        show(false, callback);
    }

    public void   
    show(bool check, Action callback)
    {
        // When check is false the ad is shown unconditionally; when it is true the forced 60 s
        // rule applies, and on failure the callback is neither stored nor run.
        if (!check || (check && shouldShow(true))) {
            Debug.Log("UOVO ### showFullscreen");
            myCallback = callback;
            showFullscreen();
        }
    }

    public void
    crossPromotion()
    {
        // Cross-promotion is skipped on first use.
        if (Singleton<User>.Instance.firstUse) return;

        Debug.Log("UOVO ### crossPromotion");
        HZInterstitialAd.ChartboostShowForLocation("Startup");
    }

    private void runCallback()
    {
        if (myCallback != null) {
            myCallback();
            // Cleared after running, so each show() runs its callback at most once.
            myCallback = null;
        }
    }

    #region Banner Event Handlers

    public void onAdLoadedEvent(float height=50)
    {
        Debug.Log("MY onAdLoadedEvent.height: " + height);
        // Example: a 50-unit banner at density 2 gives a height of 100.
        this.height = height * DisplayMetricsAndroid.Density;
        showBanner();
    }
    
    public void onAdFailedEvent()
    {
        Debug.Log("MY onAdFailedEvent");
    }
    
    public void onAdClickedEvent()
    {
        Debug.Log("MY onAdClickedEvent");
    }
    
    public void onAdExpandedEvent()
    {
        Debug.Log("MY onAdExpandedEvent");
    }
    
    public void onAdCollapsedEvent()
    {
        Debug.Log("MY onAdCollapsedEvent");
    }

    #endregion

    #region Interstitial Event Handlers

    public void onInterstitialLoadedEvent()
    {
        Debug.Log("MY onInterstitialLoadedEvent");
    }

    public void onInterstitialFailedEvent()
    {
        Debug.Log("MY onInterstitialFailedEvent");
        // Invoke calls runCallback by name after 0.3 s.
        Invoke("runCallback", .3f);
    }
    
    public void onInterstitialShownEvent()
    {
        Debug.Log("MY onInterstitialShownEvent");
        // Showing an interstitial restarts the pacing interval.
        lastAdsTimestamp = DateTime.Now;
        showedInterstitials++;
    }

    public void onInterstitialClickedEvent()
    {
        Debug.Log("MY onInterstitialClickedEvent");
    }
    
    public void onInterstitialDismissedEvent()
    {
        Debug.Log("MY onInterstitialDismissedEvent");
        // Requests the next interstitial under the same tag.
        if (!adsOff)
            HZInterstitialAd.Fetch(myTag);

        Invoke("runCallback", .3f);
    }

    public void onInterstitialExpiredEvent()
    {
        Debug.Log("MY onInterstitialExpiredEvent");
        if (!adsOff)
            HZInterstitialAd.Fetch(myTag);
    }

    #endregion
}
