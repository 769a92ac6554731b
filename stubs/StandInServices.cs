// Stand-in glue (no product of its own): clears the outside services' kept state (purchases, scores, banner) so a host reset starts them fresh too. Host.Reset calls StandInServices.Reset().
namespace UnityEngine
{
    internal static class StandInServices
    {
        internal static void Reset()
        {
            Purchasing.CodelessIAPStoreListener.Reset();
            Pritavel.ADxEvent.ADxEvent.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Social.Active = null;
        }
    }
}
