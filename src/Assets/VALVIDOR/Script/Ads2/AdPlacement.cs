/*
 * Ties each configured ad placement to the ad group loader named in its setting, and shows a
 * banner, interstitial or rewarded video from whichever ad that loader currently has loaded. Init
 * builds one instance per placement setting into the static Placements table. activate resets and
 * loads the group and listens for its availability changes. Each show call subscribes this
 * placement to the chosen platform's open, fail and close events just before showing, and drops
 * them again on close or failure. Raw platform events are matched back to an ad id through findAd
 * and re-raised as placement events. Banner state is shared across every placement through one
 * static showing-ad id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BBGamelib;

namespace VALVIDOR.Ads2
{
    public class AdPlacement
    {
        /// <summary>
        /// Keyed by placement id and filled only by Init; HideBanner walks every entry to clear
        /// banner flags.
        /// </summary>
        public static utHash<string, AdPlacement> Placements = new utHash<string, AdPlacement>();
        /// <summary>
        /// Ad key id of the banner now on screen, shared by all placements, or null when none is
        /// shown; showBanner compares against it to avoid re-showing the same ad.
        /// </summary>
        static string _showingBannerAdId = null;

        /// <summary>
        /// Needs AdPlacementSetting.Settings and AdGroupLoader.Loaders filled first, because the
        /// constructor reads both; Placements is not cleared, so each call adds entries again.
        /// </summary>
        public static void Init() 
        {
            foreach (var id in AdPlacementSetting.Settings.Keys) {               
                Placements.Add(id, new AdPlacement(id));
            }
        }

        AdPlacementSetting _setting;
        AdGroupLoader _gLoader;
        /// <summary>
        /// Gates the banner refresh in onAdGroupAvailableChanged and the delayed reload in
        /// reloadAsyn; set by activate, cleared by deactivate.
        /// </summary>
        bool _isActivated = false;
        /// <summary>
        /// True once a banner was requested for this placement, even if no ad was ready then, so a
        /// later availability event can put it on screen.
        /// </summary>
        bool _isShowBanner;


        /// <summary>
        /// Every other method null-checks _gLoader, so with no loader the placement never loads or
        /// shows anything.
        /// </summary>
        public AdPlacement(string placementId)
        {
            _setting = AdPlacementSetting.Settings[placementId];
            _gLoader = AdGroupLoader.Loaders[setting.groupId];            
        }

        public AdPlacementSetting setting { 
            get{ return _setting; } 
        }

        /// <summary>
        /// Any nonzero enableRate counts as enabled; showInterstitial also uses the same rate as a
        /// show chance.
        /// </summary>
        public bool isEnable(){
            return FloatUtils.NEQ(setting.enableRate, 0);
        }

        /// <summary>
        /// Runs only once until deactivate; the loader is reset before load so the group starts
        /// from a clean state.
        /// </summary>
        public void activate() 
        {
            AdDebug.Log("[AdPlacement activate] id '{0}', isActived '{1}'", _setting.id, _isActivated);
            if (!_isActivated) {                
                if (_gLoader != null) {
                    _gLoader.reset();
                }
                _isActivated = true;
                load();
            }
        }

        /// <summary>
        /// A disabled placement or one with no loader returns before subscribing, so it never
        /// receives availability events.
        /// </summary>
        void load()
        {
            if (_gLoader == null) {
                AdDebug.Log("[AdPlacement load] '{0}' has no group.", _setting.id);
                return;
            }

            if(!isEnable()){
                AdDebug.Log("[AdPlacement load] '{0}' is disabled.", _setting.id);
                return;
            }

            AdDebug.Log("[AdPlacement load] '{0}'", setting.id);
            // Removing before adding keeps exactly one subscription of this handler however many
            // times load runs.
            _gLoader.onAdGroupChangedHandler -= onAdGroupAvailableChanged;
            _gLoader.onAdGroupChangedHandler += onAdGroupAvailableChanged;
            _gLoader.load();
        }

        /// <summary>
        /// True only when the placement is enabled, has a loader, and that loader holds a loaded
        /// ad.
        /// </summary>
        public bool isReady() 
        {
            if(_gLoader == null){
                return false;
            }

            if(!isEnable()){
                return false;
            }

            return _gLoader.hasLoadedAd();
        }

        public AdKeySetting getLoadedAd()
        {
            if (!isReady()) {
                return null;
            }
            return _gLoader.getLoadedAd();
        }

        /// <summary>
        /// Stops availability events and clears the banner request so later events no longer show a
        /// banner; a banner already on screen stays until HideBanner.
        /// </summary>
        public void deactivate() 
        {
            AdDebug.Log("[AdPlacement deactivate] '{0}'", _setting.id);
            _isActivated = false;
            if (_gLoader != null) {
                _gLoader.onAdGroupChangedHandler -= onAdGroupAvailableChanged;                
                if (_gLoader.setting.type == kAdType.Banner) {
                    _isShowBanner = false;
                }
            }
        }

        /// <summary>
        /// A disabled placement hides every banner, not only its own, because HideBanner acts on
        /// all placements and platforms.
        /// </summary>
        public void showBanner() 
        {            
            if(!isEnable()){
                AdDebug.Log("[AdPlacement showBanner] '{0}' is disable.", _setting.id);
                HideBanner();
                return;
            }

            if (_gLoader == null) {
                AdDebug.Log("[AdPlacement showBanner] '{0}' has no group.", _setting.id);
                return;
            }
            if(_gLoader.setting.type != kAdType.Banner){
                AdDebug.Log("[AdPlacement showBanner] '{0}' is not a banner.", _setting.id);
                return;
            }
            // Set before the ready check so that, if no ad is loaded yet,
            // onAdGroupAvailableChanged will call showBanner again once one arrives.
            _isShowBanner = true;
            var adKey = _gLoader.getLoadedAd();
            if(adKey == null){
                AdDebug.Log("[AdPlacement showBanner] '{0}' is not ready.", _setting.id);
                return;
            }
            // If the loaded ad is already the one on screen the call does nothing, which keeps
            // repeated availability events from redrawing it.
            if(adKey.id == _showingBannerAdId){
                AdDebug.Log("[AdPlacement showBanner] '{0}' has been already showing ad '{1}.", _setting.id, adKey.id);
                return;
            }
            AdDebug.Log("[AdPlacement showBanner] '{0}', ad '{1}'.", _setting.id, adKey.id);
            // HideBanner clears _isShowBanner on every banner placement, this one included, so it
            // is set again after the platform call.
            HideBanner();
            AdPlatform.Platforms[adKey.platform].showBanner(adKey.key);
            _isShowBanner = true;
            _showingBannerAdId = adKey.id;
        }

        /// <summary>
        /// Static and global: clears the banner request flag on each banner placement, forgets the
        /// showing ad id, and asks every platform to hide its banner.
        /// </summary>
        public static void HideBanner()
        {
            AdDebug.Log("[AdPlacement HideBanner]");
            foreach(var placement in Placements.Values){
                if(placement._gLoader != null && placement._gLoader.setting.type == kAdType.Banner){
                    placement._isShowBanner = false;
                }
            }
            _showingBannerAdId = null;
            foreach (var p in AdPlatform.Platforms.Values) {                
                p.hideBanner();
            }
        }

        /// <summary>
        /// Sent to every platform, not only the one showing a banner.
        /// </summary>
        public static void SetBannerPosition(kAdBannerPosition pos)
        {
            foreach (var p in AdPlatform.Platforms.Values) {                
                p.setBannerPosition(pos);
            }
        }

        /// <summary>
        /// Returns true only when the platform was asked to show an ad; false covers disabled,
        /// wrong type, nothing loaded and a failed roll.
        /// </summary>
        public bool showInterstitial() 
        {
            if(!isEnable()){
                AdDebug.Log("[AdPlacement showInterstitial] '{0}' is disable.", _setting.id);
                return false;
            }

            if (_gLoader == null) {
                AdDebug.Log("[AdPlacement showInterstitial] '{0}' has no group.", _setting.id);
                return false;
            }
            if(_gLoader.setting.type != kAdType.Interstitial){
                AdDebug.Log("[AdPlacement showInterstitial] '{0}' is not a interstitial.", _setting.id);
                return false;
            }
            AdDebug.Log("[AdPlacement showInterstitial] '{0}'.", _setting.id);
            var adKey = _gLoader.getLoadedAd();
            if(adKey == null){
                AdDebug.Log("[AdPlacement showInterstitial] '{0}' is not ready.", _setting.id);
                // A placement that was never activated, or was deactivated, starts loading here so
                // a later call can succeed; this attempt still returns false.
                if(!_isActivated){
                    _gLoader.reset();
                    activate();
                }
                return false;
            }

            // Random.Range on ints excludes the upper bound, so rate is 0 to 99. With enableRate
            // 0.3 the limit is 30 and rolls 0 to 30 pass, 31 of 100 values; with enableRate 1 the
            // limit is 100 and every roll passes.
            var rate = Random.Range(0, 100);
            if (rate > _setting.enableRate * 100) {
                AdDebug.Log("[AdPlacement showInterstitial] '{0}' rolls '{1}' > '{2}'.", _setting.id, rate, _setting.enableRate * 100);
                return false;
            }

            var p = AdPlatform.Platforms[adKey.platform];
            // Remove-then-add keeps a single subscription across repeated shows;
            // onInterstitialClosed and onInterstitialOpenFailed remove all three again.
            p.onInterstitialOpenHandler -= onInterstitialOpen;
            p.onInterstitialOpenHandler += onInterstitialOpen;
            p.onInterstitialOpenFailedHandler -= onInterstitialOpenFailed;
            p.onInterstitialOpenFailedHandler += onInterstitialOpenFailed;
            p.onInterstitialClosedHandler -= onInterstitialClosed;
            p.onInterstitialClosedHandler += onInterstitialClosed;

            p.showInterstitial(adKey.key);
            return true;
        }

        /// <summary>
        /// Unlike showInterstitial there is no chance roll and no return value; the caller learns
        /// the outcome only through the placement video events.
        /// </summary>
        public void showVideo() {
            if(!isEnable()){
                return;
            }
            if (_gLoader == null) {
                AdDebug.Log("[AdPlacement showVideo] '{0}' has no group.", _setting.id);
                return;
            }
            if(_gLoader.setting.type != kAdType.Video){
                AdDebug.Log("[AdPlacement showVideo] '{0}' is not a video.", _setting.id);
                return;
            }
            AdDebug.Log("[AdPlacement showVideo] '{0}'.", _setting.id);
            var adKey = _gLoader.getLoadedAd();
            if(adKey == null){
                AdDebug.Log("[AdPlacement showVideo] '{0}' is not ready.", _setting.id);
                if(!_isActivated){
                    _gLoader.reset();
                    activate();
                }
                return;
            }

            var p = AdPlatform.Platforms[adKey.platform];
            // All four handlers are removed again in onVideoClosed and onVideoOpenFailed, not in
            // onVideoRewarded, so a reward that arrives before the close is still delivered.
            p.onVideoOpenHandler -= onVideoOpen;
            p.onVideoOpenHandler += onVideoOpen;
            p.onVideoOpenFailedHandler -= onVideoOpenFailed;
            p.onVideoOpenFailedHandler += onVideoOpenFailed;
            p.onVideoClosedHandler -= onVideoClosed;
            p.onVideoClosedHandler += onVideoClosed;
            p.onVideoRewardedHandler -= onVideoRewarded;
            p.onVideoRewardedHandler += onVideoRewarded;

            p.showVideo(adKey.key);
            return;
        }

        #region Event Handler

        /// <summary>
        /// Placement-level events raised by the platform handlers below; their args come from
        /// per-ad caches and are reused between raises.
        /// </summary>
        public event UnityAction<AdPlacementChangedEventArgs> onPlacementChangedHandler;
        public event UnityAction<AdPlacementEventArgs> onPlacementInterstitialOpenHandler;
        public event UnityAction<AdPlacementEventArgs> onPlacementInterstitialClosedHandler;
        public event UnityAction<AdPlacementFailedEventArgs> onPlacementInterstitialOpenFailedHandler;
        public event UnityAction<AdPlacementEventArgs> onPlacementVideoOpenHandler;
        public event UnityAction<AdPlacementEventArgs> onPlacementVideoClosedHandler;
        public event UnityAction<AdPlacementFailedEventArgs> onPlacementVideoOpenFailedHandler;
        public event UnityAction<AdPlacementRewardedEventArgs> onPlacementVideoRewardedHandler;

        /// <summary>
        /// Runs for every availability change in the group once load has subscribed; the banner
        /// branch acts only while activated and a banner was requested.
        /// </summary>
        void onAdGroupAvailableChanged(object sender, AdAvaliableChangedEventArgs e)
        {
            var gLoader = (AdGroupLoader)sender;
            AdDebug.Log("[AdPlacement onAdGroupAvailableChanged] placement '{0}', group '{1}', available '{2}'.",
                                setting.id, gLoader.setting.id, e.available);
            if (gLoader.setting.type == kAdType.Banner && _isActivated && _isShowBanner) {
                // A newly available ad goes through showBanner, which does nothing if that same ad
                // is already on screen.
                if (e.available) {
                    showBanner();
                }else if(_showingBannerAdId == e.adId){
                    _showingBannerAdId = null;
                    showBanner();
                }
            }

            // Subscribers are told about every change, banner or not, with the ad id and its new
            // availability.
            if (onPlacementChangedHandler != null) {               
                onPlacementChangedHandler(getAdPlacementChangedEventArgs(e.adId, e.available));
            }
        }

        /// <summary>
        /// Runs the wait on the AdsManager instance because this class is not a MonoBehaviour and
        /// cannot start coroutines itself.
        /// </summary>
        void reload()
        {
            AdDebug.Log("[AdPlacement reload]");
            AdsManager.Instance.StartCoroutine(reloadAsyn());
        }

        /// <summary>
        /// Waits three seconds and reloads only if still activated, so a deactivate during the wait
        /// cancels the reload.
        /// </summary>
        IEnumerator reloadAsyn()
        {
            yield return new WaitForSeconds(3f);
            if (_isActivated) {
                AdDebug.Log("[AdPlacement reloadAsyn]");
                load();
            }
        }

        /// <summary>
        /// Does not unsubscribe, since the close or fail event still has to reach this placement;
        /// events whose key is not in this group are dropped without raising.
        /// </summary>
        void onInterstitialOpen(object sender, AdEventArgs e)
        {
            if (onPlacementInterstitialOpenHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    AdDebug.Log("[AdPlacement onInterstitialOpen] placement '{0}', ad '{1}'", setting.id, adId);
                    onPlacementInterstitialOpenHandler(getAdPlacementEventArgs(adId));
                }
            } else {
                AdDebug.Log("[AdPlacement onInterstitialOpen] no handler");
            }
        }

        /// <summary>
        /// Unsubscribes from the platform named in the event after notifying, ending the
        /// subscription made in showInterstitial.
        /// </summary>
        void onInterstitialClosed(object sender, AdEventArgs e)
        {
            if (onPlacementInterstitialClosedHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    AdDebug.Log("[AdPlacement onInterstitialClosed] placement '{0}', ad '{1}'", setting.id, adId);
                    onPlacementInterstitialClosedHandler(getAdPlacementEventArgs(adId));
                }
            } else {
                AdDebug.Log("[AdPlacement onInterstitialClosed] no handler");
            }

            var p = AdPlatform.Platforms[e.platform];
            p.onInterstitialOpenHandler -= onInterstitialOpen;
            p.onInterstitialOpenFailedHandler -= onInterstitialOpenFailed;
            p.onInterstitialClosedHandler -= onInterstitialClosed;
        }

        /// <summary>
        /// A failed open ends the show as well, so the same three handlers are removed here too.
        /// </summary>
        void onInterstitialOpenFailed(object sender, AdFailedEventArgs e)
        {
            if (onPlacementInterstitialOpenFailedHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    AdDebug.Log("[AdPlacement onPlacementInterstitialOpenFailedHandler] placement '{0}', ad '{1}'", setting.id, adId);
                    onPlacementInterstitialOpenFailedHandler(getAdPlacementFailedEventArgs(adId, e.msg));
                }
            } else {
                AdDebug.Log("[AdPlacement onInterstitialOpenFailed] no handler");
            }

            var p = AdPlatform.Platforms[e.platform];
            p.onInterstitialOpenHandler -= onInterstitialOpen;
            p.onInterstitialOpenFailedHandler -= onInterstitialOpenFailed;
            p.onInterstitialClosedHandler -= onInterstitialClosed;
        }

        /// <summary>
        /// Like onInterstitialOpen, handlers stay attached until the video closes or fails to open.
        /// </summary>
        void onVideoOpen(object sender, AdEventArgs e)
        {
            if (onPlacementVideoOpenHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    AdDebug.Log("[AdPlacement onVideoOpen] placement '{0}', ad '{1}'", setting.id, adId);
                    onPlacementVideoOpenHandler(getAdPlacementEventArgs(adId));
                }
            }
        }

        /// <summary>
        /// Removes all four video handlers, including the rewarded one, so the next showVideo
        /// starts with none attached.
        /// </summary>
        void onVideoClosed(object sender, AdEventArgs e)
        {
            AdDebug.Log("[AdPlacement onVideoClosed] placement '{0}',  platform '{1}', key '{2}', type '{3}'",
                    setting.id, e.platform, e.key, e.type);
            if (onPlacementVideoClosedHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    AdDebug.Log("[AdPlacement onVideoClosed] placement '{0}', ad '{1}'", setting.id, adId);
                    onPlacementVideoClosedHandler(getAdPlacementEventArgs(adId));
                }
            }

            var p = AdPlatform.Platforms[e.platform];
            p.onVideoOpenHandler -= onVideoOpen;
            p.onVideoOpenFailedHandler -= onVideoOpenFailed;
            p.onVideoClosedHandler -= onVideoClosed;
            p.onVideoRewardedHandler-= onVideoRewarded;
        }

        /// <summary>
        /// Ends the show the same way onVideoClosed does, after passing the platform message on.
        /// </summary>
        void onVideoOpenFailed(object sender, AdFailedEventArgs e)
        {
            AdDebug.Log("[AdPlacement onVideoOpenFailed] placement '{0}', platform '{1}', key '{2}', type '{3}', handler '{4}'",
                    setting.id, e.platform, e.key, e.type, onPlacementVideoOpenFailedHandler);
            if (onPlacementVideoOpenFailedHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    onPlacementVideoOpenFailedHandler(getAdPlacementFailedEventArgs(adId, e.msg));
                }
            }

            var p = AdPlatform.Platforms[e.platform];
            p.onVideoOpenHandler -= onVideoOpen;
            p.onVideoOpenFailedHandler -= onVideoOpenFailed;
            p.onVideoClosedHandler -= onVideoClosed;
            p.onVideoRewardedHandler-= onVideoRewarded;
        }

        /// <summary>
        /// Leaves handlers attached; onVideoClosed removes them afterwards.
        /// </summary>
        void onVideoRewarded(object sender, AdRewardedEventArgs e)
        {
            AdDebug.Log("[AdPlacement onVideoRewarded] placement '{0}', platform '{1}', key '{2}', type '{3}', handler '{4}'",
                    setting.id, e.platform, e.key, e.type, onPlacementVideoRewardedHandler);
            if (onPlacementVideoRewardedHandler != null) {
                var adId = findAd(e.platform, e.key, e.type);
                if (adId != null) {
                    onPlacementVideoRewardedHandler(getAdPlacementRewardedEventArgs(adId, e.rewardType, e.rewardAmount));
                }
            }
        }
        #endregion

        #region Event Helper
        /// <summary>
        /// One args object per ad id and event kind, created on first use and reused later; the
        /// indexer returning null for a missing id is what triggers creation.
        /// </summary>
        utHash<string, AdPlacementEventArgs> _adPlacementEventArgsCaches = new utHash<string, AdPlacementEventArgs>();
        utHash<string, AdPlacementFailedEventArgs> _adPlacementFailedEventArgsCaches = new utHash<string, AdPlacementFailedEventArgs>();
        utHash<string, AdPlacementChangedEventArgs> _adPlacementChangedEventArgsCaches = new utHash<string, AdPlacementChangedEventArgs>();
        utHash<string, AdPlacementRewardedEventArgs> _adPlacementRewardedEventArgsCaches = new utHash<string, AdPlacementRewardedEventArgs>();

        /// <summary>
        /// The ids in this type are readonly and fixed per ad, so returning the cached object
        /// unchanged is enough.
        /// </summary>
        AdPlacementEventArgs getAdPlacementEventArgs(string adId)
        {           
            var val = _adPlacementEventArgsCaches[adId];
            if (val == null) {
                val = new AdPlacementEventArgs(_setting.id, adId);
                _adPlacementEventArgsCaches[adId] = val;
            }           
            return val;
        }

        /// <summary>
        /// The message is written on every call, so a subscriber that keeps the object sees the
        /// latest failure message, not the one it was given.
        /// </summary>
        AdPlacementFailedEventArgs getAdPlacementFailedEventArgs(string adId, string msg)
        {
            var val = _adPlacementFailedEventArgsCaches[adId];
            if (val == null) {
                val = new AdPlacementFailedEventArgs(_setting.id, adId, msg);
                _adPlacementFailedEventArgsCaches[adId] = val;
            }
            val.msg = msg;
            return val;
        }

        /// <summary>
        /// available is overwritten on each call, the same reuse rule as the failed args.
        /// </summary>
        AdPlacementChangedEventArgs getAdPlacementChangedEventArgs(string adId, bool available)
        {
            var val = _adPlacementChangedEventArgsCaches[adId];
            if (val == null) {
                val = new AdPlacementChangedEventArgs(_setting.id, adId, available);
                _adPlacementChangedEventArgsCaches[adId] = val;
            }
            val.available = available;
            return val;
        }

        /// <summary>
        /// Reward type and amount are refreshed on every raise because the cached object may hold
        /// the values from an earlier reward.
        /// </summary>
        AdPlacementRewardedEventArgs getAdPlacementRewardedEventArgs(string adId, string rewardType, double rewardAmount)
        {
            var val = _adPlacementRewardedEventArgsCaches[adId];
            if (val == null) {
                val = new AdPlacementRewardedEventArgs(_setting.id, adId, rewardType, rewardAmount);
                _adPlacementRewardedEventArgsCaches[adId] = val;
            }
            val.rewardType = rewardType;
            val.rewardAmount = rewardAmount;
            return val;
        }

        /// <summary>
        /// Linear search of the group's ad key ids for one matching platform, key and type; returns
        /// the first match, or null when there is no loader or no match.
        /// </summary>
        string findAd(kAdPlatform p, string key, kAdType type)
        {
            if (_gLoader == null) {
                return null;
            }
            for (int i = 0; i < _gLoader.setting.adKeyIds.Length; i++) {
                var adSetting = AdKeySetting.Settings[_gLoader.setting.adKeyIds[i]];
                if (adSetting.platform == p && adSetting.key == key && adSetting.type == type) {                    
                    return adSetting.id;
                }
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Base args for every placement event; placementId and adId are readonly because cached
    /// instances are shared between raises.
    /// </summary>
    public class AdPlacementEventArgs : System.EventArgs
    {
        public readonly string placementId;
        public readonly string adId;

        public AdPlacementEventArgs(string pId, string adId)
        {
            placementId = pId;
            this.adId = adId;
        }
    }

    public class AdPlacementFailedEventArgs : AdPlacementEventArgs
    {
        /// <summary>
        /// Left writable so getAdPlacementFailedEventArgs can update it on a cached instance.
        /// </summary>
        public string msg;

        public AdPlacementFailedEventArgs(string pId, string adId, string msg) : base(pId, adId)
        {
            this.msg = msg;
        }
    }

    public class AdPlacementChangedEventArgs : AdPlacementEventArgs
    {
        /// <summary>
        /// Writable so getAdPlacementChangedEventArgs can reuse one instance per ad id.
        /// </summary>
        public bool available;

        public AdPlacementChangedEventArgs(string pId, string adId, bool available) : base(pId, adId)
        {
            this.available = available;
        }
    }

    public class AdPlacementRewardedEventArgs : AdPlacementEventArgs
    {
        /// <summary>
        /// Both reward fields are writable for the same cache reuse in
        /// getAdPlacementRewardedEventArgs.
        /// </summary>
        public string rewardType;
        public double rewardAmount;

        public AdPlacementRewardedEventArgs(string pId, string adId, string rewardType, double rewardAmount) : base(pId, adId)
        {
            this.rewardType = rewardType;
            this.rewardAmount = rewardAmount;
        }
    }
}
