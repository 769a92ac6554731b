// Stand-in for Pritavel's ad service (Pritavel.ADxEvent): banner, interstitial and rewarded video ads; a shown ad
// plays at once and calls back with an empty string (watched to the end), unless a test has set NoFill (no ad ready:
// the show fails and nothing calls back); the banner keeps its shown state.
using System;

namespace Pritavel.ADxEvent
{
    public class ADxEvent
    {
        static ADxEvent instance;
        public static ADxEvent Instance => instance ??= new ADxEvent();

        public bool BannerShown { get; private set; }
        public static bool NoFill { get; set; }

        public void LoadBanner() => Console.WriteLine("[ADxEvent] banner loaded");
        public void LoadInterstitial() => Console.WriteLine("[ADxEvent] interstitial loaded");
        public void LoadRewarededVideo() => Console.WriteLine("[ADxEvent] rewarded video loaded");

        public void ShowBanner(bool show)
        {
            BannerShown = show;
            Console.WriteLine("[ADxEvent] banner " + (show ? "shown" : "hidden"));
        }

        public bool ShowInterstitial(Action<string> callback) => Show("interstitial", callback);
        public bool ShowRewaredVideo(Action<string> callback) => Show("rewarded video", callback);

        static bool Show(string kind, Action<string> callback)
        {
            if (NoFill) { Console.WriteLine($"[ADxEvent] no {kind} ready"); return false; }
            Console.WriteLine($"[ADxEvent] {kind} shown and watched");
            callback?.Invoke(string.Empty);
            return true;
        }

        internal static void Reset() { instance = null; NoFill = false; }
    }
}
