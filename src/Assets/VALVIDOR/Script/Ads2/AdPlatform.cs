/*
 * Builds a registry of ad network adapters from the configured settings, and defines the contract
 * each adapter implements for banners, interstitials and rewarded videos. Init walks the settings,
 * creates one adapter for each supported network, and stores it in the static Platforms table.
 * Subclasses report SDK callbacks through the protected onAd* and handle* methods, which raise the
 * matching public events; the load and availability ones also write a debug log. Event argument
 * objects are pooled on each adapter instance by ad type and key. Repeated events with the same
 * type and key therefore reuse one object, and its mutable fields are overwritten before each
 * raise.
 */
using BBGamelib;
using System;

namespace VALVIDOR.Ads2 {
    public abstract class AdPlatform {
        /// <summary>
        /// Static table shared across the program and filled by Init. Entries are keyed by each
        /// adapter's own platform property, not by the setting that produced it.
        /// </summary>
        public static utHash<kAdPlatform, AdPlatform> Platforms = new utHash<kAdPlatform, AdPlatform>();
        public static void Init()
        {
            // Each setting yields at most one adapter. A Mintegral setting, or any platform value
            // with no case here, leaves p null and is skipped below.
            foreach (var setting in AdPlatformSetting.Settings.Values) {
                AdPlatform p = null;
                switch (setting.platform) {
                case kAdPlatform.Admob:
                    p = new Admob(setting.appId); break;
                case kAdPlatform.IronSrc:
                    p = new IronSrc(setting.appId); break;
                case kAdPlatform.UnityAds:
                    p = new UnityAds(setting.appId); break;
                case kAdPlatform.Facebook:
                    // Unlike the other three networks, the Facebook adapter is built without the
                    // setting's appId.
                    p = new FacebookAds(); break; 
                case kAdPlatform.Mintegral:
                    break;
                }

                if (p != null) {
                    // Keying by the adapter's reported platform keeps the table consistent with
                    // the platform value stamped into that adapter's event args.
                    Platforms.Add(p.platform, p);
                }
            }
        }

        public abstract string appId { get; }
        /// <summary>
        /// Every event args object the helpers below create carries this value, so consumers can
        /// tell which network raised an event.
        /// </summary>
        public abstract kAdPlatform platform { get; }


        public abstract void setBannerPosition(kAdBannerPosition pos);
        public abstract bool showBanner(string key);
        public abstract void hideBanner();

        public abstract bool showInterstitial(string key);

        public abstract bool showVideo(string key);
        /// <summary>
        /// Ads are addressed by a string key plus an ad type; the same key is used to pool event
        /// args in the helpers below.
        /// </summary>
        public abstract bool loadAd(string key, kAdType type);
        public abstract bool isAdReady(string key, kAdType type);
        public abstract void resetAdRequest(kAdType type);

        #region Event & Handler

        /// <summary>
        /// Handlers receive pooled args objects. If a handler keeps a reference, it will see the
        /// fields change when the same type and key fire again, so copy any values that must
        /// persist.
        /// </summary>
        public event EventHandler<AdEventArgs> onAdLoadedHandler;

        public event EventHandler<AdFailedEventArgs> onAdLoadFailedHandler;
        public event EventHandler<AdAvailableChangedEventArgs> onAdAvailableChangedHandler;

        public event EventHandler<AdEventArgs> onInterstitialOpenHandler;
        public event EventHandler<AdFailedEventArgs> onInterstitialOpenFailedHandler;
        public event EventHandler<AdEventArgs> onInterstitialClosedHandler;

        public event EventHandler<AdEventArgs> onVideoOpenHandler;
        public event EventHandler<AdFailedEventArgs> onVideoOpenFailedHandler;
        public event EventHandler<AdEventArgs> onVideoClosedHandler;
        public event EventHandler<AdRewardedEventArgs> onVideoRewardedHandler;

        /// <summary>
        /// The loaded event fires first. Only when the caller flags a change does an availability
        /// event with available = true follow. For example, onAdLoaded(Video, "main", true) fires
        /// onAdLoadedHandler and then onAdAvailableChangedHandler, both for Video/"main".
        /// </summary>
        protected void onAdLoaded(kAdType type, string key, bool isAvailableChanged)
        {
            AdDebug.Log("[AdPlatform onAdLoaded] platform '{0}' type '{1}', key'{2}'", platform, type, key);
            if (onAdLoadedHandler != null) {
                onAdLoadedHandler(this, getAdEventArgs(type, key));
            }
            if (isAvailableChanged) {
                onAdAvailableChanged(type, key, true);
            }
        }

