using System.Collections.Generic;
using BBGamelib;
using VALVIDOR.Ads2;
using valvidor.piggy.carrot.logic.data;

namespace valvidor.piggy.carrot.logic
{
	public static class UtilsGame
	{
		// PUtils.CountScore: 15000 - step / perfectStep * 5000, so perfect steps score 10000,
		// one and a half times as many 7500, twice as many 5000; an unplayed level reads 0.
		public static int CountStarNum(int score)
		{
			if (score >= 10000)
			{
				return 3;
			}
			if (score >= 7500)
			{
				return 2;
			}
			if (score >= 5000)
			{
				return 1;
			}
			return 0;
		}

		public static CCActionFiniteTime CtAnimate(string frameFormat, int first, int last)
		{
			List<CCSpriteFrame> frames = new List<CCSpriteFrame>();
			for (int i = first; i <= last; i++)
			{
				frames.Add(CCSpriteFrameCache.sharedSpriteFrameCache.spriteFrameByName(string.Format(frameFormat, i)));
			}
			return new CCAnimate(new CCAnimation(frames, 0.07f));
		}

		// The win popup's bonus (3 stars with IAP) is the energy point PMain.popGamewin has added:
		// it is kept and announced when the stars have been shown.
		public static void GetBonus(int level)
		{
			Save.Instance.writeSave();
			NSNotificationCenter.defaultCenter.postNotification(GameEvents.EnergyChanged, null);
		}

		public static bool HasVideoAds(string placementId)
		{
			return AdsManager.Instance.isPlacementReady(placementId);
		}

		public static bool ShowInterstitial(string placementId)
		{
			return AdsManager.Instance.showInterstitial(placementId);
		}

		public static void ShowVideo(string placementId)
		{
			AdsManager.Instance.showVideo(placementId);
		}
	}
}
