// Stand-in for GoogleMobileAds.Api.AdLoader, NativeAppInstallAd, NativeContentAd and their event args (Google Mobile Ads SDK): native ads with blank assets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class NativeAppInstallAdEventArgs : EventArgs
    {
        public NativeAppInstallAd nativeAd { get; set; }
    }

    public class NativeContentAdEventArgs : EventArgs
    {
        public NativeContentAd nativeAd { get; set; }
    }

    public class AdLoader
    {
        public event EventHandler<NativeAppInstallAdEventArgs> OnNativeAppInstallAdLoaded;
        public event EventHandler<NativeContentAdEventArgs> OnNativeContentAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        readonly bool appInstall, content;

        AdLoader(Builder builder)
        {
            appInstall = builder.appInstall;
            content = builder.content;
        }

        // The network serves an app install ad when asked for one, else a content ad.
        public void LoadAd(AdRequest request)
        {
            // Loading never fails here. When both kinds are asked for, it always gives an app
            // install ad. The SDK can raise OnAdFailedToLoad, for example when no ad is available.
            MainThreadQueue.Later(() =>
            {
                if (appInstall && OnNativeAppInstallAdLoaded != null)
                    OnNativeAppInstallAdLoaded(this, new NativeAppInstallAdEventArgs { nativeAd = new NativeAppInstallAd() });
                else if (content && OnNativeContentAdLoaded != null)
                    OnNativeContentAdLoaded(this, new NativeContentAdEventArgs { nativeAd = new NativeContentAd() });
            });
        }

        public class Builder
        {
            internal bool appInstall, content;

            /// <summary>
            /// The ad unit ID is ignored, so any ID loads an ad, whereas the SDK requests ads for
            /// that unit.
            /// </summary>
            public Builder(string adUnitId) { }
            public Builder ForNativeAppInstallAd() { appInstall = true; return this; }
            public Builder ForNativeContentAd() { content = true; return this; }
            public AdLoader Build() { return new AdLoader(this); }
        }
    }

    // Assets of a served native ad (blank here) and the views registered as its clickable parts.
    public abstract class NativeAdBase
    {
        public readonly Dictionary<string, List<GameObject>> Registered = new Dictionary<string, List<GameObject>>();
        readonly List<Texture2D> images = new List<Texture2D> { new Texture2D(382, 200) };

        public string GetHeadlineText() { return string.Empty; }
        public string GetBodyText() { return string.Empty; }
        public string GetCallToActionText() { return string.Empty; }
        public List<Texture2D> GetImageTextures() { return images; }

        public bool RegisterHeadlineTextGameObject(GameObject gameObject) { return Register("headline", gameObject); }
        public bool RegisterBodyTextGameObject(GameObject gameObject) { return Register("body", gameObject); }
        public bool RegisterAdChoicesLogoGameObject(GameObject gameObject) { return Register("adchoices", gameObject); }
        public int RegisterImageGameObjects(List<GameObject> gameObjects)
        {
            int count = 0;
            foreach (GameObject gameObject in gameObjects)
                if (Register("image", gameObject))
                    count++;
            return count;
        }

        protected bool Register(string asset, GameObject gameObject)
        {
            if (gameObject == null)
                return false;
            if (!Registered.ContainsKey(asset))
                Registered[asset] = new List<GameObject>();
            Registered[asset].Add(gameObject);
            return true;
        }
    }

    public class NativeAppInstallAd : NativeAdBase
    {
        readonly Texture2D icon = new Texture2D(64, 64);

        public Texture2D GetIconTexture() { return icon; }
        public bool RegisterIconImageGameObject(GameObject gameObject) { return Register("icon", gameObject); }
        public bool RegisterCallToActionGameObject(GameObject gameObject) { return Register("calltoaction", gameObject); }
    }

    public class NativeContentAd : NativeAdBase
    {
        public bool RegisterCallToActionTextGameObject(GameObject gameObject) { return Register("calltoaction", gameObject); }
    }
}