        /// <summary>
        /// Mirrors onAdLoaded: the failure event carries the error text, and any flagged
        /// availability change is reported as false.
        /// </summary>
        protected void onAdLoadFailed(kAdType type, string key, string error, bool isAvailableChanged)
        {
            AdDebug.Log("[AdPlatform onAdLoadFailed]  platform '{0}' type '{1}', key'{2}', error '{3}'", platform, type, key, error);
            if (onAdLoadFailedHandler != null) {
                onAdLoadFailedHandler(this, getFailedEventArgs(type, key, error));
            }
            if (isAvailableChanged) {
                onAdAvailableChanged(type, key, false);
            }
        }

        protected void onAdAvailableChanged(kAdType type, string key, bool available)
        {
            AdDebug.Log("[AdPlatform onAdAvailableChanged] platform '{0}' type '{1}', key'{2}', available '{3}'", platform, type, key, available);
            if (onAdAvailableChangedHandler != null) {
                onAdAvailableChangedHandler(this, getChangedEventArgs(type, key, available));
            }
        }

        /// <summary>
        /// The open, failed and closed helpers fix the ad type themselves and, unlike the load
        /// helpers, write no debug log.
        /// </summary>
        protected void handleInterstitialOpen(string key)
        {
            if (onInterstitialOpenHandler != null) {
                onInterstitialOpenHandler(this, getAdEventArgs(kAdType.Interstitial, key)); 
            }
        }

        protected void handleInterstitialOpenFailed(string key, string error)
        {
            if (onInterstitialOpenFailedHandler != null) {
                onInterstitialOpenFailedHandler(this, getFailedEventArgs(kAdType.Interstitial, key, error));
            }
        }

        protected void handleInterstitialClosed(string key)
        {
            if (onInterstitialClosedHandler != null) {
                onInterstitialClosedHandler(this,  getAdEventArgs(kAdType.Interstitial, key));
            }
        }

        protected void handleVideoOpen(string key)
        {
            if (onVideoOpenHandler != null) {
                onVideoOpenHandler(this, getAdEventArgs(kAdType.Video, key));
            }
        }

        protected void handleVideoOpenFailed(string key, string error)
        {
            if ( onVideoOpenFailedHandler != null) {
                onVideoOpenFailedHandler(this, getFailedEventArgs(kAdType.Video, key, error));
            }
        }

        protected void handleVideoClosed(string key)
        {
            if (onVideoClosedHandler != null) {
                onVideoClosedHandler(this,  getAdEventArgs(kAdType.Video, key));
            }
        }

        /// <summary>
        /// Reward type and amount are passed through unchanged from the adapter to the rewarded
        /// args.
        /// </summary>
        protected void handleVideoRewarded(string key, string rwType, double rwAmount)
        {           
            if (onVideoRewardedHandler != null) {
                onVideoRewardedHandler(this,  getVideoRewardedEventArgs(key, rwType, rwAmount));
            }
        }

        #region Events Helper
        /// <summary>
        /// There is one cache per ad type and args class, plus one for rewards. They are instance
        /// fields, so each adapter pools its own objects and never shares them with another
        /// platform.
        /// </summary>
        utHash<string, AdEventArgs> _bannerEventArgsCaches = new utHash<string, AdEventArgs>();
        utHash<string, AdFailedEventArgs> _bannerFailedEventArgsCaches = new utHash<string, AdFailedEventArgs>();
        utHash<string, AdAvailableChangedEventArgs> _bannerChangedEventArgsCaches = new utHash<string, AdAvailableChangedEventArgs>();

        utHash<string, AdEventArgs> _interstitialEventArgsCaches = new utHash<string, AdEventArgs>();
        utHash<string, AdFailedEventArgs> _interstitialFailedEventArgsCaches = new utHash<string, AdFailedEventArgs>();
        utHash<string, AdAvailableChangedEventArgs> _interstitialChangedEventArgsCaches = new utHash<string, AdAvailableChangedEventArgs>();

        utHash<string, AdEventArgs> _videoEventArgsCaches = new utHash<string, AdEventArgs>();
        utHash<string, AdFailedEventArgs> _videoFailedEventArgsCaches = new utHash<string, AdFailedEventArgs>();
        utHash<string, AdAvailableChangedEventArgs> _videoChangedEventArgsCaches = new utHash<string, AdAvailableChangedEventArgs>();


        utHash<string, AdRewardedEventArgs> _videoRewardedEventArgsCaches = new utHash<string, AdRewardedEventArgs>();
        /// <summary>
        /// Selects the cache by type, then creates and stores an args object on the first use of a
        /// key. A null from the indexer is treated as a miss.
        /// </summary>
        protected AdEventArgs getAdEventArgs(kAdType type, string key)
        {
            utHash<string, AdEventArgs> cache = null;
            switch (type) {
            case kAdType.Banner:
                cache = _bannerEventArgsCaches;break;
            case kAdType.Interstitial:
                cache = _interstitialEventArgsCaches;break;
            case kAdType.Video:
                cache = _videoEventArgsCaches;break;
            }

            AdEventArgs val = null;
            if (cache != null) {
                val = cache[key];
                if (val == null) {
                    val = new AdEventArgs(platform, type, key);
                    cache[key] = val;
                }                    
            }else{
                val = new AdEventArgs(platform, type, key);
            }
            return val;
        }

