// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api). Not the SDK; written for this
// project's scripts. No ad is ever filled: every load raises OnAdFailedToLoad with the message
// "no fill" at once, IsLoaded() is false and Show() does nothing. Calls are recorded in
// MobileAds.Calls (cleared on Engine.Reset, which also drops the RewardBasedVideoAd instance).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public const int FullWidth = -1;
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        // Stand-in only: "<kind>.<call> <ad unit>", e.g. "InterstitialAd.LoadAd ca-app-pub-...".
        public static readonly List<string> Calls = new List<string>();
        static MobileAds() { Engine.OnReset += () => { Calls.Clear(); RewardBasedVideoAd.instance = null; }; }

        public static void Initialize(string appId) => Calls.Add("MobileAds.Initialize " + appId);

        internal static void NoFill(object sender, EventHandler<AdFailedToLoadEventArgs> failed)
            => failed?.Invoke(sender, new AdFailedToLoadEventArgs { Message = "no fill" });
    }

    public class BannerView
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; MobileAds.Calls.Add("BannerView.new " + adUnitId); }
        public void LoadAd(AdRequest request) { MobileAds.Calls.Add("BannerView.LoadAd " + adUnitId); MobileAds.NoFill(this, OnAdFailedToLoad); }
        public void Show() => MobileAds.Calls.Add("BannerView.Show " + adUnitId);
        public void Destroy() => MobileAds.Calls.Add("BannerView.Destroy " + adUnitId);
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; MobileAds.Calls.Add("InterstitialAd.new " + adUnitId); }
        public void LoadAd(AdRequest request) { MobileAds.Calls.Add("InterstitialAd.LoadAd " + adUnitId); MobileAds.NoFill(this, OnAdFailedToLoad); }
        public bool IsLoaded() => false;
        public void Show() => MobileAds.Calls.Add("InterstitialAd.Show " + adUnitId);
        public void Destroy() => MobileAds.Calls.Add("InterstitialAd.Destroy " + adUnitId);
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { _ = MobileAds.Calls; /* hooks the reset */ return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { MobileAds.Calls.Add("RewardBasedVideoAd.LoadAd " + adUnitId); MobileAds.NoFill(this, OnAdFailedToLoad); }
        public bool IsLoaded() => false;
        public void Show() => MobileAds.Calls.Add("RewardBasedVideoAd.Show");
    }
}
