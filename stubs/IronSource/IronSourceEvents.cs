// Stand-in for the ironSource Unity plugin's IronSourceEvents: the static SDK events, which the IronSource stand-in raises on a later frame.
using System;

public class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    /// <summary>
    /// Nothing here raises onBannerAdLoadFailedEvent or onInterstitialAdLoadFailedEvent, so loads
    /// never fail in this stub, while the real plugin raises them when no ad can be loaded.
    /// </summary>
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    internal static void BannerAdLoaded() { onBannerAdLoadedEvent?.Invoke(); }
    internal static void InterstitialAdReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialAdOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void InterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void InterstitialAdShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAdShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
    internal static void RewardedVideoAdRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
}