        protected AdFailedEventArgs getFailedEventArgs(kAdType type, string key, string msg)
        {
            utHash<string, AdFailedEventArgs> cache = null;
            switch (type) {
            case kAdType.Banner:
                cache = _bannerFailedEventArgsCaches;break;
            case kAdType.Interstitial:
                cache = _interstitialFailedEventArgsCaches;break;
            case kAdType.Video:
                cache = _videoFailedEventArgsCaches;break;
            }

            AdFailedEventArgs val = null;
            if (cache != null) {
                val = cache[key];
                if (val == null) {
                    val = new AdFailedEventArgs(platform, type, key, msg);
                    cache[key] = val;
                }
                // The message is overwritten on every call, including cache hits. A first
                // Video/"main" failure with "timeout" creates the entry; a later one with "no
                // fill" returns the same object, now holding "no fill".
                val.msg = msg;
            }else{
                val = new AdFailedEventArgs(platform, type, key, msg);
            }
            return val;
        }

        protected AdAvailableChangedEventArgs getChangedEventArgs(kAdType type, string key, bool available)
        {
            utHash<string, AdAvailableChangedEventArgs> cache = null;
            switch (type) {
            case kAdType.Banner:
                cache = _bannerChangedEventArgsCaches;break;
            case kAdType.Interstitial:
                cache = _interstitialChangedEventArgsCaches;break;
            case kAdType.Video:
                cache = _videoChangedEventArgsCaches;break;
            }

            AdAvailableChangedEventArgs val = null;
            if (cache != null) {
                val = cache[key];
                if (val == null) {
                    val = new AdAvailableChangedEventArgs(platform, type, key, available);
                    cache[key] = val;
                }
                // The flag is overwritten on every hit, so the object reflects only the latest
                // availability state for that type and key.
                val.available = available;
            }else{
                val = new AdAvailableChangedEventArgs(platform, type, key, available);
            }
            return val;
        }

        protected AdRewardedEventArgs getVideoRewardedEventArgs(string key, string rewardType, double rewardAmount)
        {
            // Rewards are always Video, so a single cache keyed by ad key is enough. Both payload
            // fields are rewritten on every call.
            var val = _videoRewardedEventArgsCaches[key];
            if (val == null) {
                val = new AdRewardedEventArgs(platform, kAdType.Video, key, rewardType, rewardAmount);
                _videoRewardedEventArgsCaches[key] = val;
            }
            val.rewardType = rewardType;
            val.rewardAmount = rewardAmount;
            return val;
        }

        #endregion

        #endregion
    }

    public class AdEventArgs : EventArgs
    {
        /// <summary>
        /// Identity fields are readonly, so a pooled instance always matches the type and key it is
        /// stored under; only the subclasses' payload fields change between raises.
        /// </summary>
        public readonly kAdPlatform platform;
        public readonly string key;
        public readonly kAdType type;
       
        public AdEventArgs(kAdPlatform platform, kAdType type, string key)
        {
            this.platform = platform;            
            this.key = key;
            this.type = type;
        }       
    }

    public class AdFailedEventArgs : AdEventArgs
    {
        /// <summary>
        /// Left writable so getFailedEventArgs can reuse the pooled instance with a new message.
        /// </summary>
        public string msg;
        public AdFailedEventArgs(kAdPlatform platform, kAdType type, string key, string msg) : base(platform, type, key)
        {
            this.msg = msg;
        }
    }


    public class AdAvailableChangedEventArgs : AdEventArgs
    {
        /// <summary>
        /// Writable for the same pooling reason; it holds the state from the most recent raise.
        /// </summary>
        public bool available;

        public AdAvailableChangedEventArgs(kAdPlatform platform, kAdType type, string key, bool available) : base(platform, type, key)
        {
            this.available = available;
        }
    }
   

    public class AdRewardedEventArgs : AdEventArgs
    {
        /// <summary>
        /// Both fields are rewritten by getVideoRewardedEventArgs on each reward, so the values
        /// belong to the latest reward event for that key.
        /// </summary>
        public string rewardType;
        public double rewardAmount;

        public AdRewardedEventArgs(kAdPlatform platform, kAdType type, string key,
                                   string rewardType, double amount): base(platform, type, key)
        {
            this.rewardType = rewardType;
            rewardAmount = amount;
        }
    }
}
