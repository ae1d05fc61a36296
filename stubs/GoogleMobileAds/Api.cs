// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): every requested ad loads on the next frame; a shown ad opens, rewards 1 (rewarded ads), then closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6,
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class BannerView
    {
        private int requests;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            int id = ++requests;
            EventExecutor.ExecuteInUpdate(() =>
            {
                if (id != requests) return;   // destroyed or replaced by a newer request
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        // Nothing is drawn here: showing, hiding and placing the banner change nothing the game can observe.
        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void SetPosition(AdPosition adPosition)
        {
        }
    }

    public class InterstitialAd
    {
        private bool loaded;
        private int requests;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            int id = ++requests;
            EventExecutor.ExecuteInUpdate(() =>
            {
                if (id != requests) return;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        // Shows the loaded ad (an ad shows once): opening on the next frame, closed on the one after. Nothing when not loaded.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            EventExecutor.ExecuteInUpdate(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EventExecutor.ExecuteInUpdate(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
            });
        }

        // Releases the ad: a pending load answers no more, and it cannot be shown.
        public void Destroy()
        {
            requests++;
            loaded = false;
        }
    }

    public class RewardedAd
    {
        private bool loaded;
        private int requests;

        public RewardedAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;

        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<Reward> OnUserEarnedReward;

        public void LoadAd(AdRequest request)
        {
            int id = ++requests;
            EventExecutor.ExecuteInUpdate(() =>
            {
                if (id != requests) return;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Shows the loaded ad (an ad shows once): opening on the next frame, then a reward of 1 and closed on the one
        // after. When not loaded: failed to show, on the next frame.
        public void Show()
        {
            if (!loaded)
            {
                EventExecutor.ExecuteInUpdate(() =>
                    OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "The ad is not loaded." }));
                return;
            }
            loaded = false;
            EventExecutor.ExecuteInUpdate(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EventExecutor.ExecuteInUpdate(() =>
                {
                    OnUserEarnedReward?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }
    }
}
