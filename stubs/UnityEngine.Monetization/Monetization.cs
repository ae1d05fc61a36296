// Stand-in for Unity Ads 3.x Monetization API (UnityEngine.Monetization): a thin layer over the UnityEngine.Advertisements stand-in.
using UnityEngine.Advertisements;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public delegate void ShowAdStartCallback();

    public delegate void ShowAdFinishCallback(ShowResult result);

    public class ShowAdCallbacks
    {
        public ShowAdStartCallback startCallback;
        public ShowAdFinishCallback finishCallback;
    }

    public class PlacementContent
    {
        internal PlacementContent(string placementId)
        {
            this.placementId = placementId;
        }

        public string placementId { get; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId)
        {
        }

        // Start on the next frame, finish (Finished) on the one after; Failed when the placement is not ready.
        public void Show(ShowAdCallbacks callbacks)
        {
            ShowAdStartCallback start = callbacks?.startCallback;
            ShowAdFinishCallback finish = callbacks?.finishCallback;
            Advertisement.Show(placementId,
                () => start?.Invoke(),
                result => finish?.Invoke((ShowResult)(int)result));
        }
    }

    public static class Monetization
    {
        public static bool isSupported
        {
            get { return Advertisement.isSupported; }
        }

        public static bool isInitialized
        {
            get { return Advertisement.isInitialized; }
        }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.Initialize(gameId, testMode);
        }

        public static bool IsReady(string placementId)
        {
            return Advertisement.IsReady(placementId);
        }

        // Every placement holds a full-screen ad here; nothing before initialization.
        public static PlacementContent GetPlacementContent(string placementId)
        {
            if (!isInitialized || string.IsNullOrEmpty(placementId)) return null;
            return new ShowAdPlacementContent(placementId);
        }
    }
}
