// Stand-in for Unity Ads 3.x (UnityEngine.Advertisements): placements are ready from the frame after initialization; a shown ad starts, then finishes, then is ready again.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum BannerPosition
    {
        TOP_LEFT,
        TOP_CENTER,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT,
        CENTER,
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public static class Advertisement
    {
        private static bool initializing;
        private static readonly HashSet<string> showingPlacements = new HashSet<string>();

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        // Initialized on the next frame; from then on every placement is loaded (the SDK loads them all by itself).
        public static void Initialize(string gameId, bool testMode)
        {
            if (isInitialized || initializing) return;
            initializing = true;
            EventExecutor.ExecuteInUpdate(() =>
            {
                initializing = false;
                isInitialized = true;
            });
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && !string.IsNullOrEmpty(placementId) && !showingPlacements.Contains(placementId);
        }

        // Shows a full-screen ad: started on the next frame, finished (Finished) on the one after, ready again on the
        // frame after that. A placement that is not ready finishes as Failed on the next frame.
        internal static void Show(string placementId, Action onStart, Action<ShowResult> onFinish)
        {
            if (!IsReady(placementId))
            {
                EventExecutor.ExecuteInUpdate(() => onFinish?.Invoke(ShowResult.Failed));
                return;
            }
            showingPlacements.Add(placementId);
            EventExecutor.ExecuteInUpdate(() =>
            {
                onStart?.Invoke();
                EventExecutor.ExecuteInUpdate(() =>
                {
                    onFinish?.Invoke(ShowResult.Finished);
                    EventExecutor.ExecuteInUpdate(() => showingPlacements.Remove(placementId));
                });
            });
        }

        // Banners: nothing is drawn here; showing, hiding and placing the banner change nothing the game can observe.
        public static class Banner
        {
            public static void Show(string placementId)
            {
            }

            public static void Hide(bool destroy = false)
            {
            }

            public static void SetPosition(BannerPosition position)
            {
            }
        }
    }
}
