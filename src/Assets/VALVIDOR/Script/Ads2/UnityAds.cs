/*
 * Adapts Unity Ads to the AdPlatform contract, using the Advertisement API for banners and
 * Monetization placement content for interstitial and video ads. Unlike IronSrc, it keeps state
 * per key: each ad type has a tracking list, a set of keys last reported available, and a set of
 * keys with a pending 30-second timeout. The first loadAd starts a polling coroutine that waits
 * for Monetization to initialize. After that, once a second, it compares each tracked key's
 * readiness with the available set and reports only the changes. All show calls go through showAd,
 * which registers the key, records the showing key and maps show callbacks to the base-class
 * handle* notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BBGamelib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Monetization;
using UnityEngine.Advertisements;
using ShowResult = UnityEngine.Monetization.ShowResult;

namespace VALVIDOR.Ads2 {
	public class UnityAds : AdPlatform {
		private string _appId;
		/// <summary>
		/// Guards against starting the polling coroutine more than once.
		/// </summary>
		private bool _isStarted;
		private string _showingInterstitialKey;
		private string _showingVideoKey;

		/// <summary>
		/// Keys whose 30-second timeout is still pending; loopKeys removes a key when it sees a
		/// change, which cancels that key's timeout.
		/// </summary>
		private HashSet<string> _newBannerKeys = new HashSet<string>();
		private utList<string> _trackingBannerKeys = new utList<string>();
		/// <summary>
		/// Keys last reported as available, so loopKeys reports only transitions and not every
		/// poll.
		/// </summary>
		private HashSet<string> _availableBannerKeys = new HashSet<string>();
		private HashSet<string> _newInterstitialKeys = new HashSet<string>();
		private utList<string> _trackingInterstitialKeys = new utList<string>();
		private HashSet<string> _availableInterstitialKeys = new HashSet<string>();
		private HashSet<string> _newVideoKeys = new HashSet<string>();
		private utList<string> _trackingVideoKeys = new utList<string>();
		private HashSet<string> _availableVideoKeys = new HashSet<string>();

		public UnityAds(string appId) {
			_appId = appId;
			AdDebug.Log("[UnityAds Init] {0}, supported='{1}'", appId, Monetization.isSupported);

			if (Monetization.isSupported) {
				// Initialization runs only on supported platforms, with test mode off.
				Monetization.Initialize(appId, false);
			}
			setBannerPosition(kAdBannerPosition.top);
		}

		public override kAdPlatform platform {
			get { return kAdPlatform.UnityAds; }
		}
		public override string appId {
			get { return _appId; }
		}

		public override bool isAdReady(string key, kAdType type) {
			bool isReady = false;
			switch(type) {
				case kAdType.Banner:
					// Readiness is per key for every type. Banners use the Advertisement API, and
					// the other types use Monetization.
					isReady = Advertisement.IsReady(key);
					break;
				case kAdType.Interstitial:
					isReady = Monetization.IsReady(key);
					break;
				case kAdType.Video:
					isReady = Monetization.IsReady(key);
					break;

				default:
					break;
			}
			return isReady;
		}

		public override void resetAdRequest(kAdType type) {
			switch(type) {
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
		

		/// <summary>
		/// If the ad is not ready, a load is requested and false is returned. Banners are shown
		/// directly. Interstitials and videos need ShowAdPlacementContent, and the cast yields null
		/// when the placement is missing or holds another kind of content.
		/// </summary>
		private bool showAd(string key, kAdType type) {
			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[UnityAds showAd] empty key.");
				return false;
			}

			if (!isAdReady(key, type)) {
				AdDebug.Log("[UnityAds showAd] '{0}' is not ready.", key);
				loadAd(key, type);
				return false;
			}
			else if (type == kAdType.Banner) {
				AdDebug.Log("[UnityAds showAd] banner '{0}'.", key);
				if (!_trackingBannerKeys.DL_CONTAINS(key)) {
					_trackingBannerKeys.DL_APPEND(key);
				}
				Advertisement.Banner.Show(key);
			}
			else {
				ShowAdPlacementContent ad = Monetization.GetPlacementContent(key) as ShowAdPlacementContent;
				if (ad == null) {
					AdDebug.Log("[UnityAds showAd] '{0}' is not found on server.", key);
					return false;
				}
				AdDebug.Log("[UnityAds showAd] '{0}'.", key);
				if (type == kAdType.Interstitial) {
					if (!_trackingInterstitialKeys.DL_CONTAINS(key)) {
						_trackingInterstitialKeys.DL_APPEND(key);
					}
					// Each type has only one showing key, set before Show so the callbacks can
					// report against it. A second show before the first finishes overwrites it.
					_showingInterstitialKey = key;
					ShowAdCallbacks cb = new ShowAdCallbacks();
					cb.startCallback = onInterstitialOpen;
					cb.finishCallback = onInterstitialFinished;
					ad.Show(cb);
				}
				else if (type == kAdType.Video) {
					if (!_trackingVideoKeys.DL_CONTAINS(key)) {
						_trackingVideoKeys.DL_APPEND(key);
					}
					_showingVideoKey = key;
					ShowAdCallbacks cb = new ShowAdCallbacks();
					cb.startCallback = onVideoOpen;
					cb.finishCallback = onVideoFinished;
					ad.Show(cb);
				}
			}
			return true;
		}

		public override bool loadAd(string key, kAdType type) {
			// The polling coroutine starts on the first call, before the key is checked, so even a
			// call with an empty key starts it.
			if (!_isStarted) {
				_isStarted = true;
				AdsManager.Instance.StartCoroutine(update());
			}

			if (string.IsNullOrEmpty(key)) {
				AdDebug.Log("[UnityAds loadAd] empty key.");
				return false;
			}

			utList<string> trackingKeys = null;
			HashSet<string> newKeys = null;

			switch (type) {
				case kAdType.Banner:
					trackingKeys = _trackingBannerKeys;
					newKeys = _newBannerKeys;
					break;
				case kAdType.Interstitial:
					trackingKeys = _trackingInterstitialKeys;
					newKeys = _newInterstitialKeys;
					break;
				case kAdType.Video:
					trackingKeys = _trackingVideoKeys;
					newKeys = _newVideoKeys;
					break;
				default:
					break;
			}

			// The key is tracked even when it is already ready. Example: loadAd("x", Video) on a
			// ready placement returns false, and the next poll reports "x" available if it is not
			// yet in the available set.
			if (!trackingKeys.DL_CONTAINS(key)) {
				trackingKeys.DL_APPEND(key);
			}
			if (isAdReady(key, type)) {
				AdDebug.Log("[UnityAds loadAd] '{0}' is already loaded.", key);
				return false;
			}

			AdDebug.Log("[UnityAds loadAd] tracking '{0}'.", key);			
			// Unity Ads有可能永远Ready (load失败状态), 用timeout方式来设置为unready状态.
			if (!newKeys.Contains(key)) {
				newKeys.Add(key);
				AdsManager.Instance.StartCoroutine(adTimeoutAsyn(type, key, newKeys));
			}
			return true;
		}
		/// <summary>
		/// After 30 seconds, the key is reported unavailable unless loopKeys has already removed it
		/// from the set by seeing a readiness change.
		/// </summary>
		private IEnumerator adTimeoutAsyn(kAdType adType, string key, HashSet<string> newKeys) {
			yield return new WaitForSeconds(30);
			if (newKeys.Contains(key)) {
				newKeys.Remove(key);
				onAdAvailableChanged(adType, key, false);
			}
		}

		// 状态跟踪的协程.
		private IEnumerator update() {
			while (true) {
				// Polls once a second until Monetization is initialized. The loop below then runs
				// for as long as the coroutine lives.
				if (!Monetization.isInitialized) {
					yield return new WaitForSeconds(1);
				}
				else {
					AdDebug.Log("[UnityAds update] isInitialized");
					break;
				}
			}

			while (true) {
				loopKeys(kAdType.Banner, _trackingBannerKeys, _availableBannerKeys, _newBannerKeys);
				loopKeys(kAdType.Interstitial, _trackingInterstitialKeys, _availableInterstitialKeys, _newInterstitialKeys);
				loopKeys(kAdType.Video, _trackingVideoKeys, _availableVideoKeys, _newVideoKeys);
				yield return new WaitForSeconds(1);
			}
		}
		/// <summary>
		/// Example: a key that becomes ready and is not in the available set is added and reported
		/// true. When it later stops being ready, it is removed and reported false. Each transition
		/// also cancels that key's pending timeout.
		/// </summary>
		private void loopKeys(kAdType adType, utList<string> trackingKeys, HashSet<string> availableKeys, HashSet<string> newKeys) {
			for (utNode<string> node = trackingKeys.head; node != null; node = node.next) {
				string key = node.obj;
				if (isAdReady(key, adType)) {
					if (!availableKeys.Contains(key)) {
						newKeys.Remove(key);
						availableKeys.Add(key);
						onAdAvailableChanged(adType, key, true);
					}
				}
				else if (availableKeys.Contains(key)) {
					newKeys.Remove(key);
					availableKeys.Remove(key);
					onAdAvailableChanged(adType, key, false);
				}
			}
		}


		//
		// Banner
		//
		public override bool showBanner(string key) {
			return showAd(key, kAdType.Banner);
		}
		public override void hideBanner() {
			// Passing false hides the banner without destroying it.
			Advertisement.Banner.Hide(false);
		}
		public override void setBannerPosition(kAdBannerPosition pos) {
			BannerPosition unityPos = BannerPosition.TOP_CENTER;
			if (pos == kAdBannerPosition.bottom) {
				unityPos = BannerPosition.BOTTOM_CENTER;
			}
			Advertisement.Banner.SetPosition(unityPos);
		}


		//
		// Interstitial
		//
		public override bool showInterstitial(string key) {
			return showAd(key, kAdType.Interstitial);
		}

		//
		// Video
		//
		public override bool showVideo(string key) {
			return showAd(key, kAdType.Video);
		}

		//
		// Callbacks
		//
		private void onInterstitialOpen() {
			AdDebug.Log("[UnityAds onInterstitialOpen] '{0}'", _showingInterstitialKey);
			if (_showingInterstitialKey == null) { return; }
			handleInterstitialOpen(_showingInterstitialKey);
		}
		private void onInterstitialFinished(ShowResult finishState) {
			// Finished and Skipped both close an interstitial; neither gives a reward.
			switch (finishState) {
				case ShowResult.Failed:
					onInterstitialOpenFailed();
					break;
				case ShowResult.Finished:
					onInterstitialClosed();
					break;
				case ShowResult.Skipped:
					onInterstitialClosed();
					break;
			}
		}
		private void onInterstitialOpenFailed() {
			AdDebug.Log("[UnityAds onInterstitialOpenFailed] '{0}'", _showingInterstitialKey);
			if (_showingInterstitialKey == null) { return; }
			handleInterstitialOpenFailed(_showingInterstitialKey, string.Empty);
			_showingInterstitialKey = null;
		}
		private void onInterstitialClosed() {
			AdDebug.Log("[UnityAds onInterstitialClosed] '{0}'", _showingInterstitialKey);
			if (_showingInterstitialKey == null) { return; }
			handleInterstitialClosed(_showingInterstitialKey);
			_showingInterstitialKey = null;
		}

		private void onVideoOpen() {
			AdDebug.Log("[UnityAds onVideoOpen] '{0}'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			handleVideoOpen(_showingVideoKey);
		}
		private void onVideoFinished(ShowResult result) {
			switch (result) {
				case ShowResult.Failed:
					onVideoOpenFailed();
					break;
				case ShowResult.Finished:
					// The reward is reported before the close because onVideoClosed clears the
					// showing key that onVideoRewarded reads. A skipped video gets no reward.
					onVideoRewarded();
					onVideoClosed();
					break;
				case ShowResult.Skipped:
					onVideoClosed();
					break;
			}
		}
		private void onVideoClosed() {
			AdDebug.Log("[UnityAds onVideoClosed] '{0}'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			handleVideoClosed(_showingVideoKey);
			_showingVideoKey = null;
		}
		private void onVideoRewarded() {
			AdDebug.Log("[UnityAds onVideoRewarded]'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			// The Unity callbacks carry no reward details, so an empty name and an amount of 1 are
			// reported.
			handleVideoRewarded(_showingVideoKey, string.Empty, 1);
		}
		private void onVideoOpenFailed() {
			AdDebug.Log("[UnityAds onVideOpenFailed] '{0}'", _showingVideoKey);
			if (_showingVideoKey == null) { return; }
			handleVideoOpenFailed(_showingVideoKey, string.Empty);
			_showingVideoKey = null;
		}
	}
}
