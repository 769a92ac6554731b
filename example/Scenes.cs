// The host's part: builds the boot scene, then the lobby and ingame scenes when they load, as the editor's scenes would.
using UnityEngine;
using UnityEngine.SceneManagement;
using Pritavel.SocialUtility;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    public static partial class Scenes
    {
        // Prefabs live under an inactive holder in the boot scene, which stays loaded.
        public static Transform PrefabHolder { get; private set; }

        // A fresh world: the boot scene is built and its first frame runs; DataManager.Start then loads the lobby.
        public static void Start(int seed)
        {
            Host.Reset();
            Random.InitState(seed);
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.buildIndex == 1) BuildLobby();
                else if (scene.buildIndex == 2) BuildIngame();
            };
            BuildBoot();
            Host.Frame();
            TapjoyUnity.Tapjoy.Connect();
            Host.Frame();
        }

        static void BuildBoot()
        {
            GameObject root = Kit.Obj("Boot", null, false);
            PrefabHolder = Kit.Obj("Prefabs", root.transform, false).transform;

            var sound = Kit.Obj("SoundManager", root.transform, true, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>();
            sound.IngameBGMs = Clips("BGM", 5);
            sound.FxSounds = Clips("FX", 4);

            var track = Kit.Add<TrackController>(root.transform, "TrackController");
            track.UseTapjoyTracking = true;
            track.UseFacebookTracking = true;
            Kit.Add<MultiPlatformSocial>(root.transform, "MultiPlatformSocial");

            var data = Kit.Add<DataManager>(root.transform, "DataManager");
            data.Stages = Prefabs.Stages(PrefabHolder);
            data.StoreProfiles = Prefabs.StoreProfiles(PrefabHolder);
            data.StoreDiamonds = Prefabs.StoreDiamonds(PrefabHolder);
            data.DiaAdsRewards = Prefabs.DiaAdsRewards(PrefabHolder);
            root.SetActive(true);
        }

        // The scene's main camera with its image effects, as MainCameraCtrl uses them.
        static MainCameraCtrl MainCamera(Transform root)
        {
            GameObject go = Kit.Obj("Main Camera", root, true, typeof(Camera), typeof(Blur), typeof(ColorEffect), typeof(MainCameraCtrl));
            var cam = go.GetComponent<MainCameraCtrl>();
            cam.CurrCam = go.GetComponent<Camera>();
            cam.Blur = go.GetComponent<Blur>();
            cam.ColorEff = go.GetComponent<ColorEffect>();
            return cam;
        }

        static AudioClip[] Clips(string name, int count)
        {
            var clips = new AudioClip[count];
            for (int i = 0; i < count; i++) clips[i] = new AudioClip { name = name + i };
            return clips;
        }
    }
}
