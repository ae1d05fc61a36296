/*
 * Parses the placement table into the static Settings map, linking each placement id to an enable
 * rate read as a float and to an ad group id. LoadSettings feeds the text through fgCSVReader to
 * ParseCsv, row by row, skipping the header. The group id is checked against
 * AdGroupSetting.Settings only to log a warning, so a placement whose group was dropped is still
 * stored.
 */
using System;
using System.Collections.Generic;
using AOT;
using BBGamelib;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告放置位设定
    /// </summary>
    public class AdPlacementSetting
    {
        public readonly string id;
        public readonly float enableRate;
        public readonly string groupId;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="id">广告放置位唯一标识</param>
        /// <param name="enableRate">每日刷新广告开启概率</param>
        /// <param name="groupId">广告组唯一标识</param>
        public AdPlacementSetting(string id, float enableRate, string groupId)
        {
            this.id = id;
            this.enableRate = enableRate;
            this.groupId = groupId;
        }

        public static utHash<string, AdPlacementSetting> Settings = new utHash<string, AdPlacementSetting>();

        /// <summary>
        /// 加载设定
        /// </summary>
        /// <param name="csv">设定文本数据</param>
        public static void LoadSettings(string csv)
        {
            fgCSVReader.LoadFromString(csv, ParseCsv);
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
            if (line.Count < 3) return;

            //解析数据
            string id = line[0];
            string strEnableRate = line[1];
            // Only the id must be non-empty; an empty group id or rate cell still yields an entry.
            string groupId = line[2];

            //跳过空的Id
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            //检查 groupId
            if (!AdGroupSetting.Settings.ContainsKey(groupId))
            {
                AdDebug.Warning("[AdPlacementSetting ParseCsv] line {0}: groupId {1} is invalid.", lineIndex, groupId);
                //允许分组没有有效的 key 存在
            }

            float enableRate = 0;
            // An empty or unparsable rate leaves enableRate at 0: for example, '0.25' gives 0.25
            // and 'abc' gives 0. Parsing follows the current culture's number format.
            float.TryParse(strEnableRate, out enableRate);

            //加入设定列表
            AdPlacementSetting setting = new AdPlacementSetting(id, enableRate, groupId);
            // Duplicate ids keep the first row, so entries also build up across repeated loads.
            if (!Settings.ContainsKey(id))
            {
                Settings.Add(id, setting);
            }
            else
            {
                AdDebug.Warning("[AdPlacementSetting ParseCsv] line {0}: id {1} is duplicated.", lineIndex, id);
            }
        }

        public override string ToString()
        {
            return string.Format("[AdPlacementSetting] id={0}, enableRate={1}, groupId={2}", id, enableRate, groupId);
        }
    }
}
