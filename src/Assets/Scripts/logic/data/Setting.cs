/*
 * Keeps app-wide settings in static fields and stores them as JSON in the persistent data folder.
 * LoadSetting copies each key found in the file, and keys that are missing keep their defaults. A
 * missing or empty file is treated as a first run and is written out with the current defaults.
 * FirstRun is never saved; it is worked out from whether the file held data.
 */
using System;
using System.Globalization;
using SimpleJSON;
using BBGamelib;

namespace valvidor.piggy.carrot.logic.data
{
	/** @brief 游戏设定
	 
	 */
	public class Setting
	{
		static readonly string FilePath = UnityEngine.Application.persistentDataPath + "/seting.json";

        public static bool IsSoundOn = true;
        public static bool FirstRun = true;
        /// <summary>
        /// Starts 30 minutes before the class is first used; a saved value replaces it on load.
        /// </summary>
        public static DateTime LastOpenAlertTime = DateTime.UtcNow - TimeSpan.FromSeconds(30 * 60);
        public static bool AlreadyOpenAlert = false;
        public static bool IsAdsDebugMode = false;

        public static void SaveSetting()
		{
			JSONNode allData = new JSONClass ();
            allData["IsSoundOn"] = new JSONData(IsSoundOn);
            allData["AlreadyOpenAlert"] = new JSONData(AlreadyOpenAlert);
            // Written with the invariant culture so the parse in LoadSetting reads it back the
            // same way whatever the device locale.
            allData["LastOpenAlertTime"] = LastOpenAlertTime.ToString(CultureInfo.InvariantCulture);
            allData["IsAdsDebugMode"] = new JSONData(IsAdsDebugMode);
			
			FileUtils.WriteToFile (FilePath, allData.ToString ());
		}
		
		public static void LoadSetting()
		{
			string fileData = FileUtils.ReadTextFileFromExternal (FilePath);
			if (!string.IsNullOrEmpty(fileData))
			{
                // Any non-empty file means settings were saved before.
                FirstRun = false;

                var data = JSON.Parse (fileData);
				JSONNode nsis = data ["IsSoundOn"];
				if(nsis != null)
				{
					IsSoundOn = nsis.AsBool;
				}

                JSONNode aoa = data["AlreadyOpenAlert"];
                if (aoa != null)
                {
                    AlreadyOpenAlert = aoa.AsBool;
                }

                JSONNode lot = data["LastOpenAlertTime"];
                if (lot != null)
                {
                    // An empty stored string keeps the default time.
                    if (!string.IsNullOrEmpty(lot.Value))
                    {
                        LastOpenAlertTime = DateTime.Parse(lot.Value, CultureInfo.InvariantCulture);
                    }
                }

                JSONNode iadm = data["IsAdsDebugMode"];
                if (iadm != null)
                {
                    IsAdsDebugMode = iadm.AsBool;
                }
            }
            else
            {
                // Writing the defaults here makes the next launch find data and leave FirstRun
                // false.
                SaveSetting();
            }
        }
	}
}
