/*
 * Loads the game's tuning values from a JSON text resource into static fields that the rest of the
 * game reads, such as the level-choosing code. LoadConfig fills every field in one pass, so it
 * must run before any reader; until then arrays and shop entries are null and numbers are 0.
 * Comma-separated JSON strings become string arrays, and shop entries become small kShopItem and
 * kShopLeaf objects. The per-level tip lists become a hash keyed by level number.
 */
using BBGamelib;
using SimpleJSON;
using System.Collections.Generic;

namespace valvidor.piggy.carrot.logic.data
{
    /// <summary>
    /// 游戏配置
    /// </summary>
    public class Config
    {

        // errands
        public static int EnergyMaxNum;         // 体力最大值
        public static int EnergyCd;             // 体力cd时间（单位：秒）
        /// <summary>
        /// LevelsDialog multiplies the stage id by this value to get a stage's first level id.
        /// </summary>
        public static int LevelNumOfStage;      // 每章节关卡数

        // stage bonuses
        public static string[][] StageBonusesHasIap;      // 宝箱物品
        /// <summary>
        /// Indexed by stage id. Each row holds two kItemType member names, one per chest; IAP
        /// builds read StageBonusesHasIap instead.
        /// </summary>
        public static string[][] StageBonusesNoIap;
        /// <summary>
        /// Entry 0 applies to the first chest of every stage and entry 1 to the second.
        /// </summary>
        public static int[] StageBonusesRequireStars;     // 宝箱需要的星星

        // unlock stages
        public static int[] StageRequireLeaves;     // 解锁下章节需要的叶子
        /// <summary>
        /// Like StageRequireLeaves, indexed by the id of the stage being unlocked. StagesPane uses
        /// this array in builds without IAP.
        /// </summary>
        public static int[] StageRequireStars;      // 解锁下章节需要的星星
 
        // store - items
        public static kShopItem StoreItemFireball;
        public static kShopItem StoreItemWood;
        public static kShopItem StoreItemShield;
        public static kShopItem StoreItemFrost;
        public static kShopItem StoreItemAll;
        
        // store - leaves
        public static kShopLeaf StoreLeaves10;
        public static kShopLeaf StoreLeaves50;
        public static kShopLeaf StoreLeaves100;
        public static kShopLeaf StoreLeaves200;
        public static kShopLeaf StoreLeaves250;
        
        // store - energys
        public static string StoreEnergysSpbId;
        public static int StoreEnergysSpbNum;         // spb体力数量
        public static int StoreEnergysFreeNum;        // free购买数量
        public static int StoreEnergysPaidNum;        // paid购买数量
        public static int StoreEnergysPaidPrice;      // paid购买价格
        
        // shield
        public static int ItemShieldPower;


        // game
        public static utHash<int, int[]> tips;     // 每关卡提示列表  {level, (tipid) }



