// Stand-in for the Tapjoy SDK (TapjoyUnity): the host connects it (Connect fires OnConnectSuccess), tracked events,
// purchases and cohort values are printed, placements request content once connected and show it when ready.
using System;
using System.Globalization;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure { add { } remove { } } // the connection never fails here
        public static bool IsConnected { get; private set; }

        // What the app's start does with the SDK key: here the connection always succeeds, once a process.
        public static void Connect()
        {
            if (IsConnected) return;
            IsConnected = true;
            Console.WriteLine("[Tapjoy] connected");
            OnConnectSuccess?.Invoke();
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2,
            string value1name, long value1, string value2name, long value2, string value3name, long value3)
        {
            if (!IsConnected) return;
            Console.WriteLine($"[Tapjoy] event {category}/{name}" + Part(parameter1) + Part(parameter2)
                + Value(value1name, value1) + Value(value2name, value2) + Value(value3name, value3));
        }

        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
        {
            if (!IsConnected) return;
            Console.WriteLine($"[Tapjoy] purchase {productId} {productPrice.ToString(CultureInfo.InvariantCulture)} {currencyCode}" + Part(campaignId));
        }

        public static void SetUserCohortVariable(int variableIndex, string value)
        {
            if (!IsConnected) return;
            Console.WriteLine($"[Tapjoy] cohort {variableIndex} = {value}");
        }

        static string Part(string text) => string.IsNullOrEmpty(text) ? "" : " " + text;
        static string Value(string name, long value) => string.IsNullOrEmpty(name) ? "" : $" {name}={value}";
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;

        readonly string name;
        bool contentReady;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string name) => new TJPlacement(name);

        public string GetName() => name;
        public bool IsContentReady() => contentReady;

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected) { OnRequestFailure?.Invoke(this, "not connected"); return; }
            // Content is ready at once, inside RequestContent, and a connected request never
            // fails, whereas the real SDK fetches content asynchronously and can fail.
            contentReady = true;
            OnRequestSuccess?.Invoke(this);
        }

        public void ShowContent()
        {
            if (!contentReady) return;
            contentReady = false;
            Console.WriteLine($"[Tapjoy] placement {name} shown");
        }
    }
}
