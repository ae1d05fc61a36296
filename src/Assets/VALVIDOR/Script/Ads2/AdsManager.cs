/*
 * Singleton MonoBehaviour that obtains the four ad configuration texts, builds the ad system from
 * them, and fronts per-placement show, load and event-subscription calls. loadFromCache reuses the
 * files saved by a server load when its marker is under 30 minutes old. loadFromServer downloads
 * all four files in parallel coroutines and falls back to Resources for each file, and
 * loadFromResources reads only the bundled copies. Each path leads to init, which parses the
 * tables in dependency order, starts the platform, group loader and placement layers, and sets
 * isLoaded. The platform file is stored encrypted and is decrypted before it is parsed.
 */
using System;
using System.Collections;
using BBGamelib;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告管理器
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// This key is handed to AdsUtils.DESDecrypt for the platform setting file on every load
        /// path; the other three files are used as plain text.
        /// </summary>
        public const string AdEncryptKey = "CHANGEME";
        
        private static AdsManager _Instance;
        /// <summary>
        /// Holds the first instance to wake and stays null until then.
        /// </summary>
        public static AdsManager Instance
        {
            get { return _Instance; }
        }
        
        /// <summary>
        /// Server requests and cache files use these full names, while Resources lookups drop the
        /// extension.
        /// </summary>
        private const string ad_platform_setting_file   = "ad_platform_setting.dat";
        private const string ad_key_setting_file        = "ad_key_setting.txt";
        private const string ad_group_setting_file      = "ad_group_setting.txt";
        private const string ad_placement_setting_file  = "ad_placement_setting.txt";

        /// <summary>
        /// Set in Awake and used as the prefix for every cache read and write, so load calls must
        /// come after Awake.
        /// </summary>
        private string _savePath;
        /// <summary>
        /// Whichever load path runs fills these four texts, and init parses whatever they hold.
        /// </summary>
        private string _adPlatformSettingTxt;
        private string _adKeySettingTxt;
        private string _adGroupSettingTxt;
        private string _adPlacementSettingTxt;
        private bool _isLoaded;
        /// <summary>
        /// Unknown makes AdGroupSetting.Localize a no-op, so groups keep their base rows unless
        /// setLanguage runs before init.
        /// </summary>
        private SystemLanguage _language = SystemLanguage.Unknown;

        public bool isLoaded { get { return _isLoaded; } }
        
        public void setLanguage(SystemLanguage lang)
        {
            // Takes effect only at the next init, because Localize runs there.
            _language = lang;
        }
        
        /// <summary>
        /// Returns true only when the marker is younger than 30 minutes and all four texts resolve.
        /// For example, a marker 10 minutes old passes, while one 45 minutes old returns false
        /// without reading any setting file.
        /// </summary>
        public bool loadFromCache()
        {
            string jsonTxt = FileUtils.ReadTextFileFromExternal(_savePath + "ads.dat");
            if (jsonTxt != null)
            {
                JSONNode json = JSONNode.Parse(jsonTxt);
                
                var cacheTime = DateTime.UtcNow - TimeSpan.FromDays(1);
                // On a failed parse, TryParse sets cacheTime to DateTime.MinValue rather than
                // keeping the one-day-old default, so the age check fails and an unreadable marker
                // means no cache.
                DateTime.TryParse(json["cacheTime"], out cacheTime);
                if ((DateTime.UtcNow - cacheTime).TotalMinutes < 30) //半个小时
                {
                    //导出的广告配置信息
                    string adPlatformSettingTxt = FileUtils.ReadTextFileFromExternal(_savePath + ad_platform_setting_file);
                    // Each file falls back to its bundled copy on its own, so the loaded set may
                    // mix downloaded and bundled texts.
                    if(adPlatformSettingTxt == null)
                        adPlatformSettingTxt = loadFromResources(ad_platform_setting_file);
                    // The file stays encrypted on disk, and only the decrypted text is kept in the
                    // field.
                    _adPlatformSettingTxt = AdsUtils.DESDecrypt(adPlatformSettingTxt, AdEncryptKey);

                    _adKeySettingTxt = FileUtils.ReadTextFileFromExternal(_savePath + ad_key_setting_file);
                    if(_adKeySettingTxt == null)
                        _adKeySettingTxt = loadFromResources(ad_key_setting_file);

                    _adGroupSettingTxt = FileUtils.ReadTextFileFromExternal(_savePath + ad_group_setting_file);
                    if(_adGroupSettingTxt == null)
                        _adGroupSettingTxt = loadFromResources(ad_group_setting_file);

                    _adPlacementSettingTxt = FileUtils.ReadTextFileFromExternal(_savePath + ad_placement_setting_file);
                    if(_adPlacementSettingTxt == null)
                        _adPlacementSettingTxt = loadFromResources(ad_placement_setting_file);

                    if (_adPlatformSettingTxt != null &&
                        _adKeySettingTxt != null &&
                        _adGroupSettingTxt != null &&
                        _adPlacementSettingTxt != null)
                    {
                        AdDebug.Log("[AdsManager loadCache] load settings from cache.");

                        // A false return leaves _isLoaded unchanged, although some text fields may
                        // already have been overwritten.
                        init();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the other paths, init runs here even when a file is missing, after an error has
        /// been logged for each missing one.
        /// </summary>
        public void loadFromResources()
        {
            //导出的广告配置信息
            _adPlatformSettingTxt = AdsUtils.DESDecrypt(loadFromResources(ad_platform_setting_file), AdEncryptKey);
            _adKeySettingTxt = loadFromResources(ad_key_setting_file);
            _adGroupSettingTxt = loadFromResources(ad_group_setting_file);
            _adPlacementSettingTxt = loadFromResources(ad_placement_setting_file);

            if (_adPlatformSettingTxt == null) AdDebug.Error("[AdsManager loadFromResources] '{0}' not found.", ad_platform_setting_file);
            if (_adKeySettingTxt == null) AdDebug.Error("[AdsManager loadFromResources] '{0}' not found.", ad_key_setting_file);
            if (_adGroupSettingTxt == null) AdDebug.Error("[AdsManager loadFromResources] '{0}' not found.", ad_group_setting_file);
            if (_adPlacementSettingTxt == null) AdDebug.Error("[AdsManager loadFromResources] '{0}' not found.", ad_placement_setting_file);

            init();
        }

        private string loadFromResources(string file)
        {
            string path = "Ads/ios/";
            path = "Ads/android/";

            // Maps a setting file name to its Resources path without the extension, so
            // ad_key_setting.txt becomes Ads/android/ad_key_setting.
            return FileUtils.ReadTextFileFromResources(path + System.IO.Path.GetFileNameWithoutExtension(file));
        }

        public void loadFromServer(string serverUrl, UnityAction<int> onLoadedPercent, UnityAction<string> onError)
        {
            // While a load is still in progress _isLoaded is false, so a second call starts
            // another four downloads.
            if (!_isLoaded)
            {
                //提示是缓存数据
                JSONClass json = new JSONClass();
                json["cacheTime"] = DateTime.UtcNow.ToString();
                // The marker holding the current UTC time is written before any download starts,
                // and any failed download deletes it. loadFromCache therefore reuses files only
                // after a run in which all four requests succeeded.
                FileUtils.WriteToFile(_savePath + "ads.dat", json.ToString());
                
                // The four requests run concurrently and may finish in any order. serverUrl is
                // joined directly to each file name, so it must end with its path separator.
                StartCoroutine(loadAsyn(serverUrl, ad_platform_setting_file, onLoadedPercent, onError));
                StartCoroutine(loadAsyn(serverUrl, ad_key_setting_file, onLoadedPercent, onError));
                StartCoroutine(loadAsyn(serverUrl, ad_group_setting_file, onLoadedPercent, onError));
                StartCoroutine(loadAsyn(serverUrl, ad_placement_setting_file, onLoadedPercent, onError));
            }
        }

        /// <summary>
        /// Fetches one file and falls back to the bundled copy on failure. It then stores the text
        /// in the file's field and reports progress through onLoadedPercent. Both callbacks are
        /// invoked without null checks.
        /// </summary>
        private IEnumerator loadAsyn(string serverUrl, string file, UnityAction<int> onLoadedPercent, UnityAction<string> onError)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(serverUrl + file))
            {
                yield return www.SendWebRequest();

                //下载失败则加载本地内置的广告设定
                string content = null;
                // Any status other than 200 counts as a failure, so a 304 and a 404 both take the
                // fallback path.
                if (www.isNetworkError || www.responseCode != 200)
                {
                    string error = string.Format("Failed to load '{0}' from server, responseCode = {1}, error = {2}", file, www.responseCode, www.error);
                    // Reporting the error does not stop loading; the bundled copy is used next.
                    onError(error);
                    AdDebug.Warning("[AdsManager loadAsyn] {0}", error);

                    //加载本地内置数据
                    AdDebug.Log("[AdsManager loadAsyn] load '{0}' from local,.", file);
                    {
                        // Besides loading the bundled copy, the code deletes the marker file so
                        // that loadFromCache will not later treat this partial download as a valid
                        // cache.
                        content = loadFromResources(file);
                        if (content == null)
                        {
                            AdDebug.Error("[AdsManager loadAsyn] '{0}' not found.", file);
                        }
                        
                        //删除缓存标记
                        FileUtils.DeleteFile(_savePath + "ads.dat");
                    }
                }
                else
                {
                    AdDebug.Log("[AdsManager loadAsyn] load '{0}' from network.", file);
                    // The text is saved exactly as received, so the platform file is cached still
                    // encrypted and is decrypted each time it is read.
                    content = www.downloadHandler.text;

                    //保存缓存
                    FileUtils.WriteToFile(_savePath + file, content);
                }

                // file is always one of the four constants, so exactly one field is set; when the
                // fallback also finds nothing, that field gets the null content.
                switch (file)
                {
                    case ad_platform_setting_file:
                        _adPlatformSettingTxt = AdsUtils.DESDecrypt(content, AdEncryptKey);
                        break;
                    case ad_key_setting_file:
                        _adKeySettingTxt = content;
                        break;
                    case ad_group_setting_file:
                        _adGroupSettingTxt = content;
                        break;
                    case ad_placement_setting_file:
                        _adPlacementSettingTxt = content;
                        break;
                }

                // Progress counts the filled fields at 25 each: 75 after three files and 100 after
                // the fourth. If a file has neither a download nor a bundled copy, its field stays
                // null, so this path never reaches 100 and init does not run.
                int loadedPercent = 0;
                if (_adPlatformSettingTxt != null) loadedPercent += 25;
                if (_adKeySettingTxt != null) loadedPercent += 25;
                if (_adGroupSettingTxt != null) loadedPercent += 25;
                if (_adPlacementSettingTxt != null) loadedPercent += 25;
                //最后一个配置文件下载或加载后进行广告初始化
                if (loadedPercent >= 100)
                {
                    // The coroutine that completes the set waits briefly and then runs init.
                    yield return new WaitForSeconds(0.5f);

                    try
                    {
                        init();
                    }
                    catch (Exception e)
                    {
                        // An init failure is reported as text that includes the exception, and
                        // _isLoaded stays false; progress 100 is still reported afterwards.
                        onError(string.Format("Failed to init, erro={0}", e));
                        AdDebug.Error("[AdsManager loadAsyn] {0}", e);
                    }
                    
                    yield return new WaitForSeconds(0.1f);
                }
                // When the value is 100, it is reported after init has been attempted, so a
                // handler that sees 100 can check isLoaded.
                onLoadedPercent(loadedPercent);
            }
        }

        /// <summary>
        /// Order matters: platforms before keys and keys before groups, because each parser
        /// validates against the previous table, and groups are localized before placements read
        /// them. The runtime layers start only after all tables are parsed, and _isLoaded is set
        /// last, so a step that throws leaves it false.
        /// </summary>
        private void init()
        {
            AdPlatformSetting.LoadSettings(_adPlatformSettingTxt);
            AdKeySetting.LoadSettings(_adKeySettingTxt);
            AdGroupSetting.LoadSettings(_adGroupSettingTxt);
            AdGroupSetting.Localize(_language);
            AdPlacementSetting.LoadSettings(_adPlacementSettingTxt);

            AdPlatform.Init();
            AdGroupLoader.Init();
            AdPlacement.Init();

            _isLoaded = true;
        }

        public void showBanner(string placementId)
        {
            // An unknown id only logs a warning; otherwise the placement is activated and then
            // asked to show its banner.
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Warning("[AdsManager showBanner] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.activate();
            placement.showBanner();
        }

        public void hideBanner()
        {
            AdPlacement.HideBanner();
        }

        public void setBannerPosition(kAdBannerPosition pos)
        {
            AdPlacement.SetBannerPosition(pos);
        }

        /// <summary>
        /// Returns false for an unknown placement; otherwise it returns whatever the placement's
        /// showInterstitial reports.
        /// </summary>
        public bool showInterstitial(string placementId)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager showInterstitial] placemnt '{0}' wasn't found.", placementId);
                return false;
            }

            placement.activate();
            return placement.showInterstitial();
        }

        public void showVideo(string placementId)
        {
            // Same flow as showBanner, but an unknown id is logged at Log level rather than as a
            // warning.
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager showVideo] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.activate();
            placement.showVideo();
        }

        /// <summary>
        /// 加载广告组中全部广告
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        public void loadPlacement(string placementId)
        {
            // This is the one show-or-load entry point that checks _isLoaded, and activating the
            // placement is all it does.
            if (!_isLoaded)
            {
                AdDebug.Log("[AdsManager loadPlacement] AdsManager don't load.");
                return;
            }

            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager loadPlacement] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.activate();
        }

        /// <summary>
        /// 释放广告组中广告
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        public void stopPlacement(string placementId)
        {
            // An unknown id is ignored silently here, while the other lookups log it.
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement != null)
            {
                placement.deactivate();
            }
        }

        /// <summary>
        /// 当前的展示位的可用是否为可用状态。
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <returns>如果广告放置位可用则返回 true 。</returns>
        public bool isPlacementEnable(string placementId)
        {
            // Both queries return false before init or for an unknown id, rather than throwing.
            if (!_isLoaded)
                return false;

            AdPlacement placement = AdPlacement.Placements[placementId];
            return placement != null && placement.isEnable();
        }

        /// <summary>
        /// 当前的展示位的广告是否准备完毕。
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <returns>如果广告已经准备好可以进行展示则返回 true 。</returns>
        public bool isPlacementReady(string placementId)
        {
            if (!_isLoaded)
                return false;

            AdPlacement placement = AdPlacement.Placements[placementId];
            return placement != null && placement.isReady();
        }

        /// <summary>
        /// 订阅广告状态改变事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告状态改变事件处理器</param>
        public void subscribePlacementChangedEvent(string placementId, UnityAction<AdPlacementChangedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementChangedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            // Removing the handler before adding it stops repeated subscribe calls from
            // registering it twice; removing a handler that is not registered changes nothing.
            placement.onPlacementChangedHandler -= handler;
            placement.onPlacementChangedHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告状态改变事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告状态改变事件处理器</param>
        public void unsubscribePlacementChangedEvent(string placementId, UnityAction<AdPlacementChangedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementChangedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementChangedHandler -= handler;
        }

        /// <summary>
        /// 订阅插屏显示事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">插屏显示事件处理器</param>
        public void subscribePlacementInterstitialOpenEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementInterstitialOpenEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialOpenHandler -= handler;
            placement.onPlacementInterstitialOpenHandler += handler;
        }

        /// <summary>
        /// 取消订阅插屏显示事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">插屏显示事件处理器</param>
        public void unsubscribePlacementInterstitialOpenEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementInterstitialOpenEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialOpenHandler -= handler;
        }

        /// <summary>
        /// 订阅插屏关闭事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">插屏关闭事件处理器</param>
        public void subscribePlacementInterstitialClosedEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementInterstitialClosedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialClosedHandler -= handler;
            placement.onPlacementInterstitialClosedHandler += handler;
        }

        /// <summary>
        /// 取消订阅插屏关闭事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">插屏关闭事件处理器</param>
        public void unsubscribePlacementInterstitialClosedEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementInterstitialClosedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialClosedHandler -= handler;
        }

        /// <summary>
        /// 订阅广告插屏显示失败事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告插屏显示失败事件处理器</param>
        public void subscribePlacementInterstitialOpenFailedEvent(string placementId, UnityAction<AdPlacementFailedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementInterstitialOpenFailedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialOpenFailedHandler -= handler;
            placement.onPlacementInterstitialOpenFailedHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告插屏显示失败事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告插屏显示失败事件处理器</param>
        public void unsubscribePlacementInterstitialOpenFailedEvent(string placementId, UnityAction<AdPlacementFailedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementInterstitialOpenFailedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementInterstitialOpenFailedHandler -= handler;
        }

        /// <summary>
        /// 订阅广告视频开始播放事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告视频开始播放事件处理器</param>
        public void subscribePlacementVideoOpenEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementVideoOpenEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoOpenHandler -= handler;
            placement.onPlacementVideoOpenHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告视频开始播放事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告视频开始播放事件处理器</param>
        public void unsubscribePlacementVideoOpenEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementVideoOpenEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoOpenHandler -= handler;
        }

        /// <summary>
        /// 订阅广告视频关闭事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告视频关闭事件处理器</param>
        public void subscribePlacementVideoClosedEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementVideoClosedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoClosedHandler -= handler;
            placement.onPlacementVideoClosedHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告视频关闭事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>
        /// <param name="handler">广告视频关闭事件处理器</param>
        public void unsubscribePlacementVideoClosedEvent(string placementId, UnityAction<AdPlacementEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementVideoClosedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoClosedHandler -= handler;
        }

        /// <summary>
        /// 订阅广告视频开始播放失败事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>    
        /// <param name="handler">广告视频开始播放失败事件处理器</param>
        public void subscribePlacementVideoOpenFailedEvent(string placementId, UnityAction<AdPlacementFailedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementVideoOpenFailedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoOpenFailedHandler -= handler;
            placement.onPlacementVideoOpenFailedHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告视频开始播放失败事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>    
        /// <param name="handler">广告视频开始播放失败事件处理器</param>
        public void unsubscribePlacementVideoOpenFailedEvent(string placementId, UnityAction<AdPlacementFailedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementVideoOpenFailedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoOpenFailedHandler -= handler;
        }

        /// <summary>
        /// 订阅广告视频完成播放事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>    
        /// <param name="handler">广告视频完成播放事件处理器</param>
        public void subscribePlacementVideoRewardedEvent(string placementId, UnityAction<AdPlacementRewardedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager subscribePlacementVideoRewardedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoRewardedHandler -= handler;
            placement.onPlacementVideoRewardedHandler += handler;
        }

        /// <summary>
        /// 取消订阅广告视频完成播放事件
        /// </summary>
        /// <param name="placementId">广告放置位ID</param>    
        /// <param name="handler">广告视频完成播放事件处理器</param>
        public void unsubscribePlacementVideoRewardedEvent(string placementId, UnityAction<AdPlacementRewardedEventArgs> handler)
        {
            AdPlacement placement = AdPlacement.Placements[placementId];
            if (placement == null)
            {
                AdDebug.Log("[AdsManager unsubscribePlacementVideoRewardedEvent] placemnt '{0}' wasn't found.", placementId);
                return;
            }

            placement.onPlacementVideoRewardedHandler -= handler;
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Setup happens only in play mode, and outside it _savePath stays null.
            if (Application.isPlaying)
            {
                // A second manager, for example one placed in a newly loaded scene, destroys its
                // own GameObject and leaves the first instance in place.
                if (_Instance != null && _Instance != this)
                {
                    Destroy(gameObject);
                    return;
                }
                
                _Instance = this;

                // Keeps the manager and its download coroutines alive across scene loads.
                DontDestroyOnLoad(gameObject);

                // Cache files live in an Ads folder under persistentDataPath, which is created
                // here if it is missing so that cache writes have a folder.
                _savePath = Application.persistentDataPath + "/Ads/";
                if (!System.IO.Directory.Exists(_savePath))
                {
                    System.IO.Directory.CreateDirectory(_savePath);
                }
            }
        }
    }
}
