// Stand-in for the ironSource Unity plugin's IronSourceEvents (static SDK events, raised from a MonoBehaviour's Update on a later frame).
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onBannerAdLoadedEvent;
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

    private static IronSourceEvents instance;
    private static readonly Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();

    // Runs the action in the Update of a frame after the current one.
    internal static void Post(Action action)
    {
        if (instance == null)
        {
            queue.Clear();
            GameObject go = new GameObject("IronSourceEvents");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<IronSourceEvents>();
        }
        queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    private void Update()
    {
        int frame = Time.frameCount;
        while (queue.Count > 0 && queue.Peek().Key < frame)
        {
            queue.Dequeue().Value();
        }
    }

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
