using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using BBGamelib;

namespace valvidor.piggy.carrot.logic.data
{
	/** @brief 玩家存档 (save.json in Application.persistentDataPath)
	 
	 */
	public class Save
	{
		static readonly Save _Instance = new Save();

		public static Save Instance
		{
			get { return _Instance; }
		}

		public int energyNum;
		public DateTime energyTime;
		public bool isUnlimitedEnergy;
		public bool isSuperiorBundleSold;
		public bool hasPaidAction;
		public int leafNum;
		public int itemFireballNum;
		public int itemWoodNum;
		public int itemShieldNum;
		public int itemFrostNum;
		public DateTime lastLeafAdTime;
		public DateTime lastEnergyAdTime;
		public int lastPlayStage;
		public utHash<int, int> scores;
		public List<int> unlockStages;
		public List<string> tookStageBonuses;

		Save()
		{
			reset();
		}

		static string FilePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "save.json"); }
		}

		void reset()
		{
			energyNum = Config.EnergyMaxNum;
			energyTime = DateTime.UtcNow;
			isUnlimitedEnergy = false;
			isSuperiorBundleSold = false;
			hasPaidAction = false;
			leafNum = 0;
			itemFireballNum = 0;
			itemWoodNum = 0;
			itemShieldNum = 0;
			itemFrostNum = 0;
			lastLeafAdTime = DateTime.MinValue;
			lastEnergyAdTime = DateTime.MinValue;
			lastPlayStage = 0;
			scores = new utHash<int, int>();
			unlockStages = new List<int>();
			tookStageBonuses = new List<string>();
		}

		public void loadSave()
		{
			reset();

			string path = FilePath;
			string text = File.Exists(path) ? File.ReadAllText(path) : null;
			if (string.IsNullOrEmpty(text))
			{
				writeSave();
			}
			else
			{
				try
				{
					read(JsonNode.Parse(text).AsObject());
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("[Save loadSave] " + path + " is broken, starting anew: " + e.Message);
					reset();
				}
			}

			NSNotificationCenter.defaultCenter.removeObserver(this);
			NSNotificationCenter.defaultCenter.addObserver(this, onAppExit, AppDelegate.EVENT_APP_EXIT);
		}

		public void writeSave()
		{
			JsonObject data = new JsonObject();
			data["energyNum"] = energyNum;
			data["energyTime"] = energyTime.ToString("o", CultureInfo.InvariantCulture);
			data["isUnlimitedEnergy"] = isUnlimitedEnergy;
			data["isSuperiorBundleSold"] = isSuperiorBundleSold;
			data["hasPaidAction"] = hasPaidAction;
			data["leafNum"] = leafNum;
			data["itemFireballNum"] = itemFireballNum;
			data["itemWoodNum"] = itemWoodNum;
			data["itemShieldNum"] = itemShieldNum;
			data["itemFrostNum"] = itemFrostNum;
			data["lastLeafAdTime"] = lastLeafAdTime.ToString("o", CultureInfo.InvariantCulture);
			data["lastEnergyAdTime"] = lastEnergyAdTime.ToString("o", CultureInfo.InvariantCulture);
			data["lastPlayStage"] = lastPlayStage;

			JsonObject scoresData = new JsonObject();
			foreach (int level in scores.Keys)
			{
				scoresData[level.ToString(CultureInfo.InvariantCulture)] = scores[level];
			}
			data["scores"] = scoresData;

			JsonArray stagesData = new JsonArray();
			foreach (int stage in unlockStages)
			{
				stagesData.Add(stage);
			}
			data["unlockStages"] = stagesData;

			JsonArray bonusesData = new JsonArray();
			foreach (string bonus in tookStageBonuses)
			{
				bonusesData.Add(bonus);
			}
			data["tookStageBonuses"] = bonusesData;

			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, data.ToJsonString());
		}

		void read(JsonObject data)
		{
			energyNum = readInt(data, "energyNum", energyNum);
			energyTime = readTime(data, "energyTime", energyTime);
			isUnlimitedEnergy = readBool(data, "isUnlimitedEnergy", isUnlimitedEnergy);
			isSuperiorBundleSold = readBool(data, "isSuperiorBundleSold", isSuperiorBundleSold);
			hasPaidAction = readBool(data, "hasPaidAction", hasPaidAction);
			leafNum = readInt(data, "leafNum", leafNum);
			itemFireballNum = readInt(data, "itemFireballNum", itemFireballNum);
			itemWoodNum = readInt(data, "itemWoodNum", itemWoodNum);
			itemShieldNum = readInt(data, "itemShieldNum", itemShieldNum);
			itemFrostNum = readInt(data, "itemFrostNum", itemFrostNum);
			lastLeafAdTime = readTime(data, "lastLeafAdTime", lastLeafAdTime);
			lastEnergyAdTime = readTime(data, "lastEnergyAdTime", lastEnergyAdTime);
			lastPlayStage = readInt(data, "lastPlayStage", lastPlayStage);

			JsonObject scoresData = data["scores"] as JsonObject;
			if (scoresData != null)
			{
				foreach (KeyValuePair<string, JsonNode> kv in scoresData)
				{
					scores[int.Parse(kv.Key, CultureInfo.InvariantCulture)] = kv.Value.GetValue<int>();
				}
			}

			JsonArray stagesData = data["unlockStages"] as JsonArray;
			if (stagesData != null)
			{
				foreach (JsonNode stage in stagesData)
				{
					unlockStages.Add(stage.GetValue<int>());
				}
			}

			JsonArray bonusesData = data["tookStageBonuses"] as JsonArray;
			if (bonusesData != null)
			{
				foreach (JsonNode bonus in bonusesData)
				{
					tookStageBonuses.Add(bonus.GetValue<string>());
				}
			}
		}

		static int readInt(JsonObject data, string key, int defaultValue)
		{
			JsonNode node = data[key];
			return node == null ? defaultValue : node.GetValue<int>();
		}

		static bool readBool(JsonObject data, string key, bool defaultValue)
		{
			JsonNode node = data[key];
			return node == null ? defaultValue : node.GetValue<bool>();
		}

		static DateTime readTime(JsonObject data, string key, DateTime defaultValue)
		{
			JsonNode node = data[key];
			return node == null ? defaultValue : DateTime.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		void onAppExit(NSNotification notification)
		{
			writeSave();
		}
	}
}
