// Stand-in for the ironSource Unity plugin (IronSource.Agent and its types): ads load on the next frame; a shown ad opens, rewards 1 (rewarded video), then closes.
using System;
using UnityEngine;

public class IronSource
{
    private static readonly IronSource agent = new IronSource();

    private bool rewardedVideoUnit;
    private bool rewardedVideoAvailable;
    private bool interstitialLoading;
    private bool interstitialReady;
    private int bannerRequests;

    private IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return agent; }
    }

    // Rewarded videos load by themselves once the unit is initialized, as with the real SDK.
    public void init(string appKey, params string[] adUnits)
    {
        if (adUnits != null && Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0 && !rewardedVideoUnit)
        {
            rewardedVideoUnit = true;
            LoadRewardedVideo();
        }
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void validateIntegration()
    {
    }

    // Banner: loaded on the next frame (a newer request or destroyBanner cancels a pending one). Nothing is drawn here.
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position, string placementName)
    {
        int id = ++bannerRequests;
        EventExecutor.ExecuteInUpdate(() =>
        {
            if (id == bannerRequests) IronSourceEvents.BannerAdLoaded();
        });
    }

    public void displayBanner()
    {
    }

    public void hideBanner()
    {
    }

    public void destroyBanner()
    {
        bannerRequests++;
    }

    public void loadInterstitial()
    {
        if (interstitialLoading || interstitialReady) return;
        interstitialLoading = true;
        EventExecutor.ExecuteInUpdate(() =>
        {
            interstitialLoading = false;
            interstitialReady = true;
            IronSourceEvents.InterstitialAdReady();
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    // Opened on the next frame, closed on the one after; the interstitial must be loaded again afterwards.
    public void showInterstitial(string placementName)
    {
        if (!interstitialReady)
        {
            EventExecutor.ExecuteInUpdate(() => IronSourceEvents.InterstitialAdShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }
        interstitialReady = false;
        EventExecutor.ExecuteInUpdate(() =>
        {
            IronSourceEvents.InterstitialAdOpened();
            EventExecutor.ExecuteInUpdate(IronSourceEvents.InterstitialAdClosed);
        });
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    // Opened on the next frame (availability turns false), then rewarded (1) and closed on the one after;
    // the next video is loaded by itself.
    public void showRewardedVideo(string placementName)
    {
        if (!rewardedVideoAvailable)
        {
            EventExecutor.ExecuteInUpdate(() => IronSourceEvents.RewardedVideoAdShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }
        rewardedVideoAvailable = false;
        EventExecutor.ExecuteInUpdate(() =>
        {
            IronSourceEvents.RewardedVideoAvailabilityChanged(false);
            IronSourceEvents.RewardedVideoAdOpened();
            EventExecutor.ExecuteInUpdate(() =>
            {
                IronSourceEvents.RewardedVideoAdRewarded(new IronSourcePlacement(placementName, "reward", 1));
                IronSourceEvents.RewardedVideoAdClosed();
                LoadRewardedVideo();
            });
        });
    }

    private void LoadRewardedVideo()
    {
        EventExecutor.ExecuteInUpdate(() =>
        {
            if (rewardedVideoAvailable) return;
            rewardedVideoAvailable = true;
            IronSourceEvents.RewardedVideoAvailabilityChanged(true);
        });
    }
}

public class IronSourceAdUnits
{
    public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
    public static string INTERSTITIAL { get { return "interstitial"; } }
    public static string BANNER { get { return "banner"; } }
}

public class IronSourceBannerSize
{
    public static IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2,
}

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        code = errorCode;
        description = errorDescription;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getRewardName() { return rewardName; }

    public int getRewardAmount() { return rewardAmount; }
}
