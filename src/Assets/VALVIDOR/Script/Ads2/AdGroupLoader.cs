using System;
using System.Collections.Generic;
using BBGamelib;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告组加载器
    /// One loader per ad group. load() asks the platforms for the group's ads one after another, in the group's order:
    /// the next ad is asked for when the current one has loaded, has failed, is already ready or cannot be asked for.
    /// A round ends after the last ad; the next load() (after reset() on activation) starts a new round,
    /// which asks again for the ads that failed. Shown ads are reloaded by the platforms themselves.
    /// The loader tells its listeners whenever an ad of the group becomes available or unavailable.
    /// </summary>
    public class AdGroupLoader
    {
        /// <summary>
        /// 广告组加载器字典（广告组设定id，加载器）
        /// </summary>
        public static utHash<string, AdGroupLoader> Loaders = new utHash<string, AdGroupLoader>();

        /// <summary>
        /// 为每个广告组创建加载器（在 AdPlatform.Init 之后）
        /// </summary>
        public static void Init()
        {
            foreach (var setting in AdGroupSetting.Settings.Values) {
                if (!Loaders.ContainsKey(setting.id)) {
                    Loaders.Add(setting.id, new AdGroupLoader(setting));
                }
            }
        }

        AdGroupSetting _setting;
        bool _isLoading = false;
        int _loadingIndex = -1;

        public AdGroupLoader(AdGroupSetting setting)
        {
            _setting = setting;
            foreach (var p in AdPlatform.Platforms.Values) {
                p.onAdLoadedHandler += onAdLoaded;
                p.onAdLoadFailedHandler += onAdLoadFailed;
                p.onAdAvailableChangedHandler += onAdAvailableChanged;
            }
        }

        public AdGroupSetting setting {
            get { return _setting; }
        }

        public event EventHandler<AdAvaliableChangedEventArgs> onAdGroupChangedHandler;

        /// <summary>
        /// 停止当前的加载，并重置组内广告平台的请求（如 IronSrc 同时只能有一个横幅）
        /// </summary>
        public void reset()
        {
            AdDebug.Log("[AdGroupLoader reset] '{0}'", _setting.id);
            _isLoading = false;
            _loadingIndex = -1;

            HashSet<kAdPlatform> resetPlatforms = new HashSet<kAdPlatform>();
            for (int i = 0; i < _setting.adKeyIds.Length; i++) {
                var ad = AdKeySetting.Settings[_setting.adKeyIds[i]];
                if (ad == null || resetPlatforms.Contains(ad.platform)) {
                    continue;
                }
                resetPlatforms.Add(ad.platform);
                var p = AdPlatform.Platforms[ad.platform];
                if (p != null) {
                    p.resetAdRequest(_setting.type);
                }
            }
        }

        /// <summary>
        /// 依次加载组内全部广告
        /// </summary>
        public void load()
        {
            if (_isLoading) {
                AdDebug.Log("[AdGroupLoader load] '{0}' is loading ad '{1}'.", _setting.id, _loadingIndex);
                return;
            }
            AdDebug.Log("[AdGroupLoader load] '{0}'", _setting.id);
            _isLoading = true;
            _loadingIndex = 0;
            loadNext();
        }

        public bool hasLoadedAd()
        {
            return getLoadedAd() != null;
        }

        /// <summary>
        /// 按组内顺序返回第一个准备好的广告，没有则返回 null
        /// </summary>
        public AdKeySetting getLoadedAd()
        {
            for (int i = 0; i < _setting.adKeyIds.Length; i++) {
                var ad = AdKeySetting.Settings[_setting.adKeyIds[i]];
                if (ad == null) {
                    continue;
                }
                var p = AdPlatform.Platforms[ad.platform];
                if (p != null && p.isAdReady(ad.key, ad.type)) {
                    return ad;
                }
            }
            return null;
        }

        void loadNext()
        {
            string[] ids = _setting.adKeyIds;
            while (_isLoading && _loadingIndex < ids.Length) {
                int index = _loadingIndex;
                var ad = AdKeySetting.Settings[ids[index]];
                var p = ad == null ? null : AdPlatform.Platforms[ad.platform];
                if (p == null) {
                    AdDebug.Log("[AdGroupLoader loadNext] group '{0}', ad '{1}' has no platform.", _setting.id, ids[index]);
                } else {
                    bool isRequested = p.loadAd(ad.key, ad.type);
                    if (_loadingIndex != index) {
                        // answered at once, the answer went on with the next ad.
                        return;
                    }
                    if (p.isAdReady(ad.key, ad.type)) {
                        AdDebug.Log("[AdGroupLoader loadNext] group '{0}', ad '{1}' is ready.", _setting.id, ad.id);
                    } else if (isRequested) {
                        AdDebug.Log("[AdGroupLoader loadNext] group '{0}', loading ad '{1}'.", _setting.id, ad.id);
                        return;
                    } else {
                        AdDebug.Log("[AdGroupLoader loadNext] group '{0}', ad '{1}' is not requested.", _setting.id, ad.id);
                    }
                }
                _loadingIndex++;
            }

            if (_isLoading) {
                AdDebug.Log("[AdGroupLoader loadNext] group '{0}' is done, hasLoadedAd '{1}'.", _setting.id, hasLoadedAd());
                _isLoading = false;
                _loadingIndex = -1;
            }
        }

        static bool isAd(AdKeySetting ad, AdEventArgs e)
        {
            return ad != null && ad.platform == e.platform && ad.type == e.type && ad.key == e.key;
        }

        // The ad being loaded has answered: go on with the next one.
        void onAnswered(AdEventArgs e, bool isLoaded)
        {
            if (!_isLoading || _loadingIndex < 0 || _loadingIndex >= _setting.adKeyIds.Length) {
                return;
            }
            var ad = AdKeySetting.Settings[_setting.adKeyIds[_loadingIndex]];
            if (!isAd(ad, e)) {
                return;
            }
            AdDebug.Log("[AdGroupLoader onAnswered] group '{0}', ad '{1}', loaded '{2}'.", _setting.id, ad.id, isLoaded);
            _loadingIndex++;
            loadNext();
        }

        void onAdLoaded(object sender, AdEventArgs e)
        {
            onAnswered(e, true);
        }

        void onAdLoadFailed(object sender, AdFailedEventArgs e)
        {
            onAnswered(e, false);
        }

        void onAdAvailableChanged(object sender, AdAvailableChangedEventArgs e)
        {
            string[] ids = _setting.adKeyIds;
            for (int i = 0; i < ids.Length; i++) {
                var ad = AdKeySetting.Settings[ids[i]];
                if (isAd(ad, e)) {
                    AdDebug.Log("[AdGroupLoader onAdAvailableChanged] group '{0}', ad '{1}', available '{2}'.", _setting.id, ad.id, e.available);
                    if (onAdGroupChangedHandler != null) {
                        onAdGroupChangedHandler(this, new AdAvaliableChangedEventArgs(ad.id, e.available));
                    }
                }
            }
            // Some platforms (IronSrc videos, UnityAds) answer a request only through availability changes.
            onAnswered(e, e.available);
        }
    }

    public class AdAvaliableChangedEventArgs : EventArgs
    {
        public readonly string adId;
        public bool available;

        public AdAvaliableChangedEventArgs(string adId, bool available)
        {
            this.adId = adId;
            this.available = available;
        }
    }
}
