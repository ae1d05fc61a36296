/*
 * Adapts Audience Network banner, interstitial and rewarded-video ads to the AdPlatform interface,
 * with each ad identified by its placement key. Each request wraps one SDK view in a nested
 * wrapper. The wrapper owns a GameObject under AdsManager, relays SDK callbacks as events, and
 * runs a 30-second timeout coroutine. For each ad type, the outer class keeps a loading set while
 * a request is in flight and an available map once the SDK reports a load. Load, failure, timeout,
 * open, close and reward events come back through the outer class, which updates those
 * collections, disposes finished views and forwards results to the inherited AdPlatform hooks.
 * Interstitials and videos are single-use: showing one removes it from the map, and closing it
 * disposes the view and requests a fresh one for the same key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdPosition = AudienceNetwork.AdPosition;
using BBGamelib;
using AudienceNetwork;

namespace VALVIDOR.Ads2
{
    public class FacebookAds : AdPlatform
    {
        /// <summary>
        /// Seconds each wrapper waits after LoadAd before raising its timeout event; all three
        /// wrapper types share this value.
        /// </summary>
        const float _adTimeoutSeconds = 30;

        #region Type
        /// <summary>
        /// Wraps one 50-pixel-high banner AdView for a single placement key. A new wrapper is made
        /// for each request, and its load result reaches the outer class only through the three
        /// events. dispose must be called to release the SDK view and its GameObject.
        /// </summary>
        class FBBanner
        {
            AdView _fbView;
            GameObject _gameObj;

            /// <summary>
            /// True from load() until the SDK reports success or failure; the timeout coroutine
            /// acts only while this is still set.
            /// </summary>
            bool _isWaitingToTimeout;

            /// <summary>
            /// Hooks the SDK success and failure callbacks to the private handlers. It then creates
            /// a GameObject named after the key, parents it under AdsManager's object and registers
            /// the view with it, so AdsManager.Instance must already exist.
            /// </summary>
            public FBBanner(string key)
            {
                _fbView = new AdView(key, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
                _fbView.AdViewDidLoad = onLoaded;
                _fbView.AdViewDidFailWithError = onLoadFailed;

                _gameObj = new GameObject(key);
                _gameObj.transform.SetParent(AdsManager.Instance.gameObject.transform);
                _fbView.Register(_gameObj);
            }

            /// <summary>
            /// The placement id the view was created with; the outer class uses it as the key in
            /// all of its collections.
            /// </summary>
            public string key { get { return _fbView.PlacementId; } }

            public event UnityEngine.Events.UnityAction<FBBanner> onLoadedHandler;
            public event UnityEngine.Events.UnityAction<FBBanner, string> onLoadFailedHandler;
            public event UnityEngine.Events.UnityAction<FBBanner> onTimeoutHandler;

            #region Public
            /// <summary>
            /// Starts the SDK request and, alongside it, a coroutine on AdsManager that waits
            /// _adTimeoutSeconds. Example: if neither callback arrives within 30 seconds, the flag
            /// is still true and onTimeoutHandler fires once.
            /// </summary>
            public void load()
            {
                _fbView.LoadAd();

                _isWaitingToTimeout = true;
                AdsManager.Instance.StartCoroutine(waiting());
            }

            /// <summary>
            /// Runs once per load() call and is never cancelled. It only checks the flag after the
            /// delay, so a load or failure callback that arrives first makes it end without raising
            /// anything.
            /// </summary>
            public IEnumerator waiting()
            {
                yield return new WaitForSeconds(_adTimeoutSeconds);
                if (_isWaitingToTimeout && onTimeoutHandler != null)
                {
                    onTimeoutHandler(this);
                }
            }

            /// <summary>
            /// Displays the loaded banner at the given position; the outer class also calls it to
            /// move a banner that is already visible.
            /// </summary>
            public void show(AudienceNetwork.AdPosition pos)
            {
                _fbView.Show(pos);
            }

            /// <summary>
            /// Releases the SDK view and destroys its GameObject; the outer class never reuses a
            /// wrapper after this.
            /// </summary>
            public void dispose()
            {
                _fbView.Dispose();
                UnityEngine.Object.Destroy(_gameObj);
                _gameObj = null;
            }
            #endregion

            #region Callback
            /// <summary>
            /// Clears the timeout flag before notifying, so the pending coroutine does not also
            /// report a timeout.
            /// </summary>
            void onLoaded()
            {
                AdDebug.Log("[FBBanner onLoaded] key '{0}'.", key);

                _isWaitingToTimeout = false;
                if (onLoadedHandler != null)
                {
                    onLoadedHandler(this);
                }
            }

            /// <summary>
            /// Also clears the timeout flag, so a failed request is reported once, as a failure,
            /// and not again as a timeout.
            /// </summary>
            void onLoadFailed(string error)
            {
                AdDebug.Log("[FBBanner onLoadFailed] key '{0}', error '{1}'.", key, error);

                _isWaitingToTimeout = false;
                if (onLoadFailedHandler != null)
                {
                    onLoadFailedHandler(this, error);
                }
            }
            #endregion
        }

        /// <summary>
        /// Wraps one interstitial for a placement key with the same load and timeout flow as
        /// FBBanner, and adds a ready flag plus open and close events.
        /// </summary>
        class FBInterstitial
        {
            InterstitialAd _fbView;
            GameObject _gameObj;

            /// <summary>
            /// Set when the SDK reports a load. It is cleared on failure and again as soon as the
            /// ad is shown, so a shown interstitial reads as not ready.
            /// </summary>
            bool _isReady;
            bool _isWaitingToTimeout;

            public FBInterstitial(string key)
            {
                _fbView = new InterstitialAd(key);
                _fbView.InterstitialAdDidLoad = onLoaded;
                _fbView.InterstitialAdDidFailWithError = onLoadFailed;
                _fbView.InterstitialAdDidClose = onClosed;

                _gameObj = new GameObject(key);
                _gameObj.transform.SetParent(AdsManager.Instance.gameObject.transform);
                _fbView.Register(_gameObj);
            }

            public string key { get { return _fbView.PlacementId; } }

            public event UnityEngine.Events.UnityAction<FBInterstitial> onLoadedHandler;
            public event UnityEngine.Events.UnityAction<FBInterstitial, string> onLoadFailedHandler;
            public event UnityEngine.Events.UnityAction<FBInterstitial> onOpenHandler;
            public event UnityEngine.Events.UnityAction<FBInterstitial> onClosedHandler;
            public event UnityEngine.Events.UnityAction<FBInterstitial> onTimeoutHandler;

            #region Public
            public void load()
            {
                _fbView.LoadAd();

                _isWaitingToTimeout = true;
                AdsManager.Instance.StartCoroutine(waiting());
            }

            public IEnumerator waiting()
            {
                yield return new WaitForSeconds(_adTimeoutSeconds);
                if (_isWaitingToTimeout && onTimeoutHandler != null)
                {
                    onTimeoutHandler(this);
                }
            }

            /// <summary>
            /// Opening is raised here, right after the SDK Show call, not from an SDK callback, so
            /// onOpenHandler runs synchronously inside showInterstitial.
            /// </summary>
            public void show()
            {
                _fbView.Show();
                onOpen();
            }

            public void dispose()
            {
                _fbView.Dispose();
                UnityEngine.Object.Destroy(_gameObj);
                _gameObj = null;
            }

            public bool isReady()
            {
                return _isReady;
            }
            #endregion

            #region Callback
            void onLoaded()
            {
                AdDebug.Log("[FBInterstitial onLoaded] key '{0}'.", key);

                _isReady = true;
                _isWaitingToTimeout = false;

                if (onLoadedHandler != null)
                {
                    onLoadedHandler(this);
                }
            }

            void onLoadFailed(string error)
            {
                AdDebug.Log("[FBInterstitial onLoadFailed] key '{0}', error '{1}'.", key, error);

                _isReady = false;
                _isWaitingToTimeout = false;

                if (onLoadFailedHandler != null)
                {
                    onLoadFailedHandler(this, error);
                }
            }

            /// <summary>
            /// Clearing _isReady here is what the post-show check in showInterstitial depends on.
            /// </summary>
            void onOpen()
            {
                AdDebug.Log("[FBInterstitial onOpen] key '{0}'.", key);

                _isReady = false;

                if (onOpenHandler != null)
                {
                    onOpenHandler(this);
                }
            }

            /// <summary>
            /// Only forwards the close; the outer handler then disposes this wrapper and starts a
            /// new load.
            /// </summary>
            void onClosed()
            {
                AdDebug.Log("[FBInterstitial onClosed] key '{0}'.", key);

                if (onClosedHandler != null)
                {
                    onClosedHandler(this);
                }
            }
            #endregion
        }

        /// <summary>
        /// Wraps one rewarded video for a placement key, with the same lifecycle as FBInterstitial
        /// plus a reward event.
        /// </summary>
        class FBVideo
        {
            RewardedVideoAd _fbView;
            GameObject _gameObj;

            bool _isReady;
            bool _isWaitingToTimeout;

            public FBVideo(string key)
            {
                _fbView = new RewardedVideoAd(key);
                _fbView.RewardedVideoAdDidLoad = onLoaded;
                _fbView.RewardedVideoAdDidFailWithError = onLoadFailed;
                _fbView.RewardedVideoAdDidClose = onClosed;
                // The SDK's completion callback is the reward signal.
                _fbView.RewardedVideoAdComplete = onRewarded;

                _gameObj = new GameObject(key);
                _gameObj.transform.SetParent(AdsManager.Instance.gameObject.transform);
                _fbView.Register(_gameObj);
            }

            public string key { get { return _fbView.PlacementId; } }

            public event UnityEngine.Events.UnityAction<FBVideo> onLoadedHandler;
            public event UnityEngine.Events.UnityAction<FBVideo, string> onLoadFailedHandler;
            public event UnityEngine.Events.UnityAction<FBVideo> onOpenHandler;
            public event UnityEngine.Events.UnityAction<FBVideo> onClosedHandler;
            public event UnityEngine.Events.UnityAction<FBVideo> onRewardedHandler;
            public event UnityEngine.Events.UnityAction<FBVideo> onTimeoutHandler;

            #region Public
            public void load()
            {
                _fbView.LoadAd();

                _isWaitingToTimeout = true;
                AdsManager.Instance.StartCoroutine(waiting());
            }

            public IEnumerator waiting()
            {
                yield return new WaitForSeconds(_adTimeoutSeconds);
                if (_isWaitingToTimeout && onTimeoutHandler != null)
                {
                    onTimeoutHandler(this);
                }
            }

            /// <summary>
            /// As with interstitials, open is raised locally after Show, which clears _isReady
            /// before onOpenHandler runs.
            /// </summary>
            public void show()
            {
                _fbView.Show();
                onOpen();
            }

            public void dispose()
            {
                _fbView.Dispose();
                UnityEngine.Object.Destroy(_gameObj);
                _gameObj = null;
            }

            public bool isReady()
            {
                return _isReady;
            }
            #endregion

            #region Callback
            void onLoaded()
            {
                AdDebug.Log("[FBVideo onLoaded] key '{0}'.", key);

                _isReady = true;
                _isWaitingToTimeout = false;

                if (onLoadedHandler != null)
                {
                    onLoadedHandler(this);
                }
            }

            void onLoadFailed(string error)
            {
                AdDebug.Log("[FBVideo onLoadFailed] key '{0}', error '{1}'.", key, error);

                _isReady = false;
                _isWaitingToTimeout = false;

                if (onLoadFailedHandler != null)
                {
                    onLoadFailedHandler(this, error);
                }
            }

            void onOpen()
            {
                AdDebug.Log("[FBVideo onOpen] key '{0}'.", key);

                _isReady = false;

                if (onOpenHandler != null)
                {
                    onOpenHandler(this);
                }
            }

            void onClosed()
            {
                AdDebug.Log("[FBVideo onClosed] key '{0}'.", key);

                if (onClosedHandler != null)
                {
                    onClosedHandler(this);
                }
            }

            /// <summary>
            /// Carries no amount; the outer class supplies the reward name and value.
            /// </summary>
            void onRewarded()
            {
                AdDebug.Log("[FBVideo onRewarded] key '{0}'.", key);

                if (onRewardedHandler != null)
                {
                    onRewardedHandler(this);
                }
            }
            #endregion
        }
        #endregion

        #region Variable
        /// <summary>
        /// The banner last shown by showBanner. It stays in _availableBanners until hideBanner
        /// removes and disposes it.
        /// </summary>
        FBBanner _curBanner;
        /// <summary>
        /// For each type, a key sits in the loading set while its request is in flight, then moves
        /// to the available map when the SDK reports a load. The loading set blocks a second
        /// request for the same key.
        /// </summary>
        utHash<string, FBBanner> _availableBanners = new utHash<string, FBBanner>();
        HashSet<string> _loadingBannerKeys = new HashSet<string>();

        /// <summary>
        /// Position used by the next showBanner and by setBannerPosition; starts at top.
        /// </summary>
        AdPosition _bannerPosition = AudienceNetwork.AdPosition.TOP;

        utHash<string, FBInterstitial> _availableInterstitials = new utHash<string, FBInterstitial>();
        HashSet<string> _loadingInterstitialKeys = new HashSet<string>();

        utHash<string, FBVideo> _availableVideos = new utHash<string, FBVideo>();
        HashSet<string> _loadingVideoKeys = new HashSet<string>();
        #endregion

        #region implement AdPlatform
        public FacebookAds()
        {
            AdDebug.Log("[FB Init]");
        }

        public override kAdPlatform platform { get { return kAdPlatform.Facebook; } }

        public override string appId { get { return "Facebook"; } }

        #region Request
        /// <summary>
        /// Rejects null or empty keys, then dispatches to the loader for the type; any other ad
        /// type leaves ret false. True means a request was started or the key is already loaded.
        /// False means the key was empty or is already loading.
        /// </summary>
        public override bool loadAd(string key, kAdType type)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB loadAd] empty key.");
                return false;
            }

            bool ret = false;
            switch (type)
            {
                case kAdType.Banner:
                    ret = loadBanner(key);
                    break;
                case kAdType.Interstitial:
                    ret = loadInterstitial(key);
                    break;
                case kAdType.Video:
                    ret = loadVideo(key);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Readiness here is only membership in the available map. The wrappers' own isReady flag
        /// is checked later, inside the show methods.
        /// </summary>
        public override bool isAdReady(string key, kAdType type)
        {
            bool ret = false;
            switch (type)
            {
                case kAdType.Banner:
                    ret = _availableBanners.ContainsKey(key);
                    break;
                case kAdType.Interstitial:
                    ret = _availableInterstitials.ContainsKey(key);
                    break;
                case kAdType.Video:
                    ret = _availableVideos.ContainsKey(key);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Every case is empty, so this leaves the loading sets and available maps unchanged for
        /// all types.
        /// </summary>
        public override void resetAdRequest(kAdType type)
        {
            switch (type)
            {
                case kAdType.Banner:
                    break;
                case kAdType.Interstitial:
                    break;
                case kAdType.Video:
                    break;
            }
        }
        #endregion

        #region Banner
        /// <summary>
        /// Returns false for an empty key or one already loading. Returns true without a new
        /// request when the key is already loaded. Otherwise it marks the key as loading, builds a
        /// wrapper, subscribes the three handlers and starts the load, returning true. The key is
        /// added before load() because every later callback removes it.
        /// </summary>
        bool loadBanner(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB loadBanner] empty key.");
                return false;
            }

            if (_loadingBannerKeys.Contains(key))
            {
                AdDebug.Log("[FB loadBanner] '{0}' already exist for loading.", key);
                return false;
            }

            if (_availableBanners.ContainsKey(key))
            {
                AdDebug.Log("[FB loadBanner] '{0}' is loaded.", key);
                return true;
            }

            AdDebug.Log("[FB loadBanner] loading '{0}'.", key);

            _loadingBannerKeys.Add(key);

            FBBanner fbview = new FBBanner(key);
            fbview.onLoadedHandler += onBannerLoaded;
            fbview.onLoadFailedHandler += onBannerLoadFailed;
            fbview.onTimeoutHandler += onBannerTimeout;
            fbview.load();

            return true;
        }

        /// <summary>
        /// A null lookup counts as not loaded: a load is requested for a later call and false is
        /// returned. Otherwise the banner becomes _curBanner and is shown at the stored position.
        /// It is not removed from the map, so showing the same key again reuses the same view.
        /// </summary>
        public override bool showBanner(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB showBanner] empty key.");
                return false;
            }

            FBBanner fbview = _availableBanners[key];
            if (fbview == null)
            {
                AdDebug.Log("[FB showBanner] '{0}' is not ready.", key);

                loadBanner(key);

                return false;
            }

            AdDebug.Log("[FB showBanner] '{0}'.", key);

            _curBanner = fbview;
            fbview.show(_bannerPosition);

            return true;
        }

        /// <summary>
        /// The key is removed from the map as well as disposed, so the next showBanner for it finds
        /// nothing and starts a fresh load.
        /// </summary>
        public override void hideBanner()
        {
            AdDebug.Log("[FB hideBanner]");

            if (_curBanner != null)
            {
                _availableBanners.Remove(_curBanner.key);
                _curBanner.dispose();
            }
            _curBanner = null;
        }

        /// <summary>
        /// Any value other than bottom maps to TOP. A banner that is already visible is shown again
        /// so it moves at once.
        /// </summary>
        public override void setBannerPosition(kAdBannerPosition pos)
        {
            _bannerPosition = AdPosition.TOP;
            if (pos == kAdBannerPosition.bottom)
            {
                _bannerPosition = AdPosition.BOTTOM;
            }

            if (_curBanner != null)
            {
                _curBanner.show(_bannerPosition);
            }
        }

        /// <summary>
        /// Moves the key from loading to available, replacing any view stored earlier under it,
        /// then reports the load to the base class.
        /// </summary>
        void onBannerLoaded(FBBanner adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onBannerLoaded] '{0}'", key);

            _loadingBannerKeys.Remove(adView.key);
            _availableBanners[adView.key] = adView;

            onAdLoaded(kAdType.Banner, key, true);
        }

        /// <summary>
        /// Clears both collections for the key. If the failing view is the banner currently shown,
        /// it returns without disposing or reporting, and the view stays in _curBanner. Otherwise
        /// the view is disposed and the failure is reported.
        /// </summary>
        void onBannerLoadFailed(FBBanner adView, string error)
        {
            string key = adView.key;
            AdDebug.Log("[FB onBannerLoadedFailed] key '{0}', curBanner '{1}', error '{2}'", key, _curBanner == null ? null : _curBanner.key, error);

            _loadingBannerKeys.Remove(key);
            _availableBanners.Remove(key);

            if (_curBanner == adView)
            {
                return;
            }

            adView.dispose();
            onAdLoadFailed(kAdType.Banner, key, error, true);
        }

        /// <summary>
        /// Runs when 30 seconds pass with no load or failure callback, and is reported as a failure
        /// with the message "Time out". The view was never added to the available map, so only the
        /// loading set needs clearing.
        /// </summary>
        void onBannerTimeout(FBBanner adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onBannerTimeout] '{0}'", key);

            _loadingBannerKeys.Remove(key);
            adView.dispose();

            onAdLoadFailed(kAdType.Banner, key, "Time out", true);
        }
        #endregion

        #region Interstitial
        /// <summary>
        /// Same gate and return values as loadBanner, with open and close handlers also subscribed.
        /// </summary>
        bool loadInterstitial(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB loadInterstitial] empty key.");
                return false;
            }

            if (_loadingInterstitialKeys.Contains(key))
            {
                AdDebug.Log("[FB loadInterstitial] '{0}' already exist for loading.", key);
                return false;
            }

            if (_availableInterstitials.ContainsKey(key))
            {
                AdDebug.Log("[FB loadInterstitial] '{0}' is loaded", key);
                return true;
            }

            AdDebug.Log("[FB loadInterstitial] loading '{0}'.", key);

            _loadingInterstitialKeys.Add(key);

            FBInterstitial fbview = new FBInterstitial(key);
            fbview.onLoadedHandler += onInterstitialLoaded;
            fbview.onLoadFailedHandler += onInterstitialLoadFailed;
            fbview.onOpenHandler += onInterstitialOpen;
            fbview.onClosedHandler += onInterstitialClosed;
            fbview.onTimeoutHandler += onInterstitialTimeout;
            fbview.load();

            return true;
        }

        /// <summary>
        /// There are three outcomes. With no stored view, it requests a load and returns false. A
        /// stored view that is not ready is dropped and reloaded, also returning false. Otherwise
        /// the view is removed from the map before Show, so it counts as used whether playback
        /// succeeds or not.
        /// </summary>
        public override bool showInterstitial(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB showInterstitial] empty key.");
                return false;
            }

            FBInterstitial fbview = _availableInterstitials[key];
            if (fbview == null)
            {
                AdDebug.Log("[FB showInterstitial] '{0}' is not loaded.", key);

                loadInterstitial(key);

                return false;
            }
            if (!fbview.isReady())
            {
                AdDebug.Log("[FB showInterstitial] '{0}' is not ready.", key);

                _availableInterstitials.Remove(key);
                loadInterstitial(key);

                return false;
            }

            AdDebug.Log("[FB showInterstitial] '{0}'.", key);

            _availableInterstitials.Remove(key); //标记已经被使用，无论播放成功与否，无论是否被关闭
            fbview.show();

            // show() runs onOpen synchronously, which clears _isReady, so after a normal show this
            // reports the key as no longer available.
            if (!fbview.isReady())
            {
                onAdAvailableChanged(kAdType.Interstitial, key, false);
            }

            return true;
        }

        /// <summary>
        /// Stores the wrapper under its key, replacing any earlier entry, and clears the loading
        /// mark so the key can be requested again later.
        /// </summary>
        void onInterstitialLoaded(FBInterstitial adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onInterstitialLoaded] '{0}'", key);

            _loadingInterstitialKeys.Remove(key);
            _availableInterstitials[key] = adView;

            onAdLoaded(kAdType.Interstitial, key, true);
        }

        /// <summary>
        /// The wrapper is always disposed here; unlike banners, a view in use gets no exception.
        /// </summary>
        void onInterstitialLoadFailed(FBInterstitial adView, string error)
        {
            string key = adView.key;
            AdDebug.Log("[FB onInterstitialLoadFailed] '{0}', '{1}'", key, error);

            _loadingInterstitialKeys.Remove(key);
            _availableInterstitials.Remove(key);

            adView.dispose();

            onAdLoadFailed(kAdType.Interstitial, key, error, true);
        }

        /// <summary>
        /// Mirrors the banner timeout: clear the loading key, dispose, and report "Time out" as a
        /// failure.
        /// </summary>
        void onInterstitialTimeout(FBInterstitial adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onInterstitialTimeout] '{0}'", key);

            _loadingInterstitialKeys.Remove(key);
            adView.dispose();

            onAdLoadFailed(kAdType.Interstitial, key, "Time out", true);
        }

        /// <summary>
        /// Runs inside showInterstitial, before that method checks isReady.
        /// </summary>
        void onInterstitialOpen(FBInterstitial adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onInterstitialOpen] '{0}'", key);

            handleInterstitialOpen(key);
        }

        /// <summary>
        /// The shown wrapper is disposed first. showInterstitial already removed the key from the
        /// map and the key is not in the loading set, so loadInterstitial starts a fresh request.
        /// </summary>
        void onInterstitialClosed(FBInterstitial adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onInterstitialClosed] '{0}'", key);

            adView.dispose();

            handleInterstitialClosed(key);
            loadInterstitial(key); //自动加载一个新的
        }
        #endregion

        #region Video
        /// <summary>
        /// Same gate and return values as loadInterstitial, with a reward handler also subscribed.
        /// </summary>
        bool loadVideo(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB loadVideo] empty key.");
                return false;
            }

            if (_loadingVideoKeys.Contains(key))
            {
                AdDebug.Log("[FB loadVideo] '{0}' already exist for loading.", key);
                return false;
            }

            if (_availableVideos.ContainsKey(key))
            {
                AdDebug.Log("[FB loadVideo] '{0}' is loaded", key);
                return true;
            }

            AdDebug.Log("[FB loadVideo] loading '{0}'.", key);

            _loadingVideoKeys.Add(key);

            FBVideo fbview = new FBVideo(key);
            fbview.onLoadedHandler += onVideoLoaded;
            fbview.onLoadFailedHandler += onVideoLoadFailed;
            fbview.onOpenHandler += onVideoOpen;
            fbview.onClosedHandler += onVideoClosed;
            fbview.onRewardedHandler += onVideoRewarded;
            fbview.onTimeoutHandler += onVideoTimeout;
            fbview.load();

            return true;
        }

        /// <summary>
        /// Follows showInterstitial step by step: a missing view triggers a load, a view that is
        /// not ready is dropped and reloaded, and a ready one is removed before Show.
        /// </summary>
        public override bool showVideo(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                AdDebug.Log("[FB showVideo] empty key.");
                return false;
            }

            FBVideo fbview = _availableVideos[key];
            if (fbview == null)
            {
                AdDebug.Log("[FB showVideo] '{0}' is not loaded.", key);

                loadVideo(key);

                return false;
            }
            if (!fbview.isReady())
            {
                AdDebug.Log("[FB showVideo] '{0}' is not ready.", key);

                _availableVideos.Remove(key);
                loadVideo(key);

                return false;
            }

            AdDebug.Log("[FB showVideo] '{0}'.", key);

            _availableVideos.Remove(key); //标记已经被使用，无论播放成功与否，无论是否被关闭
            fbview.show();

            // As with interstitials, onOpen has already cleared _isReady during show(), so a
            // normal show reports the key as unavailable here.
            if (!fbview.isReady())
            {
                onAdAvailableChanged(kAdType.Video, key, false);
            }

            return true;
        }

        void onVideoLoaded(FBVideo adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoLoaded] '{0}'", key);

            _loadingVideoKeys.Remove(key);
            _availableVideos[key] = adView;

            onAdLoaded(kAdType.Video, key, true);
        }

        /// <summary>
        /// Clears both collections for the key and disposes the wrapper before reporting, so no
        /// failed video stays stored.
        /// </summary>
        void onVideoLoadFailed(FBVideo adView, string error)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoLoadFailed] '{0}', '{1}'", key, error);

            _loadingVideoKeys.Remove(key);
            _availableVideos.Remove(key);

            adView.dispose();

            onAdLoadFailed(kAdType.Video, key, error, true);
        }

        void onVideoTimeout(FBVideo adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoTimeout] '{0}'", key);

            _loadingVideoKeys.Remove(key);
            adView.dispose();

            onAdLoadFailed(kAdType.Video, key, "Time out", true);
        }

        /// <summary>
        /// Runs inside showVideo, before the availability check that follows Show.
        /// </summary>
        void onVideoOpen(FBVideo adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoOpen] '{0}'", key);

            handleVideoOpen(key);
        }

        /// <summary>
        /// Disposes the finished video, reports the close, then requests a new video for the same
        /// key so one can load for the next show.
        /// </summary>
        void onVideoClosed(FBVideo adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoClosed] '{0}'", key);

            adView.dispose();

            handleVideoClosed(key);
            loadVideo(key); //自动加载一个新的
        }

        /// <summary>
        /// Every completed video reports the same fixed reward, named VideoReward with amount 1.
        /// </summary>
        void onVideoRewarded(FBVideo adView)
        {
            string key = adView.key;
            AdDebug.Log("[FB onVideoRewarded] '{0}'", key);

            handleVideoRewarded(key, "VideoReward", 1);
        }
        #endregion
        #endregion
    }
}
