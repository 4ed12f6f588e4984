// Stand-in for GoogleMobileAds.Api.InterstitialAd and AdFailedToLoadEventArgs (Google Mobile Ads SDK): loads, shows, closes on a later frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded, destroyed;
        AdRequest request;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            this.request = request;
            MainThreadQueue.Later(() =>
            {
                if (destroyed)
                    return;
                loaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded())
                return;
            loaded = false;
            Console.WriteLine("ad interstitial shown" + request.Served);
            // The ad closes by itself on a later frame with no player action, while the SDK waits
            // for the player to close it.
            MainThreadQueue.Later(() =>
            {
                if (!destroyed && OnAdClosed != null)
                    OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy() { destroyed = true; }
    }
}
