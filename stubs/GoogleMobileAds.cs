// Stand-in for the AdMob SDK (GoogleMobileAds.Api): it is not the SDK and reaches no ad service. It holds
// only the members that AdmobMan and RewardADMan call. A load answers on a later frame, through a persistent
// object of its own: loaded, or failed while MobileAds.NetworkOn is off. A shown interstitial or video stays
// on screen for one second of frames, then closes. MobileAds.Tap taps the ad on screen. As on Android, the
// events are raised on the SDK's own thread, not Unity's main thread.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static bool NetworkOn = true;
        internal static readonly Dictionary<string, Ad> OnScreen = new Dictionary<string, Ad>();

        public static void Initialize(string appId) { }

        /// <summary>A tap on the banner, interstitial or video on screen; false when none is.</summary>
        public static bool Tap(string kind)
        {
            if (!OnScreen.TryGetValue(kind, out var ad)) return false;
            ad.Tapped();
            return true;
        }

        public static void Reset()
        {
            NetworkOn = true;
            OnScreen.Clear();
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs { }

    public class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        private protected readonly string kind;
        bool loaded;

        internal Ad(string kind) => this.kind = kind;

        public bool IsLoaded() => loaded;

        public void LoadAd(AdRequest request) => AdAnswers.Later(() => Raise(() =>
        {
            if (!MobileAds.NetworkOn)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                return;
            }
            loaded = true;
            if (this is BannerView banner)
            {
                MobileAds.OnScreen[kind] = this;
                Console.WriteLine("ad: banner up at " + banner.position);
            }
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }));

        /// <summary>Shows a loaded ad; it closes a second later, a video once it is watched.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            MobileAds.OnScreen[kind] = this;
            Console.WriteLine($"ad: {kind} shown");
            Raise(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                if (this is RewardBasedVideoAd) OnAdStarted?.Invoke(this, EventArgs.Empty);
            });
            AdAnswers.Later(() => Raise(() =>
            {
                MobileAds.OnScreen.Remove(kind);
                if (this is RewardBasedVideoAd) OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }), 50);
        }

        /// <summary>A tapped banner opens its page and closes it, and stays up; a tapped interstitial or video leaves the app.</summary>
        internal void Tapped() => Raise(() =>
        {
            if (!(this is BannerView))
            {
                OnAdLeavingApplication?.Invoke(this, EventArgs.Empty);
                return;
            }
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        });

        /// <summary>Raises events on a thread of the SDK's own, and waits for it; what throws there goes no further.</summary>
        static void Raise(Action events)
        {
            var thread = new Thread(() =>
            {
                Engine.OffMainThread = true;
                try { events(); }
                catch (Exception e) { Console.WriteLine("exception: " + e.Message); }
            });
            thread.Start();
            thread.Join();
        }
    }

    public class BannerView : Ad
    {
        internal readonly AdPosition position;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner") => this.position = position;

        public void Destroy()
        {
            if (MobileAds.OnScreen.GetValueOrDefault(kind) != this) return;
            MobileAds.OnScreen.Remove(kind);
            Console.WriteLine("ad: banner down");
        }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base("interstitial") { }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        internal RewardBasedVideoAd() : base("video") { }
        public void LoadAd(AdRequest request, string adUnitId) => LoadAd(request);
    }

    /// <summary>The stand-in's own persistent object: it delivers each answer on a later frame.</summary>
    class AdAnswers : MonoBehaviour
    {
        static AdAnswers one;
        readonly List<(int frame, Action answer)> queue = new List<(int, Action)>();

        internal static void Later(Action answer, int frames = 1)
        {
            if (one == null)
            {
                var o = new GameObject("AdService");
                DontDestroyOnLoad(o);
                one = o.AddComponent<AdAnswers>();
            }
            one.queue.Add((Time.frameCount + frames, answer));
        }

        void Update()
        {
            var due = queue.FindAll(q => q.frame <= Time.frameCount);
            queue.RemoveAll(q => q.frame <= Time.frameCount);
            foreach (var q in due) q.answer();
        }
    }
}
