/*
 * Parses the platform table into the static Settings map, keyed by the kAdPlatform value, with
 * each entry holding the app id for that platform. LoadSettings runs the text through fgCSVReader
 * to ParseCsv, which skips the header, rows with fewer than two columns and rows with an empty
 * cell. AdKeySetting uses this map to reject key rows for platforms not listed here, so this table
 * must be filled first.
 */
using System;
using System.Collections.Generic;
using AOT;
using BBGamelib;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告平台设定
    /// </summary>
    public class AdPlatformSetting
    {
        public readonly kAdPlatform platform;
        public readonly string appId;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="platform">平台标识符</param>
        /// <param name="appId">账号标识符</param>
        public AdPlatformSetting(kAdPlatform platform, string appId)
        {
            this.platform = platform;
            this.appId = appId;
        }

        public static utHash<kAdPlatform, AdPlatformSetting> Settings = new utHash<kAdPlatform, AdPlatformSetting>();

        /// <summary>
        /// 加载设定
        /// </summary>
        /// <param name="csv">设定文本数据</param>
        public static void LoadSettings(string csv)
        {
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
            if (lineIndex == 0) return; //Skip title

            //检查正确性
            if (line.Count < 2) return;

            //解析数据
            string strPlatform = line[0];
            string appId = line[1];

            //跳过空的或无效的数据
            if (string.IsNullOrEmpty(strPlatform) || string.IsNullOrEmpty(appId))
            {
                return;
            }

            kAdPlatform platform = kAdPlatform.Unknown;
            try
            {
                // The platform name matches case-insensitively; an unknown name logs a warning and
                // drops the row.
                platform = (kAdPlatform)Enum.Parse(typeof(kAdPlatform), strPlatform, true);
            }
            catch (ArgumentException)
            {
                AdDebug.Warning("[AdPlatformSetting ParseCsv] platform {0} is not support.", strPlatform);
                return;
            }

            //加入设定
            AdPlatformSetting setting = new AdPlatformSetting(platform, appId);
            // The key is the parsed enum, so two rows that spell the same platform in different
            // case map to the same key.
            Settings.Add(platform, setting);
        }

        public override string ToString()
        {
            return string.Format("[AdPlatformSetting] platform={0}, appId={1},", platform, appId);
        }
    }
}
