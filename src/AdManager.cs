/*
 * Manages every ad the game shows through one persistent component: AdMob banners and
 * interstitials, Unity Ads videos, and a stored remove-ads flag. Callers use the static methods,
 * and each reaches the component through getInstance, which creates it and initializes Unity Ads
 * on first use. A caller's interstitial or rewarded callback waits in a static slot until a result
 * handler or a fallback path invokes it and sets the slot to null, so each stored callback runs at
 * most once. Interstitials try AdMob first, then the Unity Ads "video" placement, and otherwise
 * call back at once.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
	
	/// <summary>
	/// Set once by getInstance; later calls return this component without creating another object.
	/// </summary>
	private static AdManager m_instance;

	// Intersitial delegate property (pausing the game etc)
	public delegate void IntersitialResult();

	/// <summary>
	/// Callback type for rewarded videos; the bool tells the caller whether to grant the reward.
	/// </summary>
	public delegate void RewardedResultAction( bool isRewarded );

    // Private properties
    private static bool		isBannerOnAir	= false;

    // Public properties
    public static IntersitialResult intersitialResultAction;

  
    public BannerView			bannerView;
    public InterstitialAd		interstitial;
    public RewardBasedVideoAd	rewardBasedVideo;

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0051:Remove unused private members", Justification = "Used by Unity")]
	void Awake()
    {
        // Keeps the ad object alive across scene loads so SDK callbacks still find their handlers;
        // AddComponent in getInstance runs this immediately.
        DontDestroyOnLoad(this.gameObject);
    }
    #region RIGISTER
    public static AdManager getInstance()
	{
		
        // The first call initializes Unity Ads, builds the host GameObject and wires the
        // rewarded-video handlers; they are attached only here, so each is added once.
        if (m_instance == null)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");

			// Create instance
            GameObject obj = new GameObject();
            obj.name = "AdsManager";
            m_instance = obj.AddComponent<AdManager>();

            // For Rewarded video
            {
                m_instance.rewardBasedVideo = RewardBasedVideoAd.Instance;
                m_instance.rewardBasedVideo.OnAdLoaded      += m_instance.HandleRewardBasedVideoLoaded;
                m_instance.rewardBasedVideo.OnAdFailedToLoad += m_instance.HandleRewardBasedVideoFailedToLoad;
                m_instance.rewardBasedVideo.OnAdOpening     += m_instance.HandleRewardBasedVideoOpened;
                m_instance.rewardBasedVideo.OnAdStarted     += m_instance.HandleRewardBasedVideoStarted;
                m_instance.rewardBasedVideo.OnAdRewarded    += m_instance.HandleRewardBasedVideoRewarded;
                m_instance.rewardBasedVideo.OnAdClosed		+= m_instance.HandleRewardBasedVideoClosed;
                m_instance.rewardBasedVideo.OnAdLeavingApplication += m_instance.HandleRewardBasedVideoLeftApplication;
                m_instance.RequestRewardBasedVideo();
            }
        }
        return m_instance;
    }
    #endregion 

    /// <summary>
    /// Stores 1 through the property setter; afterwards requestInterstitial does nothing and
    /// showInterstitial calls back without showing an ad.
    /// </summary>
    public static void removeAds()
    {
        removeAdsPurchased = true;
    }

    #region REMOVE ADS PURCHASE

    public	static bool removeAdsPurchased
    {
        get
        {
            // A missing key is written as 0 first, so the first read on a new install stores and
            // returns false; only a stored 1 counts as purchased.
            if (!SecuredPlayerPrefs.HasKey("removeAdsPurchased"))
            {
                SecuredPlayerPrefs.SetInt("removeAdsPurchased", 0);
            }
			return SecuredPlayerPrefs.GetInt("removeAdsPurchased") == 1;
        }
        set
        {
            SecuredPlayerPrefs.SetInt("removeAdsPurchased", (value == true) ? 1 : 0);
        }
    }
    #endregion

    #region BANNER AD
    public static void showBanner()
    {
        // While a banner is still loading the flag is false, so another call issues a new request;
        // with no network nothing is requested.
        if (isBannerOnAir) return;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            AdManager instance = AdManager.getInstance();
            instance.RequestBanner();
        }
    }
    public static void destroyBanner()
    { 
        // Creates the manager if needed; when no banner exists nothing changes.
        AdManager instance = AdManager.getInstance();
        if (instance.bannerView !=null)
        {
            instance.bannerView.Destroy();
            instance.bannerView = null;
            isBannerOnAir = false;
        }
    }
    #endregion

    #region INTERSTITIAL

    public static void requestInterstitial()
    {
        // Once remove ads is bought no AdMob interstitial is loaded, and showInterstitial never
        // needs one.
        if (removeAdsPurchased == true) return;
        AdManager instance = getInstance();
        instance.RequestInterstitial();
    }
    public static void showInterstitial(IntersitialResult _action)
    {
        // With ads removed the callback runs synchronously before this method returns; otherwise
        // it runs later from an ad handler or from ShowInterstitialClass.
        if (removeAdsPurchased) _action();
        else
        {
            intersitialResultAction = _action;
            AdManager instance = AdManager.getInstance();
            instance.ShowInterstitialClass();
        }
    }
    #endregion

    #region REWARDED VIDEO AD
    /// <summary>
    /// Forwards subscriptions to act, the same slot showRewardedVideo assigns directly.
    /// </summary>
    private static event RewardedResultAction OnRewardedResultAction
    {
        add { act += value; }
        remove { act -= value; }
    }
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static RewardedResultAction act;

	public static bool isRewardedReady ()
	{
		// Checks the Unity Ads placement, not the AdMob rewarded video object.
		return Advertisement.IsReady("rewardedVideo");
	}

	public static void showRewardedVideo( RewardedResultAction _result)
	{
		// Plain assignment replaces any callback still waiting from an earlier call.
		AdManager.act = _result;
        AdManager instance = AdManager.getInstance();
		if (Advertisement.IsReady("rewardedVideo")) {
			// HandleShowResult receives the outcome and passes it to act.
			var options = new ShowOptions { resultCallback = instance.HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		} else {
            // When Unity Ads has no video ready, the waiting callback is invoked at once and
            // cleared, so the caller does not wait.
            if (act!=null) { act(true);
                act=null;
            }
            instance.RequestRewardBasedVideo();
        }
    }
#endregion

#region BANNER CALLBACK HANDLERS
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        // The banner is shown only after its ad has loaded, and the flag then blocks further
        // showBanner requests.
        isBannerOnAir = true;
        bannerView.Show();
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed banner is destroyed and cleared so the next showBanner starts from nothing.
        bannerView.Destroy();
        bannerView = null;
        isBannerOnAir = false;
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleAdOpened(object sender, EventArgs args)
    {
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0051:Remove unused private members", Justification = "Used by Unity")]
	void HandleAdClosing(object sender, EventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleAdClosed(object sender, EventArgs args)
    {
        // Same cleanup as a failed load, letting a later showBanner request a new banner.
        bannerView.Destroy();
        bannerView = null;
        isBannerOnAir = false;
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleAdLeftApplication(object sender, EventArgs args)
    {

    }
    #endregion

    #region INTERSTITIAL CALLBACK HANDLERS
	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleInterstitialLoaded(object sender, EventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleInterstitialOpened(object sender, EventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        // Invoking then nulling keeps the callback to one call even if leaving the application and
        // closing both fire; a new interstitial is loaded for the next show.
        if (intersitialResultAction!=null) { intersitialResultAction(); intersitialResultAction=null; }
        RequestInterstitial();
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        // Leaving the application ends the interstitial flow the same way as closing it.
        if (intersitialResultAction!=null) { intersitialResultAction(); intersitialResultAction=null; }
        RequestInterstitial();
    }
    #endregion

    #region UNITY VIDEO INTERSTITIAL CALLBACK HANDLERS
    public void HandleUnityVideoShowResult (ShowResult result)
    {
        // Any Unity Ads outcome, finished, skipped or failed, ends the interstitial flow the same
        // way, and an AdMob interstitial is reloaded.
        if (intersitialResultAction != null) { intersitialResultAction(); intersitialResultAction = null; }
        RequestInterstitial();
	}
    #endregion

    #region REWARDED VIDEO CALLBACK HANDLERS
	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Handled by SDK")]
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load reports false to a waiting caller and clears the slot.
        if (act != null) { act(false); act = null; }
        RequestRewardBasedVideo();
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The AdMob reward event reports true to a waiting caller and clears the slot.
        if (act != null) { act(true); act = null; }
		RequestRewardBasedVideo();
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality","IDE0060:Remove unused parameter", Justification = "Reviewed")]
	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }
    public void HandleShowResult(ShowResult result)
    {
        bool isRewared = false;

        // Finished gives true; Skipped and Failed leave isRewared false, as does any other value.
        switch(result)
        {
		case ShowResult.Finished :
                Debug.Log ("Video completed - Offer a reward to the player");
                isRewared = true;
			break;
		case ShowResult.Skipped :
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
			break;
		case ShowResult.Failed :
            Debug.LogError("Video failed to show");
			break;
        }
        // The result goes to whichever callback is waiting, then the slot is cleared.
        if (act != null) { act(isRewared); act = null; }
		RequestRewardBasedVideo();
    }

    #endregion
    #region REQUEST FUNCTIONS

    public void RequestBanner()
    {
        string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        // A banner still loading is destroyed before it is replaced, as in RequestInterstitial.
        if (bannerView != null) { bannerView.Destroy(); }
        // Full-width banner, 50 units high, anchored at the top left of the screen.
        bannerView = new BannerView(adUnitId, new AdSize(AdSize.FullWidth, 50), AdPosition.TopLeft);
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdLoaded +=		HandleAdOpened;
        bannerView.OnAdClosed +=		HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        AdRequest request = createAdRequest();
        bannerView.LoadAd(request);
    }
    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
        // The previous interstitial is destroyed so each load has its own ad object and handler
        // set; this runs again after every interstitial ends.
        if (interstitial!=null) { interstitial.Destroy();}
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded +=				HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad +=		HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening +=				HandleInterstitialOpened;
        interstitial.OnAdClosed +=				HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication +=	HandleInterstitialLeftApplication;
        interstitial.LoadAd(createAdRequest());
    }

    private AdRequest createAdRequest()
    {
		// A default request built with no extra settings, shared by banner and interstitial loads.
		return new AdRequest.Builder().Build();
    }

    private void RequestRewardBasedVideo ()
    {
    }

    private void ShowInterstitialClass()
    {
        bool interstitialShown = false;
        // AdMob is preferred; the Unity Ads "video" placement is used only when no AdMob
        // interstitial is loaded.
        if (interstitial!=null && interstitial.IsLoaded())
        {
            interstitialShown = true;
            interstitial.Show();
        }
        if (!interstitialShown)
        {
            if (Advertisement.IsReady("video"))
            {
                var options = new ShowOptions { resultCallback = HandleUnityVideoShowResult };
                Advertisement.Show("video", options);
            }
            else
            {
                // With nothing ready, a fresh AdMob load starts for next time and the callback
                // runs right away so the game continues without an ad.
                RequestInterstitial();
                if (intersitialResultAction!=null) { intersitialResultAction(); intersitialResultAction=null; }
            }
        }
        
    }

    private void ShowRewardBasedVideo()
    {
        // Shows only a loaded video; otherwise nothing happens.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }
    #endregion
}
