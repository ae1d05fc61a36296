// Stand-in for Facebook Audience Network's Unity SDK (AdView, InterstitialAd, RewardedVideoAd): ads load on the next frame; a shown ad plays to its end (a video reports it complete), then closes.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250,
    }

    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM,
    }

    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBRewardedVideoAdBridgeCallback();
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

    // What the three ad kinds share: the placement, the registered GameObject (callbacks come on a later frame, and
    // none without Register or after the GameObject is destroyed) and Dispose (no callback after it).
    public abstract class AdBase : IDisposable
    {
        private GameObject registered;
        private bool disposed;
        internal bool loaded;

        public string PlacementId { get; }

        protected AdBase(string placementId)
        {
            PlacementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
            registered = gameObject;
        }

        public void Dispose()
        {
            disposed = true;
            loaded = false;
        }

        internal void Post(Action action)
        {
            if (disposed || registered == null) return;
            EventExecutor.ExecuteInUpdate(() =>
            {
                if (!disposed && registered != null) action();
            });
        }
    }

    public class AdView : AdBase
    {
        public AdView(string placementId, AdSize size) : base(placementId)
        {
        }

        public FBAdViewBridgeCallback AdViewDidLoad { get; set; }

        /// <summary>
        /// This stub never calls AdViewDidFailWithError, nor the other ads' error callbacks. The
        /// SDK calls them when a load fails.
        /// </summary>
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }

        public void LoadAd()
        {
            Post(() =>
            {
                loaded = true;
                AdViewDidLoad?.Invoke();
            });
        }

        // Nothing is drawn here; true when the banner is loaded.
        public bool Show(AdPosition position)
        {
            return loaded;
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string placementId) : base(placementId)
        {
        }

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }

        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }

        public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }

        public void LoadAd()
        {
            Post(() =>
            {
                loaded = true;
                InterstitialAdDidLoad?.Invoke();
            });
        }

        // A loaded ad shows once and closes on the next frame; false (nothing happens) when not loaded.
        public bool Show()
        {
            if (!loaded) return false;
            loaded = false;
            Post(() => InterstitialAdDidClose?.Invoke());
            return true;
        }
    }

    public class RewardedVideoAd : AdBase
    {
        public RewardedVideoAd(string placementId) : base(placementId)
        {
        }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { get; set; }

        public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError { get; set; }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose { get; set; }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdComplete { get; set; }

        public void LoadAd()
        {
            Post(() =>
            {
                loaded = true;
                RewardedVideoAdDidLoad?.Invoke();
            });
        }

        // A loaded ad shows once: it is watched to the end on the next frame, the ad closes on the one after;
        // false (nothing happens) when not loaded.
        public bool Show()
        {
            if (!loaded) return false;
            loaded = false;
            Post(() =>
            {
                RewardedVideoAdComplete?.Invoke();
                Post(() => RewardedVideoAdDidClose?.Invoke());
            });
            return true;
        }
    }
}
