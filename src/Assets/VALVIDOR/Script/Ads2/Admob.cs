/*
 * Wraps the Google Mobile Ads SDK behind the AdPlatform interface, loading and showing banner,
 * interstitial and rewarded video ads that are each identified by a key string. For each ad type
 * the class keeps three per-key records: keys with a request in flight, ads that finished loading,
 * and ads whose last load failed, which are kept so the same object can be retried. loadAd sends
 * the request to a per-type loader, and SDK events then move the ad between these records and
 * report to the inherited onAdLoaded, onAdLoadFailed and handle* methods. Showing an interstitial
 * or video removes it from the loaded table, and its closed event starts the next load for the
 * same key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BBGamelib;

namespace VALVIDOR.Ads2 {
    public class Admob : AdPlatform {
        #region AdmobBanner
        /// <summary>
        /// Extends the SDK banner only to carry the key it was built with, so the shared event
        /// handlers can cast the sender and find which table entry to update.
        /// </summary>
        private class AdmobBanner : GoogleMobileAds.Api.BannerView {
            public readonly string key;

            public AdmobBanner(string key, GoogleMobileAds.Api.AdSize adSize, GoogleMobileAds.Api.AdPosition position)
                : base(key, adSize, position) {
                this.key = key;
            }
        }
        #endregion

        #region AdmobInterstitial
        /// <summary>
        /// Carries its key for the same reason as AdmobBanner, so the interstitial handlers can map
        /// events back to a key.
        /// </summary>
        private class AdmobInterstitial : GoogleMobileAds.Api.InterstitialAd {
            public readonly string key;

            public AdmobInterstitial(string key) : base(key) {
                this.key = key;
            }
        }
        #endregion

        #region AdmobVideo
        /// <summary>
        /// Carries its key so the rewarded-ad handlers, including the reward and show-failure
        /// events, can map events back to a key.
        /// </summary>
        private class AdmobVideo : GoogleMobileAds.Api.RewardedAd {
            public readonly string key;

            public AdmobVideo(string key) : base(key) {
                this.key = key;
            }
        }
        #endregion

        private string _appId;
        /// <summary>
        /// Applied to a banner each time it is shown; setBannerPosition also pushes it to every
        /// banner that has already loaded.
        /// </summary>
        private GoogleMobileAds.Api.AdPosition _bannerPosition;

        /// <summary>
        /// Banner passed to Show most recently; onBannerLoadFailed compares against it so that a
        /// failing banner that is on display is neither hidden nor reported as failed.
        /// </summary>
        private AdmobBanner _showingBanner;

        /// <summary>
        /// The load handlers keep a key in at most one of the loaded and failed tables: success
        /// removes it from failed, and failure removes it from loaded.
        /// </summary>
        private utHash<string, AdmobBanner> _availableBanners = new utHash<string, AdmobBanner>();
        /// <summary>
        /// Failed banners keep their event handlers attached, so a retry reuses the object instead
        /// of subscribing a second set of handlers.
        /// </summary>
        private utHash<string, AdmobBanner> _failedBanners = new utHash<string, AdmobBanner>();
        private HashSet<string> _loadingBannerKeys = new HashSet<string>();

        private utHash<string, AdmobInterstitial> _availableInterstitials = new utHash<string, AdmobInterstitial>();
        private utHash<string, AdmobInterstitial> _failedInterstitials = new utHash<string, AdmobInterstitial>();
        private HashSet<string> _loadingInterstitialKeys = new HashSet<string>();

        private utHash<string, AdmobVideo> _availableVideos = new utHash<string, AdmobVideo>();
        private utHash<string, AdmobVideo> _failedVideos = new utHash<string, AdmobVideo>();
        private HashSet<string> _loadingVideoKeys = new HashSet<string>();

        /// <summary>
        /// The SDK is initialised here, before any ad object can be created by the loaders.
        /// </summary>
        public Admob(string appId) {
            this._appId = appId;
            AdDebug.Log ("[Admob Init] '{0}'", appId);

            GoogleMobileAds.Api.MobileAds.Initialize(appId);
        }

        #region AdPlatform
        public override kAdPlatform platform { get { return kAdPlatform.Admob; } }
        public override string appId { get { return _appId; } }

        /// <summary>
        /// Returns false for an empty key or an ad type that matches no case, because ret stays
        /// false; otherwise it returns the loader's result.
        /// </summary>
        public override bool loadAd(string key, kAdType type) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob loadAd] empty key.");
                return false;
            }

            bool ret = false;
            switch (type) {
            case kAdType.Banner:
                ret = this.loadBanner(key);
                break;
            case kAdType.Interstitial:
                ret = this.loadInterstitial(key);
                break;
            case kAdType.Video:
                ret = this.loadVideo(key);
                break;
            };
            return ret;
        }

        /// <summary>
        /// Checks only the loaded table; showVideo also asks the SDK object whether it is still
        /// loaded, so true here does not guarantee a video will show.
        /// </summary>
        public override bool isAdReady(string key, kAdType type) {
            bool ret = false;

            switch (type) {
            case kAdType.Banner:
                ret = _availableBanners.ContainsKey(key);
                break;
            case kAdType.Interstitial:
                ret = _availableInterstitials.ContainsKey(key);
                break;
            case kAdType.Video:
                ret = _availableVideos.ContainsKey(key);
                break;
            default:
                break;
            }
            return ret;
        }

        public override void resetAdRequest(kAdType type) {
            switch (type) {
            case kAdType.Banner:
                break;
            case kAdType.Interstitial:
                break;
            case kAdType.Video:
                break;
            default:
                break;
            }
        }

        #region Banner
        /// <summary>
        /// Returns false for an empty key or a request already in flight, and true when the ad is
        /// already loaded or a new request was sent. Example: two calls in a row for "k" give true,
        /// then false until a load event clears the in-flight mark.
        /// </summary>
        private bool loadBanner(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob loadBanner] empty key.");
                return false;
            }

            if (_loadingBannerKeys.Contains(key)) {
                AdDebug.Log ("[Admob loadBanner] '{0}' already exist for loading.", key);
                return false;
            }

            if (_availableBanners.ContainsKey(key)) {
                AdDebug.Log ("[Admob loadBanner] '{0}' is loaded.", key);
                return true;
            }

            AdDebug.Log ("[Admob loadBanner] loading '{0}'.", key);

            // The key is marked before LoadAd so that any later call for the same key returns
            // false until onBannerLoaded or onBannerLoadFailed removes the mark.
            _loadingBannerKeys.Add(key);

            AdmobBanner banner = null;
            // A failed banner is taken out of the failed table and reloaded with its existing
            // handlers, and it is hidden again while the request runs.
            if (_failedBanners.ContainsKey(key)) {
                banner = _failedBanners[key];
                _failedBanners.Remove(key);
                
                banner.Hide();
            } else {
                // New banners start at Top and hidden; the configured position is only applied
                // later, in showBanner.
                banner = new AdmobBanner(key, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);
                
                // Handlers are attached only when the object is created, so a reused failed banner
                // does not raise each event twice.
                banner.OnAdLoaded += onBannerLoaded;
                banner.OnAdFailedToLoad += onBannerLoadFailed;

                banner.Hide();
            }

            banner.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
            return true;
        }

        /// <summary>
        /// Unlike interstitials and videos, a shown banner stays in the loaded table and can be
        /// shown again. If the banner is not ready, this starts a load and returns false.
        /// </summary>
        public override bool showBanner(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob showBanner] empty key.");
                return false;
            }

            // A null lookup result is treated as not ready.
            AdmobBanner banner = _availableBanners[key];
            if (null == banner) {
                AdDebug.Log ("[Admob showBanner] '{0}' is not ready.", key);

                loadBanner(key);
                return false;
            }

            AdDebug.Log("[Admob showBanner] '{0}'.", key);

            // The position is applied at show time, so a setBannerPosition call made before this
            // banner loaded still takes effect.
            banner.SetPosition(this._bannerPosition);
            banner.Show();
            this._showingBanner = banner;
            return true;
        }

        /// <summary>
        /// Hides every loaded banner and also the one on display, which may already have left the
        /// loaded table after a failed reload.
        /// </summary>
        public override void hideBanner() {
            foreach(AdmobBanner banner in _availableBanners.Values) {
                banner.Hide();
            }
            if (this._showingBanner != null) {
                this._showingBanner.Hide();
            }
            this._showingBanner = null;
        }

        /// <summary>
        /// Every value other than bottom maps to Top.
        /// </summary>
        public override void setBannerPosition(kAdBannerPosition pos) {
            this._bannerPosition = GoogleMobileAds.Api.AdPosition.Top;
            if (pos == kAdBannerPosition.bottom) {
                this._bannerPosition = GoogleMobileAds.Api.AdPosition.Bottom;
            }

            foreach(AdmobBanner banner in _availableBanners.Values) {
                banner.SetPosition(this._bannerPosition);
            }
        }
		#endregion
		
		#region Interstitial
		/// <summary>
		/// Follows the same return contract and failed-object reuse as loadBanner.
		/// </summary>
		private bool loadInterstitial(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob loadInterstitial] empty key.");
                return false;
            }
			
			if (_loadingInterstitialKeys.Contains(key)) {
                AdDebug.Log ("[Admob loadInterstitial] '{0}' already exist for loading.", key);
                return false;
			}

            if (_availableInterstitials.ContainsKey(key)) {
                AdDebug.Log ("[Admob loadInterstitial] '{0}' is loaded", key);
                return true;
            }

            AdDebug.Log ("[Admob loadInterstitial] loading '{0}'.", key);

            _loadingInterstitialKeys.Add(key);
			
			AdmobInterstitial interstitial = null;
			if (_failedInterstitials.ContainsKey(key)) {
				interstitial = _failedInterstitials[key];
				_failedInterstitials.Remove(key);
			} else {
                interstitial = new AdmobInterstitial(key);
                interstitial.OnAdLoaded += onInterstitialLoaded;
                interstitial.OnAdFailedToLoad += onInterstitialLoadFailed;
                // The open and close handlers report the display lifecycle; the close handler also
                // starts the next load.
                interstitial.OnAdOpening += onInterstitialOpen;
                interstitial.OnAdClosed += onInterstitialClosed;
			}

            interstitial.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
            return true;
        }

        /// <summary>
        /// The interstitial is removed from the loaded table before Show, so isAdReady reports
        /// false at once and a second call cannot show the same object again.
        /// </summary>
        public override bool showInterstitial(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob showInterstitial] empty key.");
                return false;
            }

            AdmobInterstitial interstitial = _availableInterstitials[key];
            if (null == interstitial) {
                AdDebug.Log ("[Admob showInterstitial] '{0}' is not ready.", key);

                loadInterstitial(key);
                return false;
            }

            AdDebug.Log("[Admob showInterstitial] '{0}'.", key);

            _availableInterstitials.Remove(key);

            interstitial.Show();
            onAdAvailableChanged(kAdType.Interstitial, key, false);
            return true;
        }
        #endregion

        #region Video
        /// <summary>
        /// Follows the same contract as loadBanner; new videos also subscribe to reward and
        /// show-failure events.
        /// </summary>
        private bool loadVideo(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log ("[Admob loadVideo] empty key.");
                return false;
            }

            if (_loadingVideoKeys.Contains(key)) {
                AdDebug.Log ("[Admob loadVideo] '{0}' already exist for loading.", key);
                return false;
            }

            if (_availableVideos.ContainsKey(key)) {
                AdDebug.Log ("[Admob loadVideo] '{0}' is loaded", key);
                return true;
            }

            AdDebug.Log ("[Admob loadVideo] loading '{0}'.", key);

            _loadingVideoKeys.Add(key);

            AdmobVideo video = null;
            if (_failedVideos.ContainsKey(key)) {
                video = _failedVideos[key];
                _failedVideos.Remove(key);
            } else {
                video = new AdmobVideo(key);

                video.OnAdLoaded += onVideoLoaded;
                video.OnAdFailedToLoad += onVideoLoadFailed;
                video.OnAdOpening += onVideoOpen;
                video.OnAdClosed += onVideoClosed;
                video.OnUserEarnedReward += onVideoRewarded;
                video.OnAdFailedToShow += onVideoOpenFailed;
            }

            video.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
            return true;
        }

        /// <summary>
        /// There are two not-ready cases: no table entry, or an entry whose SDK object no longer
        /// reports IsLoaded. The second case drops the entry first, so loadVideo does not return
        /// early on the loaded check and sends a new request instead.
        /// </summary>
        public override bool showVideo(string key) {
            if (string.IsNullOrEmpty(key)) {
                AdDebug.Log("[Admob showVideo] empty key.");
                return false;
            }

            AdmobVideo video = _availableVideos[key];
            if (null == video) {
                AdDebug.Log("[Admob showVideo] '{0}' is not loaded.", key);
                loadVideo(key);
                return false;
            }

            if (!video.IsLoaded()) {
                AdDebug.Log("[Admob showVideo] '{0}' is not ready.", key);
                _availableVideos.Remove(key);
                loadVideo(key);
                return false;
            }

            AdDebug.Log("[Admob showVideo] '{0}'.", key);
            _availableVideos.Remove(key);

            video.Show();
            // The unavailable change is reported only if the SDK object stops reporting loaded
            // after Show.
            if (!video.IsLoaded()) {
                onAdAvailableChanged(kAdType.Video, key, false);
            }

            return true;
        }
        #endregion
        #endregion

        #region admob callbacks

        /// <summary>
        /// isNew is read before the table is updated. It is true when the key was not already
        /// loaded and false when an already loaded banner fires another load event.
        /// </summary>
        private void onBannerLoaded(object sender, EventArgs args) {
            AdmobBanner banner = (AdmobBanner)sender;

            AdDebug.Log("[Admob onBannerLoaded] '{0}'", banner.key);
			
			bool isNew = !_availableBanners.ContainsKey(banner.key);
			
            _loadingBannerKeys.Remove(banner.key);

            _failedBanners.Remove(banner.key);
            _availableBanners[banner.key] = banner;
            
            onAdLoaded(kAdType.Banner, banner.key, isNew);
        }

        /// <summary>
        /// The banner goes into the failed table and leaves the loaded table first. If it is the
        /// banner on display, the method stops there, with no Hide and no failure report.
        /// </summary>
        private void onBannerLoadFailed(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) {
            AdmobBanner banner = (AdmobBanner)sender;

            AdDebug.Log ("[Admob onBannerLoadedFailed] key '{0}', curBanner '{1}', error '{2}'", banner.key, this._showingBanner == null ? null : this._showingBanner.key, args.Message);
						
			// isNew is true only for the first failure of a key since its last success, so
			// repeated failures report false.
			bool isNew = !_failedBanners.ContainsKey(banner.key);
			
            _loadingBannerKeys.Remove(banner.key);

            // This is placed before the return for a banner on display, so the next loadBanner
            // call reuses this object.
            _failedBanners.Add(banner.key, banner);
            _availableBanners.Remove(banner.key);

            if (this._showingBanner == banner) return; 

            banner.Hide();
            
            onAdLoadFailed(kAdType.Banner, banner.key, args.Message, isNew);
        }
		
		/// <summary>
		/// Moves the key from in flight to loaded and reports whether the key was newly loaded.
		/// </summary>
		private void onInterstitialLoaded(object sender, EventArgs args) {
			AdmobInterstitial interstitial = (AdmobInterstitial)sender;

            AdDebug.Log("[Admob onInterstitialLoaded] '{0}'", interstitial.key);
			
			bool isNew = !_availableInterstitials.ContainsKey(interstitial.key);
			
            _loadingInterstitialKeys.Remove(interstitial.key);
			_failedInterstitials.Remove(interstitial.key);
            _availableInterstitials[interstitial.key] = interstitial;
			
            onAdLoaded(kAdType.Interstitial, interstitial.key, isNew);
		}

		/// <summary>
		/// Keeps the failed object so that the next loadInterstitial call retries it with its
		/// handlers already attached.
		/// </summary>
		private void onInterstitialLoadFailed(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) {
			AdmobInterstitial interstitial = (AdmobInterstitial)sender;

            AdDebug.Log ("[Admob onInterstitialLoadFailed] '{0}', '{1}'", interstitial.key, args.Message);
						
			bool isNew = !_failedInterstitials.ContainsKey(interstitial.key);
			
            _loadingInterstitialKeys.Remove(interstitial.key);
			_failedInterstitials.Add(interstitial.key, interstitial);
            _availableInterstitials.Remove(interstitial.key);
			
            onAdLoadFailed(kAdType.Interstitial, interstitial.key, args.Message, isNew);
		}

		private void onInterstitialOpen(object sender, EventArgs args) {
			AdmobInterstitial interstitial = (AdmobInterstitial)sender;

            AdDebug.Log ("[Admob onInterstitialOpen] '{0}'", interstitial.key);

            handleInterstitialOpen(interstitial.key);
		}


		/// <summary>
		/// The close is reported first, and then the shown object is destroyed. The key was removed
		/// from the loaded table at show time and is not marked failed, so loadInterstitial builds
		/// and subscribes a new AdmobInterstitial.
		/// </summary>
		private void onInterstitialClosed(object sender, EventArgs args) {
            AdmobInterstitial interstitial = (AdmobInterstitial)sender;
			string key = interstitial.key;

            AdDebug.Log ("[Admob onInterstitialClosed] '{0}'", key);

            handleInterstitialClosed(key);
            interstitial.Destroy();
            loadInterstitial(key);
		}

        /// <summary>
        /// Mirrors onInterstitialLoaded for rewarded videos.
        /// </summary>
        private void onVideoLoaded(object sender, EventArgs args) {
            AdmobVideo video = (AdmobVideo)sender;

            AdDebug.Log ("[Admob onVideoLoaded] '{0}'", video.key);
            
            bool isNew = !_availableVideos.ContainsKey(video.key);

            _loadingVideoKeys.Remove(video.key);

            _failedVideos.Remove(video.key);
            _availableVideos[video.key] = video;

            onAdLoaded(kAdType.Video, video.key, isNew);
        }

        /// <summary>
        /// Keeps the failed video for reuse by the next loadVideo call and reports the SDK error
        /// message.
        /// </summary>
        private void onVideoLoadFailed(object sender, GoogleMobileAds.Api.AdErrorEventArgs args) {
            AdmobVideo video = (AdmobVideo)sender;

            AdDebug.Log ("[Admob onVideoLoadFailed] '{0}', '{1}'", video.key, args.Message);

            bool isNew = !_failedVideos.ContainsKey(video.key);

            _loadingVideoKeys.Remove(video.key);

            _failedVideos.Add(video.key, video);
            _availableVideos.Remove(video.key);

            onAdLoadFailed(kAdType.Video, video.key, args.Message, isNew);
        }

        private void onVideoOpen(object sender, EventArgs args) {
            AdmobVideo video = (AdmobVideo)sender;

            AdDebug.Log ("[Admob onVideoOpen] '{0}'", video.key);

            handleVideoOpen(video.key);
        }


        /// <summary>
        /// Because showVideo removed the key from the loaded table, loadVideo here creates a new
        /// AdmobVideo with fresh handlers rather than returning early.
        /// </summary>
        private void onVideoClosed(object sender, EventArgs args) {
            AdmobVideo video = (AdmobVideo)sender;
            string key = video.key;

            AdDebug.Log ("[Admob onVideoClosed] '{0}'", key);

            handleVideoClosed(key);
            loadVideo(key);
        }

        /// <summary>
        /// Forwards the reward type and amount supplied by the SDK event.
        /// </summary>
        private void onVideoRewarded(object sender, GoogleMobileAds.Api.Reward args) {
            AdmobVideo video = (AdmobVideo)sender;

            AdDebug.Log ("[Admob onVideoRewarded] '{0}'", video.key);

            handleVideoRewarded(video.key, args.Type, args.Amount);
        }

        /// <summary>
        /// Reports the show failure with the SDK message; no reload is started here.
        /// </summary>
        private void onVideoOpenFailed(object sender, GoogleMobileAds.Api.AdErrorEventArgs args) {
            AdmobVideo video = (AdmobVideo)sender;

            AdDebug.Log ("[Admob onVideOpenFailed] '{0}'", video.key);

            handleVideoOpenFailed(video.key, args.Message);
        }

        #endregion
    }

}
