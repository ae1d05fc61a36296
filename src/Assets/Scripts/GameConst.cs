/*
 * Holds fixed build switches, store and ad identifiers and ad placement names for the game. Sounds
 * mutes music when HasBgm is false, and the store screen does nothing when HasIap is false.
 */
namespace valvidor.piggy.carrot
{
	public class GameConst
	{
		public enum kAdMode
		{
			develope,
			publish,
			resources
		}

		public static readonly bool EnableAllLevels = false;
		public static readonly bool UnlimitedEnergy = false;
		public static readonly bool EnableHomeAd = true;
		public static readonly bool k_Shortcut_EnterGame = false;

		public static readonly bool HasBgm = true;
		public static readonly bool HasIap = true;

		/// <summary>
		/// Unlike the readonly switches above, this mode is a plain static field, so code can
		/// change it while the game runs.
		/// </summary>
		public static kAdMode AdMode = kAdMode.publish;

		/// <summary>
		/// Store identifiers. The prefix is not used in this file.
		/// </summary>
		public const string kStorePrefix = "piggy.";
		public const string StoreEnergysSpbId = "superiorbundle";

		public const bool IsCheckIdentifier = true;
		public const string AppStore = "https://play.google.com/store/apps/details?id=com.example.ios.piggy3";

		public const string AdmobAppId = "ca-app-pub-0000000000000000~0000000000";
		public const string AdmobBannerId = "ca-app-pub-0000000000000000/0000000000";
		public const string AdmobInterId = "ca-app-pub-0000000000000000/0000000001";
		public const string AdmobRewardId = "ca-app-pub-0000000000000000/0000000002";

		public const string UnityAdsId = "0000000";

		public const string AdsServerURL = "https://ads.example/ads/";
		public const string AdsAppId = "hungry_piggy_carrot";

		/// <summary>
		/// Placement keys for banners, interstitials and reward videos, split by the screen they
		/// appear on.
		/// </summary>
		public const string AdBanner_Home = "banner_home";
		public const string AdBanner_Levels = "banner_levels";
		public const string AdBanner_Pause = "banner_pause";
		public const string AdInterstitial_Levels = "interstitial_levels";
		public const string AdInterstitial_Game = "interstitial_game";
		public const string AdVideo_Levels = "video_levels";
		public const string AdVideo_Game = "video_game";
	}
}
