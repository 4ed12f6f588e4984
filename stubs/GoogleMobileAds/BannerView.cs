// Stand-in for GoogleMobileAds.Api.BannerView, AdSize, AdPosition (Google Mobile Ads SDK): a banner that loads and shows/hides.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(0, 0) { IsSmartBanner = true };

        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsSmartBanner { get; private set; }

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsShown { get; private set; }

        readonly AdSize size;
        bool loaded, hidden, destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { size = adSize; }

        public void LoadAd(AdRequest request)
        {
            // Loading always succeeds on a later frame and OnAdFailedToLoad is never raised,
            // unlike in the SDK, which reports failures such as no available ad.
            MainThreadQueue.Later(() =>
            {
                if (destroyed)
                    return;
                loaded = true;
                UpdateShown();
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show() { hidden = false; UpdateShown(); }
        public void Hide() { hidden = true; UpdateShown(); }
        public void Destroy() { destroyed = true; hidden = true; UpdateShown(); }

        // dp to pixels by the screen density; a smart banner is 32/50/90 dp high by the screen's height in dp.
        public float GetHeightInPixels()
        {
            float density = Screen.dpi > 0 ? Screen.dpi / 160f : 1f;
            float heightDp = size.Height;
            if (size.IsSmartBanner)
            {
                float screenDp = Screen.height / density;
                heightDp = screenDp <= 400 ? 32 : screenDp <= 720 ? 50 : 90;
            }
            return heightDp * density;
        }

        void UpdateShown()
        {
            bool shown = loaded && !hidden;
            if (shown == IsShown)
                return;
            IsShown = shown;
            Console.WriteLine(shown ? "ad banner shown" : "ad banner hidden");
        }
    }
}
