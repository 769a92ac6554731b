// The host's part: the lobby scene (build index 1) and the store's prefabs.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildLobby()
        {
        }
    }

    public static partial class Prefabs
    {
        public static CharacterItemInfo[] StoreProfiles(Transform holder) => new CharacterItemInfo[0];
        public static DiaGridItem[] StoreDiamonds(Transform holder) => new DiaGridItem[0];
        public static DiaAdsRewardItem[] DiaAdsRewards(Transform holder) => new DiaAdsRewardItem[0];
    }
}