        /// <summary>
        /// 读取配置
        /// </summary>
        public static void LoadConfig()
        {
            string json = FileUtils.ReadTextFileFromResources("Config/config.txt");
            JSONNode config = JSON.Parse(json);

            // errands
            EnergyMaxNum = config["EnergyMaxNum"].AsInt;
            EnergyCd = config["EnergyCd"].AsInt;
            LevelNumOfStage = config["LevelNumOfStage"].AsInt;

            // stage bonuses
            JSONNode bonusesNoIap = config["StageBonusesNoIap"];
            // Each entry is one string split on commas, so "fireball,wood" becomes
            // ["fireball","wood"]. The parts are not trimmed.
            StageBonusesNoIap = new string[bonusesNoIap.Count][];
            for (int i = 0; i < StageBonusesNoIap.Length; i++)
            {
                StageBonusesNoIap[i] = bonusesNoIap[i].Value.Split(',');
            }
            JSONNode bonusesHasIap = config["StageBonusesHasIap"];
            StageBonusesHasIap = new string[bonusesHasIap.Count][];
            for (int i = 0; i < StageBonusesHasIap.Length; i++)
            {
                StageBonusesHasIap[i] = bonusesHasIap[i].Value.Split(',');
            }
            JSONNode bonusestars = config["StageBonusesRequireStars"];
            // Array lengths follow the JSON arrays, so code that indexes by stage or chest depends
            // on the file having enough entries.
            StageBonusesRequireStars = new int[bonusestars.Count];
            for (int i = 0; i < StageBonusesRequireStars.Length; i++)
            {
                StageBonusesRequireStars[i] = bonusestars[i].AsInt;
            }

            // unlock stages
            JSONNode unlockStageLeaves = config["StageRequireLeaves"];
            StageRequireLeaves = new int[unlockStageLeaves.Count];
            for (int i = 0; i < StageRequireLeaves.Length; i++)
            {
                StageRequireLeaves[i] = unlockStageLeaves[i].AsInt;
            }
            JSONNode unlockStageStars = config["StageRequireStars"];
            StageRequireStars = new int[unlockStageStars.Count];
            for (int i = 0; i < StageRequireStars.Length; i++)
            {
                StageRequireStars[i] = unlockStageStars[i].AsInt;
            }

            // store - items
            JSONNode storeItems = config["StoreItems"];
            // Each key names an object with Price and Num, which ParseShopItem reads.
            StoreItemFireball = ParseShopItem(storeItems, "Fireball");
            StoreItemWood = ParseShopItem(storeItems, "Wood");
            StoreItemShield = ParseShopItem(storeItems, "Shield");
            StoreItemFrost = ParseShopItem(storeItems, "Frost");
            StoreItemAll = ParseShopItem(storeItems, "All");

            // store - leaves
            JSONNode storeLeaves = config["StoreLeaves"];
            // Each key here maps straight to a number. ParseShopLeaf prefixes the key to form the
            // id, e.g. "piggy.carrots10".
            StoreLeaves10 = ParseShopLeaf(storeLeaves, "carrots10");
            StoreLeaves50 = ParseShopLeaf(storeLeaves, "carrots50");
            StoreLeaves100 = ParseShopLeaf(storeLeaves, "carrots100");
            StoreLeaves200 = ParseShopLeaf(storeLeaves, "carrots200");
            StoreLeaves250 = ParseShopLeaf(storeLeaves, "carrots250");

            // store - energys
            JSONNode storeEnergys = config["StoreEnergys"];
            // The bundle id is built in code from two literals instead of being read from the
            // file.
            StoreEnergysSpbId = "piggy." + "superiorbundle";
            StoreEnergysSpbNum = storeEnergys["SpbNum"].AsInt;
            StoreEnergysFreeNum = storeEnergys["FreeNum"].AsInt;
            StoreEnergysPaidNum = storeEnergys["PaidNum"].AsInt;
            StoreEnergysPaidPrice = storeEnergys["PaidPrice"].AsInt;

            // shield
            ItemShieldPower = config["ItemShieldPower"].AsInt;


            // tips
            JSONNode Tips = config["Tips"];
            // Tips is a JSON object keyed by level number as text. Each key goes through
            // int.Parse, which throws FormatException on a non-numeric key, and each tip id in the
            // key's array is parsed the same way.
            System.Collections.Generic.IEnumerator<string> it = Tips.Keys.GetEnumerator();
            // A new hash is created on every call, so calling LoadConfig again replaces the old
            // tips.
            tips = new utHash<int, int[]>();
            while (it.MoveNext())
            {
                string levelStr = it.Current;
                int level = int.Parse(levelStr);
                JSONNode tipsOfLevel = Tips[levelStr];
                tips[level] = new int[tipsOfLevel.Count];
                for (int i = 0; i < tipsOfLevel.Count; i++)
                {
                    tips[level][i] = int.Parse(tipsOfLevel[i].Value);
                }
            }

        }



        /// <summary>
        /// The same string serves as the JSON key and as the stored type.
        /// </summary>
        private static kShopItem ParseShopItem(JSONNode shopItems, string type)
        {
            kShopItem shopItem = new kShopItem();
            shopItem.type = type;
            shopItem.price = shopItems[type]["Price"].AsInt;
            shopItem.num = shopItems[type]["Num"].AsInt;
            return shopItem;
        }



        /// <summary>
        /// num comes from the key's own value, so a leaves entry is a plain number rather than an
        /// object.
        /// </summary>
        private static kShopLeaf ParseShopLeaf(JSONNode shopItems, string type)
        {
            kShopLeaf shopLeaf = new kShopLeaf();
            shopLeaf.id = "piggy." + type;
            shopLeaf.num = shopItems[type].AsInt;
            return shopLeaf;
        }



        /// <summary>
        /// Holds one store power-up entry: its key name, price and count, as filled by
        /// ParseShopItem.
        /// </summary>
        public class kShopItem
        {
            public string type;
            public int price;
            public int num;
        }

        /// <summary>
        /// Holds one leaves entry: a "piggy."-prefixed id and its number.
        /// </summary>
        public class kShopLeaf
        {
            public string id;
            public int num;
        }
    }
}
