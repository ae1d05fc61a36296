/*
 * Parses the ad key table into the static Settings map, with one entry per row id giving an ad
 * platform, an ad type and the platform's own key string. LoadSettings passes the text to
 * fgCSVReader, which calls ParseCsv for each row after the header. Rows whose platform has no
 * entry in AdPlatformSetting.Settings are skipped, so the platform table must be loaded first.
 * AdGroupSetting in turn filters its key lists against this map.
 */
using System;
using System.Collections.Generic;
using AOT;
using BBGamelib;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告位置设定
    /// </summary>
    public class AdKeySetting
    {
        public readonly string id;
        public readonly kAdPlatform platform;
        public readonly kAdType type;
        public string key;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="id">广告位唯一标识</param>
        /// <param name="platform">广告平台</param>
        /// <param name="type">广告类型</param>
        /// <param name="key">广告位置唯一ID</param>
        public AdKeySetting(string id, kAdPlatform platform, kAdType type, string key)
        {
            this.id = id;
            this.platform = platform;
            this.type = type;
            this.key = key;
        }

        /// <summary>
        /// 广告设定字典（广告设定id，广告设定）
        /// </summary>
        public static utHash<string, AdKeySetting> Settings = new utHash<string, AdKeySetting>();

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="csv">.csv格式文本</param>
        public static void LoadSettings(string csv)
        {
            // Nothing clears Settings, so repeated loads keep the earlier entries and warn about
            // their ids.
            fgCSVReader.LoadFromString(csv, ParseCsv);

            foreach (var setting in Settings.Values)
            {
            }
        }

        /// <summary>
        /// 解析 csv 数据
        /// </summary>
        /// <param name="lineIndex">行号，基于0</param>
        /// <param name="line">一行数据</param>
        [MonoPInvokeCallback(typeof(fgCSVReader.ReadLineDelegate))]
        private static void ParseCsv(int lineIndex, List<string> line)
        {
            //不解析首行
            if (lineIndex == 0) return;

            //检查行正确性
            if (line.Count < 4) return;

            //解析数据
            string id = line[0];
            string strPlatform = line[1];
            string strType = line[2];
            // Columns after index 3 are ignored. All four cells must be non-empty, but they are
            // not trimmed, so a cell that holds only spaces passes this check.
            string adKey = line[3];

            //检查数据正确性
            if (string.IsNullOrEmpty(id) ||
                string.IsNullOrEmpty(strPlatform) ||
                string.IsNullOrEmpty(strType) ||
                string.IsNullOrEmpty(adKey))
            {
                return;
            }

            //将字符串类型转换成枚举对应值
            kAdPlatform platform = kAdPlatform.Unknown;
            try
            {
                // Platform names match case-insensitively.
                platform = (kAdPlatform)Enum.Parse(typeof(kAdPlatform), strPlatform, true);
            }
            catch (ArgumentException)
            {
                AdDebug.Warning("[AdKeySetting ParseCsv] line {0}: {1} is not a member of the kAdPlatform enumeration.", lineIndex, strPlatform);
                return;
            }

            //检查 Platform
            if (!AdPlatformSetting.Settings.ContainsKey(platform))
            {
                // A platform name that parses but has no row in the platform table is dropped
                // without a warning, unlike a parse failure.
                return;
            }

            //将字符串类型转换成枚举对应值
            kAdType type = kAdType.Unknown;
            try
            {
                // The type is parsed only after the platform has passed both checks, so a row with
                // two bad cells logs only the platform warning.
                type = (kAdType)Enum.Parse(typeof(kAdType), strType, true);
            }
            catch (ArgumentException)
            {
                AdDebug.Warning("[AdKeySetting ParseCsv] line {0}: '{1}' is not a member of the kAdType enumeration.", lineIndex, strType);
                return;
            }

            //加入设定列表
            AdKeySetting setting = new AdKeySetting(id, platform, type, adKey);
            // The first row for an id is kept, and a later duplicate is discarded after the
            // warning.
            if (!Settings.ContainsKey(id))
            {
                Settings.Add(id, setting);
            }
            else
            {
                AdDebug.Warning("[AdKeySetting ParseCsv] line {0}: id {1} is duplicated.", lineIndex, id);
            }
        }

        public override string ToString()
        {
            return string.Format("[AdKeySetting] id={0}, platform={1}, type={2}, key={3}", id, platform, type, key);
        }
    }
}
