// Stand-in for the Google Mobile Ads client SDK (not the real service): banners and interstitials
// that only print what a player would see.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    // A banner: once loaded, Show and Hide print what the screen would show.
    public class BannerView
    {
        bool loaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public void Show()
        {
            if (loaded)
                Console.WriteLine("[ads] banner shown");
        }

        public void Hide()
        {
            if (loaded)
                Console.WriteLine("[ads] banner hidden");
        }
    }

    // A full-screen ad: LoadAd makes it ready; Show prints, uses it up and closes it at once.
    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            Console.WriteLine("[ads] interstitial");
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        // Releases the ad: it no longer shows nor raises its events.
        public void Destroy()
        {
            loaded = false;
            OnAdClosed = null;
        }
    }
}
