/*
 * Keeps the player's progress in one shared instance and stores it as a JSON object in save.json.
 * loadSave() first restores every default, then reads the file key by key, so any key the file
 * lacks keeps its default; with no file, or an empty one, it writes the defaults out at once.
 * Other code reads and changes the public fields directly and calls writeSave() to store them,
 * which writes every field back under the same keys loadSave() reads. loadSave() also registers
 * onAppExit, so the data is written again when the app exits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BBGamelib;
using SimpleJSON;

namespace valvidor.piggy.carrot.logic.data
{
    /** @brief 玩家存档 (save.json in Application.persistentDataPath)
     
     */
    public class Save
    {
        /// <summary>
        /// Built by the static initializer. Because the constructor is private, this is the only
        /// instance, and building it only sets the defaults without reading the file.
        /// </summary>
        static readonly Save _Instance = new Save();

        public static Save Instance
        {
            get { return _Instance; }
        }

        public int energyNum;
        /// <summary>
        /// reset() sets this to the current UTC time. It is stored as invariant-culture text and
        /// parsed back with the same culture, so the device locale does not change the format.
        /// </summary>
        public DateTime energyTime;
        public bool isUnlimitedEnergy;
        public bool isSuperiorBundleSold;
        public bool hasPaidAction;
        public int leafNum;
        public int itemFireballNum;
        public int itemWoodNum;
        public int itemShieldNum;
        public int itemFrostNum;
        /// <summary>
        /// DateTime.MinValue stands for "no ad watched yet". Like energyTime, it is written as text
        /// and parsed back.
        /// </summary>
        public DateTime lastLeafAdTime;
        public DateTime lastEnergyAdTime;
        public int lastPlayStage;
        /// <summary>
        /// Maps a level number to its score. In the JSON the keys are the level numbers as strings.
        /// </summary>
        public utHash<int, int> scores;
        public List<int> unlockStages;
        public List<string> tookStageBonuses;

        Save()
        {
            reset();
        }

        static string FilePath
        {
            get { return UnityEngine.Application.persistentDataPath + "/save.json"; }
        }

        /// <summary>
        /// reset() replaces all three collections with new empty ones, so a later loadSave() never
        /// merges file data into data that is already held.
        /// </summary>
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
            // Restoring the defaults first means a key that is missing from the file keeps its
            // default, not the value from an earlier load.
            reset();

            string fileData = FileUtils.ReadTextFileFromExternal(FilePath);
            if (!string.IsNullOrEmpty(fileData))
            {
                var data = JSON.Parse(fileData);
                JSONNode en = data["energyNum"];
                // Each key is read only when it is present. Otherwise the field keeps the value
                // reset() gave it; the same pattern repeats for every key below.
                if (en != null)
                {
                    energyNum = en.AsInt;
                }

                JSONNode et = data["energyTime"];
                if (et != null)
                {
                    // An empty string leaves the reset value. A string DateTime.Parse cannot read
                    // throws a FormatException, which leaves loadSave() before the remaining keys
                    // are read.
                    if (!string.IsNullOrEmpty(et.Value))
                    {
                        energyTime = DateTime.Parse(et.Value, CultureInfo.InvariantCulture);
                    }
                }

                JSONNode iue = data["isUnlimitedEnergy"];
                if (iue != null)
                {
                    isUnlimitedEnergy = iue.AsBool;
                }

                JSONNode isbs = data["isSuperiorBundleSold"];
                if (isbs != null)
                {
                    isSuperiorBundleSold = isbs.AsBool;
                }

                JSONNode hpa = data["hasPaidAction"];
                if (hpa != null)
                {
                    hasPaidAction = hpa.AsBool;
                }

                JSONNode ln = data["leafNum"];
                if (ln != null)
                {
                    leafNum = ln.AsInt;
                }

                JSONNode ifn = data["itemFireballNum"];
                if (ifn != null)
                {
                    itemFireballNum = ifn.AsInt;
                }

                JSONNode iwn = data["itemWoodNum"];
                if (iwn != null)
                {
                    itemWoodNum = iwn.AsInt;
                }

                JSONNode isn = data["itemShieldNum"];
                if (isn != null)
                {
                    itemShieldNum = isn.AsInt;
                }

                JSONNode ifrn = data["itemFrostNum"];
                if (ifrn != null)
                {
                    itemFrostNum = ifrn.AsInt;
                }

                JSONNode llat = data["lastLeafAdTime"];
                if (llat != null)
                {
                    if (!string.IsNullOrEmpty(llat.Value))
                    {
                        lastLeafAdTime = DateTime.Parse(llat.Value, CultureInfo.InvariantCulture);
                    }
                }

                JSONNode leat = data["lastEnergyAdTime"];
                if (leat != null)
                {
                    if (!string.IsNullOrEmpty(leat.Value))
                    {
                        lastEnergyAdTime = DateTime.Parse(leat.Value, CultureInfo.InvariantCulture);
                    }
                }

                JSONNode lps = data["lastPlayStage"];
                if (lps != null)
                {
                    lastPlayStage = lps.AsInt;
                }

                // scores  {level: score}
                JSONNode scoresData = data["scores"];
                if (scoresData != null)
                {
                    IEnumerator<string> it = scoresData.Keys.GetEnumerator();
                    while (it.MoveNext())
                    {
                        string levelStr = it.Current;
                        // Each key goes through int.Parse. For example, {"3": 8200} sets scores[3]
                        // to 8200. A key that is not an integer throws a FormatException.
                        scores[int.Parse(levelStr)] = scoresData[levelStr].AsInt;
                    }
                }

                JSONNode stagesData = data["unlockStages"];
                if (stagesData != null)
                {
                    // Stages are added in array order, and any repeats are kept as they are.
                    for (int i = 0; i < stagesData.Count; i++)
                    {
                        unlockStages.Add(stagesData[i].AsInt);
                    }
                }

                JSONNode bonusesData = data["tookStageBonuses"];
                if (bonusesData != null)
                {
                    for (int i = 0; i < bonusesData.Count; i++)
                    {
                        tookStageBonuses.Add(bonusesData[i].Value);
                    }
                }
            }
            else
            {
                // With no stored data, the defaults are written out so the file exists from now
                // on.
                writeSave();
            }

            // Removing this instance before adding it again means repeated loadSave() calls leave
            // a single exit observer, so the data is written once per exit.
            NSNotificationCenter.defaultCenter.removeObserver(this);
            NSNotificationCenter.defaultCenter.addObserver(this, onAppExit, AppDelegate.EVENT_APP_EXIT);
        }

        public void writeSave()
        {
            // Builds the whole object on each call. The key names must match the ones loadSave()
            // reads, or that value falls back to its default on the next load.
            JSONNode allData = new JSONClass();
            allData["energyNum"] = new JSONData(energyNum);
            allData["energyTime"] = energyTime.ToString(CultureInfo.InvariantCulture);
            allData["isUnlimitedEnergy"] = new JSONData(isUnlimitedEnergy);
            allData["isSuperiorBundleSold"] = new JSONData(isSuperiorBundleSold);
            allData["hasPaidAction"] = new JSONData(hasPaidAction);
            allData["leafNum"] = new JSONData(leafNum);
            allData["itemFireballNum"] = new JSONData(itemFireballNum);
            allData["itemWoodNum"] = new JSONData(itemWoodNum);
            allData["itemShieldNum"] = new JSONData(itemShieldNum);
            allData["itemFrostNum"] = new JSONData(itemFrostNum);
            allData["lastLeafAdTime"] = lastLeafAdTime.ToString(CultureInfo.InvariantCulture);
            allData["lastEnergyAdTime"] = lastEnergyAdTime.ToString(CultureInfo.InvariantCulture);
            allData["lastPlayStage"] = new JSONData(lastPlayStage);

            JSONNode scoresData = new JSONClass();
            foreach (int level in scores.Keys)
            {
                // Level numbers become string keys, because JSON object keys are strings;
                // loadSave() parses them back with int.Parse.
                scoresData[level.ToString()] = new JSONData(scores[level]);
            }
            allData["scores"] = scoresData;

            // Arrays keep the list order, so unlockStages and tookStageBonuses are read back in
            // the same order.
            JSONNode stagesData = new JSONArray();
            for (int i = 0; i < unlockStages.Count; i++)
            {
                stagesData.Add(new JSONData(unlockStages[i]));
            }
            allData["unlockStages"] = stagesData;

            JSONNode bonusesData = new JSONArray();
            for (int i = 0; i < tookStageBonuses.Count; i++)
            {
                bonusesData.Add(tookStageBonuses[i]);
            }
            allData["tookStageBonuses"] = bonusesData;

            // The file is overwritten as a whole with the new JSON text.
            FileUtils.WriteToFile(FilePath, allData.ToString());
        }

        /// <summary>
        /// This runs on the app-exit event that loadSave() subscribed to.
        /// </summary>
        void onAppExit(NSNotification notification)
        {
            writeSave();
        }
    }
}
