// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd and Reward (Google Mobile Ads SDK): loads, plays on a later frame, rewards, closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded;
        AdRequest request;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.request = request;
            MainThreadQueue.Later(() =>
            {
                loaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.WriteLine("ad reward video shown" + request.Served);
            // Each show opens, rewards a fixed 200 coins and closes on one later frame. The SDK
            // takes the reward type and amount from the ad unit's settings.
            MainThreadQueue.Later(() =>
            {
                if (OnAdOpening != null)
                    OnAdOpening(this, EventArgs.Empty);
                if (OnAdStarted != null)
                    OnAdStarted(this, EventArgs.Empty);
                if (OnAdRewarded != null)
                    OnAdRewarded(this, new Reward { Type = "coins", Amount = 200 });
                if (OnAdClosed != null)
                    OnAdClosed(this, EventArgs.Empty);
            });
        }
    }
}
