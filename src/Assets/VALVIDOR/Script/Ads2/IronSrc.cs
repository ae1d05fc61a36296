/*
 * Adapts the IronSource SDK to the AdPlatform contract for banner, interstitial and rewarded video
 * ads that callers identify by string keys. The constructor initializes the SDK and subscribes
 * handlers to its events. Those handlers turn SDK events into the base-class notifications
 * (onAdLoaded, onAdLoadFailed, onAdAvailableChanged and the handle* methods). The code treats the
 * SDK as holding a single banner, a single interstitial and a single rewarded video, so it maps
 * many keys onto them: one current banner key with its own status, and tracking lists of
 * interstitial and video keys that all receive each shared load or availability result. The
 * showing-key fields record which key a show call started, so that open, close, reward and failure
 * events are reported against that key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BBGamelib;
using UnityEngine;
using UnityEngine.Events;

namespace VALVIDOR.Ads2 {
	public class IronSrc : AdPlatform {
		private string _appId;
		/// <summary>
		/// Key of the banner being loaded, loaded or shown. It becomes null after
		/// resetBannerRequest, and the banner event handlers ignore SDK events while it is null.
		/// </summary>
		private string _curBannerKey;
		/// <summary>
		/// Starts as idle, the first enum member, so the first loadBanner issues an SDK load.
		/// </summary>
		kBannerStatus _bannerStatus;
		/// <summary>
		/// Set by showInterstitial and cleared on close or show failure; interstitial events that
		/// arrive while it is null are dropped.
		/// </summary>
		private string _showingInterstitialKey;
		kInterstitialStatus _interstitialStatus;
		private string _showingVideoKey;

		private IronSourceBannerPosition _bannerPosition = IronSourceBannerPosition.TOP;
		/// <summary>
		/// Every key that asked for an interstitial. Each SDK load result is sent to all of them,
		/// and DL_CONTAINS checks before every append keep duplicates out.
		/// </summary>
		private utList<string> _trackingInterstitialKeys = new utList<string>();
		/// <summary>
		/// Video keys whose 30-second timeout is still pending. Any availability event clears the
		/// set, which cancels all pending timeouts.
		/// </summary>
		private HashSet<string> _newVideoKeys = new HashSet<string>();
		private utList<string> _trackingVideoKeys = new utList<string>();
		/// <summary>
		/// Reused buffer for building the video key log line; it is emptied after each use.
		/// </summary>
		private StringBuilder _tmpVideoTextBuff = new StringBuilder();

		public IronSrc(string appId) {
			_appId = appId;
			AdDebug.Log("[IronSrc Init] '{0}'", appId);
			// Initializing all three ad units lets this one SDK instance serve every kAdType
			// handled below.
			IronSource.Agent.init(appId, IronSourceAdUnits.BANNER, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.REWARDED_VIDEO);
			IronSource.Agent.shouldTrackNetworkState(true);

			IronSourceEvents.onBannerAdLoadedEvent += onBannerLoaded;
			IronSourceEvents.onBannerAdLoadFailedEvent += onBannerLoadFailed;

			IronSourceEvents.onInterstitialAdReadyEvent += onInterstitialLoaded;
			IronSourceEvents.onInterstitialAdLoadFailedEvent += onInterstitialLoadFailed;
			IronSourceEvents.onInterstitialAdOpenedEvent += onInterstitialOpen;
			IronSourceEvents.onInterstitialAdClosedEvent += onInterstitialClosed;
			IronSourceEvents.onInterstitialAdShowFailedEvent += onInterstitialOpenFailed;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += onVideoAvailableChanged;
			IronSourceEvents.onRewardedVideoAdOpenedEvent += onVideoOpen;
			IronSourceEvents.onRewardedVideoAdClosedEvent += onVideoClosed;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += onVideoOpenFailed;
			IronSourceEvents.onRewardedVideoAdRewardedEvent += onVideoRewarded;

			IronSource.Agent.validateIntegration();
		}

		public override kAdPlatform platform {
			get { return kAdPlatform.IronSrc; }
		}
		public override string appId {
			get { return _appId; }
		}

		/// <summary>
		/// Returns false for an empty key or an unhandled type; otherwise returns the result of the
		/// per-type loader.
		/// </summary>
		public override bool loadAd(string key, kAdType type) {
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc loadAd] empty key.");
				return false;
			}

			bool isOk = false;
			switch(type) {
				case kAdType.Banner:
					isOk = loadBanner(key);
					break;
				case kAdType.Interstitial:
					isOk = loadInterstitial(key);
					break;
				case kAdType.Video:
					isOk = loadVideo(key);
					break;

				default:
					break;
			}
			return isOk;
		}

		public override bool isAdReady(string key, kAdType type) {
			bool isReady = false;
			switch(type) {
				case kAdType.Banner:
					// Banner readiness comes from local state, so only the current key counts, and
					// a showing banner counts as ready. Interstitial and video readiness come from
					// the SDK and ignore the key, so every key reports ready whenever the SDK has
					// an ad.
					isReady = _curBannerKey == key && (_bannerStatus == kBannerStatus.loaded || _bannerStatus == kBannerStatus.showing);
					break;
				case kAdType.Interstitial:
					isReady = IronSource.Agent.isInterstitialReady();
					break;
				case kAdType.Video:
					isReady = IronSource.Agent.isRewardedVideoAvailable();
					break;

				default:
					break;
			}
			return isReady;
		}

		/// <summary>
		/// Only banners hold state that can be reset here; the interstitial and video cases do
		/// nothing.
		/// </summary>
		public override void resetAdRequest(kAdType type) {
			switch(type) {
				case kAdType.Banner:
					resetBannerRequest();
					break;
				case kAdType.Interstitial:
					break;
				case kAdType.Video:
					break;

				default:
					break;
			}
		}


		//
		// Banner
		//
		private bool loadBanner(string key) {
			// Only one banner key can be active at a time. A request for another key is refused
			// until the current banner is reset or its load fails.
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc loadBanner] empty key.");
				return false;
			}

			// While a load is in flight, every request is refused, including one for the same key.
			if (_bannerStatus == kBannerStatus.loading) {
				AdDebug.Log("[IronSrc loadBanner] loading '{0}',  '{1}' is ignored.", _curBannerKey, key);
				return false;
			}
			// Example: with banner "A" loaded, loadBanner("A") returns true without reloading,
			// while loadBanner("B") returns false until the banner is reset.
			if (_bannerStatus == kBannerStatus.loaded || _bannerStatus == kBannerStatus.showing) {
				if (_curBannerKey == key) {	// GG load same ID.
					AdDebug.Log("[IronSrc loadBanner] '{0}' is loaded", key);
					return true;
				}
				AdDebug.Log("[IronSrc loadBanner] There is a loaded banner '{0}',  '{1}' is ignored.", _curBannerKey, key);
				return false;
			}

			// Load
			AdDebug.Log("[IronSrc loadBanner] loading '{0}'.", key);

			// The key and status are set before the SDK call so the load events find a non-null
			// key to report against.
			_curBannerKey = key;
			_bannerStatus = kBannerStatus.loading;
			IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, _bannerPosition, _curBannerKey);
			return true;
		}

		public override bool showBanner(string key) {
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc showBanner] empty key.");
				return false;
			}

			// When switching keys, a loaded banner is destroyed so loadBanner can start the new
			// one. If the old banner is showing or still loading, loadBanner refuses the new key.
			// Either way false is returned, and the caller must ask again once the new banner has
			// loaded.
			if (_curBannerKey != key) {
				AdDebug.Log("[IronSrc showBanner] '{0}' is to replace '{1}'.", key, _curBannerKey);
				if (_bannerStatus == kBannerStatus.loaded) {
					resetBannerRequest();
				}
				loadBanner(key);
				return false;
			}

			if (_bannerStatus == kBannerStatus.showing) {
				AdDebug.Log("[IronSrc showBanner] '{0}' is showing.", key);
				return true;
			}
			// This covers idle and failed, where loadBanner starts a new load, and loading, where
			// it is refused.
			if (_bannerStatus != kBannerStatus.loaded) {
				AdDebug.Log("[IronSrc showBanner] '{0}' is not ready.", key);
				loadBanner(key);
				return false;
			}
			AdDebug.Log("[IronSrc showBanner] '{0}'.", key);
			_bannerStatus = kBannerStatus.showing;			
			IronSource.Agent.displayBanner();
			return true;
		}

		/// <summary>
		/// The banner stays loaded, so a later showBanner with the same key can display it again
		/// without reloading. The SDK hide call is made whatever the status.
		/// </summary>
		public override void hideBanner() {
			if (_bannerStatus == kBannerStatus.showing) {
				_bannerStatus = kBannerStatus.loaded;
			}
			IronSource.Agent.hideBanner();
		}

		public override void setBannerPosition(kAdBannerPosition pos) {
			// IronSource的banner坐标没有说明文档, 需要自己调.
			_bannerPosition = IronSourceBannerPosition.TOP;
			if (pos == kAdBannerPosition.bottom) {
				_bannerPosition = IronSourceBannerPosition.BOTTOM;
			}

			// Forcing the status to idle after hiding lets loadBanner issue a fresh SDK load at
			// the new position, even if the current key was loaded or loading.
			hideBanner();
			_bannerStatus = kBannerStatus.idle;
			if (_curBannerKey != null) {
				loadBanner(_curBannerKey);
			}
		}

		/// <summary>
		/// Destroying the banner and clearing the key makes the banner event handlers ignore any
		/// later SDK events.
		/// </summary>
		private void resetBannerRequest() {
			AdDebug.Log("[IronSrc resetBannerRequest] curBanner '{0}'.", _curBannerKey);

			_bannerStatus = kBannerStatus.idle;
			IronSource.Agent.destroyBanner();
			_curBannerKey = null;
		}


		//
		// Insterstitial
		//
		private bool loadInterstitial(string key) {
			// Every accepted key joins the tracking list, but an SDK load is issued only when
			// nothing is loading, ready or opening. A key that is already tracked returns false
			// even though it will still receive results.
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc loadInterstitial] empty key.");
				return false;
			}
			if (_trackingInterstitialKeys.DL_CONTAINS(key)) {
				AdDebug.Log("[IronSrc loadInterstitial] '{0}' already exist for loading.", key);
				return false;
			}
			_trackingInterstitialKeys.DL_APPEND(key);
			// The key is appended before the state checks so it receives the next load or
			// load-failure event whichever branch returns.
			if (_interstitialStatus == kInterstitialStatus.loading) {
				AdDebug.Log("[IronSrc loadInterstitial] loading, add '{0}' to tracking list.", key);
				return true;
			}
			if (IronSource.Agent.isInterstitialReady()) {
				AdDebug.Log("[IronSrc loadInterstitial] loaded, add '{0}' to tracking list.", key);
				return true;
			}
			// No load is issued while an ad is open; onInterstitialClosed reloads when it closes.
			if (_interstitialStatus == kInterstitialStatus.opening) {
				AdDebug.Log("[IronSrc loadInterstitial] opening '{0}', add '{1}' to tracking list.", _showingInterstitialKey, key);
				return true;
			}

			AdDebug.Log("[IronSrc loadInterstitial] load '{0}'.", key);
			_interstitialStatus = kInterstitialStatus.loading;
			IronSource.Agent.loadInterstitial();
			return true;
		}

		public override bool showInterstitial(string key) {
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc showInterstitial] empty key.");
				return false;
			}

			if (_interstitialStatus == kInterstitialStatus.loading) {
				AdDebug.Log("[IronSrc showInterstitial] loading, '{0}' is ignored.", key);
				return false;
			}
			// Readiness is not tied to a key, so this asks for a load for this key and lets the
			// caller retry later.
			if (!IronSource.Agent.isInterstitialReady()) {
				AdDebug.Log("[IronSrc showInterstitial] loaded, '{0}' is ignored.", key);
				loadInterstitial(key);
				return false;
			}
			if (_interstitialStatus == kInterstitialStatus.opening) {
				AdDebug.Log("[IronSrc showInterstitial] opening '{0}', '{1}' is ignored.", _showingInterstitialKey, key);
				return false;
			}
			AdDebug.Log("[IronSrc showInterstitial] '{0}'.", key);
			// The shown key is tracked so it also receives the reload results after the ad closes.
			if (!_trackingInterstitialKeys.DL_CONTAINS(key)) {
				_trackingInterstitialKeys.DL_APPEND(key);
			}
			_interstitialStatus = kInterstitialStatus.opening;
			_showingInterstitialKey = key;
			// The key is passed to the SDK as the placement name.
			IronSource.Agent.showInterstitial(key);

			// Disable old avaiable KeyStatus.
			for (utNode<string> node = _trackingInterstitialKeys.head; node != null; node = node.next) {
				// The show consumes the SDK's single interstitial, so every tracked key, including
				// the one being shown, is reported unavailable.
				onAdAvailableChanged(kAdType.Interstitial, node.obj, false);
			}
			return true;
		}


		//
		// Video
		//
		private bool loadVideo(string key) {
			// No SDK load call is made here; video availability reaches tracked keys only through
			// onVideoAvailableChanged or the timeout below.
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc loadVideo] empty key.");
				return false;
			}
			if (_trackingVideoKeys.DL_CONTAINS(key)) {
				AdDebug.Log("[IronSrc loadVideo] '{0}' already exist for loading.", key);
				return false;
			}
			_trackingVideoKeys.DL_APPEND(key);
			AdDebug.Log("[IronSrc loadVideo] load '{0}'.", key);

			// Each pending key gets one timeout. A repeat call for a tracked key returns earlier
			// and starts none.
			if (!_newVideoKeys.Contains(key)) {
				_newVideoKeys.Add(key);
				AdsManager.Instance.StartCoroutine(videoTimeoutAsyn(key, _newVideoKeys));
			}
			return true;
		}
		/// <summary>
		/// Example: loadVideo("v") at 0 s with no availability event by 30 s reports "v"
		/// unavailable. If an event arrives at 5 s, it clears the set and this coroutine does
		/// nothing. The set passed in is the field instance, so clearing the field is visible here.
		/// </summary>
		private IEnumerator videoTimeoutAsyn(string key, HashSet<string> newKeys) {
			yield return new WaitForSeconds(30);
			if (newKeys.Contains(key)) {
				newKeys.Remove(key);
				onAdAvailableChanged(kAdType.Video, key, false);
			}
		}

		public override bool showVideo(string key) {
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[IronSrc showVideo] empty key.");
				return false;
			}

			// Video availability is not tied to a key, so any key can be shown when the SDK has a
			// video.
			if (!IronSource.Agent.isRewardedVideoAvailable()) {
				AdDebug.Log("[IronSrc showVideo] video is not ready.");
				loadVideo(key);
				return false;
			}
			AdDebug.Log("[IronSrc showVideo] '{0}'.", key);
			if (!_trackingVideoKeys.DL_CONTAINS(key)) {
				_trackingVideoKeys.DL_APPEND(key);
			}
			// Set before the show call so the open, reward and close events can find the key.
			_showingVideoKey = key;
			IronSource.Agent.showRewardedVideo(key);

			// Disable old avaiable KeyStatus.
			for (utNode<string> node = _trackingVideoKeys.head; node != null; node = node.next) {
				onAdAvailableChanged(kAdType.Video, node.obj, false);
			}
			return true;
		}

		// Banner
		private void onBannerLoaded() {
			AdDebug.Log("[IronSrc onBannerLoaded] '{0}'", _curBannerKey);
			// Events that arrive after resetBannerRequest, when the key is null, are ignored.
			if (_curBannerKey == null) { return; }

			// A repeated loaded event while the banner is already loaded passes isNew as false.
			bool isNew = _bannerStatus != kBannerStatus.loaded;
			_bannerStatus = kBannerStatus.loaded;
			onAdLoaded(kAdType.Banner, _curBannerKey, isNew);
		}
		private void onBannerLoadFailed(IronSourceError args) {
			AdDebug.Log("[IronSrc onBannerLoadFailed] curBanner '{0}', status '{1}', error '{2}'", _curBannerKey, _bannerStatus, args.ToString());
			if (_curBannerKey == null) { return; }

			bool isNew = _bannerStatus != kBannerStatus.failed;
			// A failure while the banner is showing is ignored, so the displayed banner keeps its
			// status. isNew is computed before this check.
			if (_bannerStatus == kBannerStatus.showing) { return; }
			_bannerStatus = kBannerStatus.failed;

			onAdLoadFailed(kAdType.Banner, _curBannerKey, args.ToString(), isNew);
		}

		// Interstitial
		private void onInterstitialLoaded() {
			AdDebug.Log("[IronSrc onInterstitialLoaded] '{0}'", _trackingInterstitialKeys);
			// The single SDK result is sent to every tracked key, with isNew false when the status
			// was already loaded.
			bool isNew = _interstitialStatus != kInterstitialStatus.loaded;
			_interstitialStatus = kInterstitialStatus.loaded;
			for (utNode<string> node = _trackingInterstitialKeys.head; node != null; node = node.next) {
				onAdLoaded(kAdType.Interstitial, node.obj, isNew);
			}
		}
		private void onInterstitialLoadFailed(IronSourceError args) {
			AdDebug.Log("[IronSrc onInterstitialLoadFailed] '{0}', '{1}'", _trackingInterstitialKeys, args);
			bool isNew = _interstitialStatus != kInterstitialStatus.failed;
			_interstitialStatus = kInterstitialStatus.failed;
			for (utNode<string> node = _trackingInterstitialKeys.head; node != null; node = node.next) {
				onAdLoadFailed(kAdType.Interstitial, node.obj, args.ToString(), isNew);
			}
		}

		private void onInterstitialOpen() {
			AdDebug.Log("[IronSrc onInterstitialOpen] '{0}'", _showingInterstitialKey);
			// Open events with no showing key are dropped.
			if (_showingInterstitialKey == null) { return; }
			handleInterstitialOpen(_showingInterstitialKey);
		}
		private void onInterstitialClosed() {
			AdDebug.Log("[IronSrc onInterstitialClosed] '{0}'", _showingInterstitialKey);
			if (_showingInterstitialKey == null) { return; }
			// The key is copied and cleared first. The status is then set to closed rather than
			// opening, so the loadInterstitial below is not blocked by the opening check.
			string key = _showingInterstitialKey;
			_showingInterstitialKey = null;
			_interstitialStatus = kInterstitialStatus.closed;
			handleInterstitialClosed(key);
			// Start reloading.
			_trackingInterstitialKeys.DL_DELETE(key);
			loadInterstitial(key);
		}
		private void onInterstitialOpenFailed(IronSourceError args) {
			AdDebug.Log("[IronSrc onInterstitialOpenFailed] '{0}', '{1}'", _showingInterstitialKey, args);
			// The status becomes failed even when no key is showing, so the next loadInterstitial
			// can issue a load.
			_interstitialStatus = kInterstitialStatus.failed;
			if (_showingInterstitialKey == null) { return; }
			string key = _showingInterstitialKey;
			_showingInterstitialKey = null;
			handleInterstitialOpenFailed(key, args.ToString());
		}

		// Video
		private void onVideoAvailableChanged(bool available) {
			// Any availability event cancels every pending video timeout.
			_newVideoKeys.Clear();

			for (utNode<string> node = _trackingVideoKeys.head; node != null; node = node.next) {
				_tmpVideoTextBuff.Append(node.obj);
				_tmpVideoTextBuff.Append(",");
			}
			AdDebug.Log("[IronSrc onVideoAvailableChanged] avaiable '{0}', keys '{1}'", available, _tmpVideoTextBuff.ToString());
			_tmpVideoTextBuff.Length = 0;

			for (utNode<string> node = _trackingVideoKeys.head; node != null; node = node.next) {
				// The shared SDK availability is sent to every tracked video key.
				onAdAvailableChanged(kAdType.Video, node.obj, available);
			}
		}
		private void onVideoOpen() {
			AdDebug.Log("[IronSrc onVideoOpen] '{0}'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			handleVideoOpen(_showingVideoKey);
		}
		private void onVideoClosed() {
			AdDebug.Log("[IronSrc onVideoClosed] '{0}'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			string key = _showingVideoKey;
			_showingVideoKey = null;
			handleVideoClosed(key);
		}
		private void onVideoRewarded(IronSourcePlacement args) {
			AdDebug.Log("[Admob onVideoRewarded] '{0}', type '{1}', amount '{2}'", _showingVideoKey, args.getRewardName(), args.getRewardAmount());
			if (_showingVideoKey == null) { return; }
			// The reward name and amount come from the SDK placement.
			handleVideoRewarded(_showingVideoKey, args.getRewardName(), args.getRewardAmount());
		}
		private void onVideoOpenFailed(IronSourceError args) {
			AdDebug.Log("[IronSrc onVideOpenFailed] '{0}', '{1}'", _showingVideoKey, args.ToString());
			if (_showingVideoKey == null) { return; }
			string key = _showingVideoKey;
			_showingVideoKey = null;
			handleVideoOpenFailed(key, args.ToString());
		}

		/// <summary>
		/// Showing is a separate state from loaded, but both count as ready in isAdReady.
		/// </summary>
		private enum kBannerStatus {
			idle,
			loading,
			loaded,
			failed,
			showing,
		}
		private enum kInterstitialStatus {
			idle,
			loading,
			loaded,
			failed,
			opening,
			closed,
		}
	}
}
