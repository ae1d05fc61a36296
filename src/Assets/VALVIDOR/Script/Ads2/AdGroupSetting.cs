/*
 * Parses the ad group table into the static Settings map, where each group pairs an ad type with
 * an ordered list of ad key ids. LoadSettings hands the text to fgCSVReader, which calls ParseCsv
 * once for each row. A key survives only if it already exists in AdKeySetting.Settings, so key
 * settings must be loaded first. Localize then replaces each group's type and keys with those of a
 * variant row whose id is the group id plus an underscore and a language suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AOT;
using BBGamelib;
using UnityEngine;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告分组设定
    /// </summary>
    public class AdGroupSetting
    {
        public readonly string id;

        /// <summary>
        /// The setters stay private so that only Localize, inside this class, can swap a group's
        /// type and keys after parsing.
        /// </summary>
        public kAdType type { get; private set; }
        public string[] adKeyIds { get; private set; }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="id">唯一标识</param>
        /// <param name="type">类型</param>
        /// <param name="adKeyIds">广告Key数组</param>
        public AdGroupSetting(string id, kAdType type, string[] adKeyIds)
        {
            this.id = id;
            this.type = type;
            this.adKeyIds = adKeyIds;
        }

        /// <summary>
        /// 广告组设定字典（广告组设定id，广告组设定）
        /// </summary>
        public static utHash<string, AdGroupSetting> Settings = new utHash<string, AdGroupSetting>();

        /// <summary>
        /// 加载设定
        /// </summary>
        /// <param name="csv">设定文本数据</param>
        public static void LoadSettings(string csv)
        {
            // Nothing clears Settings, so entries build up across calls; loading the same text
            // again adds no new ids and only warns about the repeated ones.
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
            if (line.Count < 4) return;

            //解析数据
            string id = line[0];
            // Column 1 is never read, and the columns from index 3 on are the ad key ids, which is
            // why a row needs at least four columns.
            string strType = line[2];

            //跳过空的Id
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(strType))
            {
                return;
            }

            //将字符串类型转换成枚举对应值
            kAdType type = kAdType.Unknown;
            try
            {
                // Matching ignores case, so a lower-case spelling of a member name is accepted.
                type = (kAdType)Enum.Parse(typeof(kAdType), strType, true);
            }
            catch (ArgumentException)
            {
                AdDebug.Warning("[AdGroupSetting ParseCsv] line {0}: {1} is not a member of the kAdType enumeration.", lineIndex, strType);
                return;
            }

            //---清除无效数据---
            //先删除前三项非广告key数据
            line.RemoveRange(0, 3);

            //清除空的子项
            line.RemoveAll((s) => { return string.IsNullOrEmpty(s.Trim()); });

            //清除 AdKeySetting 中不存在的 Key
            line.RemoveAll((s) => { return !AdKeySetting.Settings.ContainsKey(s); });

            //清除重复
            line = line.Distinct().ToList();

            //如果没有有效的 adKey，则退出
            if (line.Count == 0)
            {
                AdDebug.Log("[AdGroupSetting ParseCsv] line {0}: no valid ads.", lineIndex);
                return;
            }

            // Example: with k1 and k2 defined as key ids, the cells 'k1', ' ', 'k2', 'k1', 'kX'
            // reduce to [k1, k2]. The blank is dropped, kX is unknown and the repeated k1 goes.
            // Non-blank cells are not trimmed, so ' k1' survives only if that exact id exists.
            AdGroupSetting setting = new AdGroupSetting(id, type, line.ToArray());

            //加入设定列表
            if (!Settings.ContainsKey(id))
            {
                Settings.Add(id, setting);
            }
            else
            {
                // The first row with a given id wins, and later rows with that id are discarded.
                AdDebug.Warning("[AdGroupSetting ParseCsv] line {0}: id {1} is duplicated.", lineIndex, id);
            }
        }

        /// <summary>
        /// Call this after LoadSettings. Chinese gives the suffix zh, so group home looks up
        /// home_zh, while English falls to the default branch and gives home_English. When the
        /// variant exists, its type and its array reference replace the group's own, so both
        /// settings then share one array.
        /// </summary>
        public static void Localize(SystemLanguage lang)
        {
            //未知语言，不处理
            if(lang == SystemLanguage.Unknown) return;
            
            AdDebug.Log("[AdGroupSetting Localize] {0}", lang);
            
            //根据语言找到对应 key（广告分组是利用 key 区分语言，特例就是中文和台湾繁体使用不同的 key）
            string key = null;
            switch (lang)
            {
                case SystemLanguage.Chinese:
                    key = "zh";
                    break;
                case SystemLanguage.ChineseSimplified:
                    key = "zh";
                    break;
                case SystemLanguage.ChineseTraditional:
                    key = "tw";
                    break;
                case SystemLanguage.Russian:
                    key = "ru";
                    break;
                case SystemLanguage.Korean:
                    key = "ko";
                    break;
                case SystemLanguage.Japanese:
                    key = "jp";
                    break;
                default:
                    key = Enum.GetName(typeof(SystemLanguage), lang);
                    break;
            }

            //根据 key 替换对应的广告分组设定参数
            StringBuilder sb = new StringBuilder();
            // Variant rows are visited as well, and each one looks up its own id plus the suffix.
            foreach (var kv in Settings)
            {
                //原始设定id
                string oldId = kv.Key;
                AdGroupSetting oldSetting = kv.Value;
                
                //根据 key 拼接获得新的 id
                string newId = sb.Append(oldId).Append("_").Append(key).ToString();
                // A null result means no variant row was loaded, and the group keeps its parsed
                // values.
                AdGroupSetting newSetting = Settings[newId];
                if (newSetting != null)
                {
                    oldSetting.type = newSetting.type;
                    oldSetting.adKeyIds = newSetting.adKeyIds;
                }
                // The builder must be cleared here; without this, each new id would be appended to
                // the previous one.
                sb.Length = 0;
            }
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each key is followed by a comma, so keys a and b print as 'a,b,'.
            for (int i = 0; i < adKeyIds.Length; i++)
            {
                sb.Append(adKeyIds[i]);
                sb.Append(",");
            }
            return string.Format("[AdGroupSetting] id={0}, type={1}, adKeyIds={2}", id, type, sb);
        }
    }
}
