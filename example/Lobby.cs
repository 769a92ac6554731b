// The host's part: the lobby scene (build index 1) and the store's prefabs.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEditor.Events;
using BUTTON = LobbyUIManager.BUTTON;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildLobby()
        {
            Transform root = Kit.Obj("Lobby", null, false).transform;
            var lobby = Kit.Add<LobbyManager>(root, "LobbyManager");
            lobby.SkyMaterial = new Material(Shader.Find("Skybox/Gradient"));
            lobby.StageList = Kit.Add<StageGrid>(root, "Stages");
            lobby.Options = Kit.Add<OptionControl>(root, "Options");
            // Templates is an inactive holder, so the item templates placed under it never show.
            Transform templates = Kit.Obj("Templates", root, false).transform;

            MainCameraCtrl cam = MainCamera(root);

            Transform canvas = Kit.Obj("Canvas", root).transform;
            var ui = Kit.Add<LobbyUIManager>(canvas, "LobbyUIManager");
            Transform uiT = ui.transform;
            lobby.UImanager = ui;
            ui.MainCam = cam;
            // The store camera starts inactive.
            ui.StoreCam = Kit.Add<Camera>(root, "Store Camera", false);
            ui.CopyRightObj = Kit.Add<Text>(uiT, "CopyRight").gameObject;

            // What the store hides: buttons, world info, play button, the drag area.
            Transform panel = Kit.Obj("LobbyPanel", uiT).transform;
            // Only this panel is in the store's hide list, so everything under it (buttons, world
            // info, play button, drag area) is hidden together.
            ui.StoreTurnOffObjects = new[] { panel.gameObject };
            Kit.Add<DragLobby>(panel, "DragArea");
            // There is one button for each BUTTON value before NONE, so a button's array index
            // equals its enum value, and each is named after that value plus "_Btn", as in
            // OPTION_Btn.
            ui.Btns = new GameObject[(int)BUTTON.NONE];
            for (int i = 0; i < ui.Btns.Length; i++) ui.Btns[i] = Kit.Obj((BUTTON)i + "_Btn", panel, true, typeof(Button));
            // Children returns the button it was given, so SettingBtnObj is the OPTION button
            // itself, with Open shown and Close hidden under it.
            ui.SettingBtnObj = Children(ui.Btns[(int)BUTTON.OPTION], "Open", "Close");
            GameObject noAds = Children(ui.Btns[(int)BUTTON.NOADS], "On", "Off");
            noAds.AddComponent<Ricimi.AnimatedButton>();
            Children(ui.Btns[(int)BUTTON.FACEBOOK_LOGIN], "In", "Out");
            var restore = ui.Btns[(int)BUTTON.RESTORE].AddComponent<IAPButton>();
            restore.buttonType = IAPButton.ButtonType.Restore;
            Transform sense = ui.Btns[(int)BUTTON.SENSITIVE].transform;
            ui.DragSenseSlider = Kit.Add<Slider>(sense, "DragSenseSlider");
            // A maximum of 2 with whole numbers gives the slider values 0, 1 and 2, one for each
            // of the three drag gaps in DataManager.
            ui.DragSenseSlider.maxValue = 2;
            ui.DragSenseSlider.wholeNumbers = true;
            // The listener is added as a persistent one through the editor event tools, not as a
            // runtime listener.
            UnityEventTools.AddPersistentListener(ui.DragSenseSlider.onValueChanged, ui.DragSenseChanged);
            ui.DragSenseText = Kit.Add<Text>(sense, "DragSenseText");
            ui.SensitiveArrow = Kit.Obj("SensitiveArrow", sense);
            ui.SoundOptionObj = Children(Kit.Obj("SoundOption", sense), "SoundOn", "SoundOff");

            ui.conditionObj = Kit.Obj("Condition", panel);
            Transform cond = ui.conditionObj.transform;
            ui.worldText = Kit.Add<Text>(cond, "WorldText");
            ui.moneyGauge = Kit.Add<Image>(cond, "Gauge");
            ui.bestScoreText = Kit.Add<Text>(Kit.Obj("BestScore", cond).transform, "BestScoreText");
            ui.priceText = Kit.Add<Text>(Kit.Obj("Price", cond).transform, "PriceText");
            // ComingText starts hidden, and its text is fixed here.
            ui.ComingText = Kit.Add<Text>(panel, "ComingText", false);
            ui.ComingText.text = "COMING SOON";
            ui.PlayButtonObj = Children(Kit.Obj("PlayButton", panel), "Play", "Locked");
            ui.BlockIcons = new GameObject[3];
            for (int i = 0; i < ui.BlockIcons.Length; i++) ui.BlockIcons[i] = Kit.Obj("BlockIcon" + (i + 1), panel);

            // The chapter list starts hidden. Each of its four items is wired, so the reference
            // fields of every item get their own children.
            ui.ChapterList = Kit.Obj("ChapterList", panel, false);
            ui.ChapterTitleText = Kit.Add<Text>(ui.ChapterList.transform, "ChapterTitleText");
            ui.ChapterListItems = new ChapterListItem[4];
            for (int i = 0; i < ui.ChapterListItems.Length; i++) Kit.Wire(ui.ChapterListItems[i] = Kit.Add<ChapterListItem>(ui.ChapterList.transform, "Chapter" + (i + 1)));

            // The assignment inside the parentheses stores the new object in UserInfoObj and
            // passes its transform on to the lines below.
            Transform user = (ui.UserInfoObj = Kit.Obj("UserInfo", uiT)).transform;
            ui.IdField = Kit.Add<InputField>(user, "IdField");
            ui.UserProfileImg = Kit.Add<Image>(user, "UserProfileImg");
            ui.TempProfileImg = Kit.Add<Image>(user, "TempProfileImg");
            ui.UseridText = Kit.Add<Text>(user, "UseridText");

            // The match search: slot of enemies, the player's slot, a tutorial hint, "START !".
            Transform search = (ui.SearchObj = Kit.Obj("Search", uiT)).transform;
            // The animator is added disabled, with the search text as its child.
            var textAnim = Kit.Add<Animator>(search, "SearchTextAnim");
            textAnim.enabled = false;
            ui.SearchText = Kit.Add<Text>(textAnim.transform, "SearchText");
            ui.TutorialObj = Kit.Obj("Tutorial", search);
            ui.TutorialObjArr = new GameObject[3];
            for (int i = 0; i < ui.TutorialObjArr.Length; i++) ui.TutorialObjArr[i] = Kit.Obj("Tutorial" + (i + 1), ui.TutorialObj.transform);
            // The enemy slot starts inactive. Its item template sits under the inactive Templates
            // holder, and its grid is a child of the slot.
            ui.EnemySlotEffect = Kit.Add<SlotEffect>(search, "EnemySlot", false);
            ui.EnemySlotEffect.EnemyObject = Kit.Obj("EnemySlotItem", templates, true, typeof(Image));
            ui.EnemySlotEffect.GridTrans = Kit.Obj("Grid", ui.EnemySlotEffect.transform).transform;
            ui.PlayerSlotImage = Kit.Add<Image>(Kit.Obj("PlayerSlot", search).transform, "PlayerSlotImage");

            // Each popup starts inactive with one Text child named after it, such as
            // DailyRewardText, which comes back through out. Only some popups get fixed text here.
            ui.DailyRewardObj = Popup(uiT, "DailyReward", out ui.DailyRewardValueText);
            ui.BuyThemePopupObj = Popup(uiT, "BuyThemePopup", out ui.buyThemeText);
            ui.PassThemePopupObj = Popup(uiT, "PassThemePopup", out ui.passThemeText);
            ui.buyItemPopupObj = Popup(uiT, "BuyItemPopup", out ui.buyItemText);
            ui.NoStarItemPopupObj = Popup(uiT, "NoStarItemPopup", out Text noStarItem);
            noStarItem.text = "NOT ENOUGH STARS";
            ui.NoStarPopupObj = Popup(uiT, "NoStarPopup", out Text noStar);
            noStar.text = "NOT ENOUGH STARS";
            ui.QuitPopupObj = Popup(uiT, "QuitPopup", out Text quit);
            quit.text = "QUIT GAME?";
            ui.NoAdsPopupObj = Popup(uiT, "NoAdsPopup", out Text noAdsText);
            noAdsText.text = "REMOVE ADS?";
            GameObject ok = Kit.Obj("OK_Btn", ui.NoAdsPopupObj.transform, true, typeof(Button), typeof(Ricimi.AnimatedButton), typeof(IAPButton));
            Children(ok, "Circle", "Circle_Off");
            var noAdsIap = ok.GetComponent<IAPButton>();
            noAdsIap.productId = "com.pritavel.intothewild_noads";

            // The store: profile and star pages, paging buttons, the preview of the equipped profile.
            var store = ui.StoreCtrl = Kit.Add<StoreControl>(canvas, "Store");
            // StoreUI and both pages start inactive. Page 0 holds the profile grid, and page 1
            // holds the star and ads grids.
            Transform storeUI = Kit.Obj("StoreUI", store.transform, false).transform;
            store.StoreShowObj = new[] { storeUI.gameObject };
            store.StorePages = new[] { Kit.Obj("ProfilePage", storeUI, false), Kit.Obj("StarPage", storeUI, false) };
            store.ProfileGrid = Kit.Obj("ProfileGrid", store.StorePages[0].transform).transform;
            store.DiamondGrid = Kit.Obj("StarGrid", store.StorePages[1].transform).transform;
            store.AdsGrid = Kit.Obj("AdsGrid", store.StorePages[1].transform).transform;
            store.StoreBlocker = Kit.Obj("StoreBlocker", storeUI, false);
            store.LeftBtn = Kit.Obj("LeftBtn", storeUI);
            store.RightBtn = Kit.Obj("RightBtn", storeUI);
            store.NoAdsBtn = noAds;
            Transform preview = Kit.Obj("Preview", storeUI).transform;
            store.PreviewImage = Kit.Add<Image>(preview, "PreviewImage");
            store.PreviewName = Kit.Add<Text>(preview, "PreviewName");
            // The store shows four items per page.
            store.PageTotalItemCount = 4;
            // The profile item is built once as a wired template under Templates, and the store
            // gets its GameObject to copy.
            var profileItem = Kit.Add<CharacterGridItem>(templates, "ProfileItem");
            Kit.Wire(profileItem);
            store.ProfileGridItem = profileItem.gameObject;
            UnityEventTools.AddPersistentListener(restore.onTransactionsRestored, store.RestoreFinished);
            UnityEventTools.AddPersistentListener(noAdsIap.onPurchaseComplete, store.NoAdsBuySuccess);
            UnityEventTools.AddPersistentListener(noAdsIap.onPurchaseFailed, store.NoAdsBuyFailed);

            // Wire fills only reference fields that are still empty, so every value set above is
            // kept. It skips arrays, which is why Btns, BlockIcons and the other arrays are filled
            // by hand.
            Kit.Wire(ui); // the rest: title, tap screen, diamond text...
            // Activating the root runs the scene's wake-up for the whole finished hierarchy.
            root.gameObject.SetActive(true);
        }

        // Gives an object two children (index 0 shown, 1 hidden), for the code that switches them by index or name.
        static GameObject Children(GameObject go, string on, string off)
        {
            // Child 0 is active and child 1 inactive.
            Kit.Obj(on, go.transform);
            Kit.Obj(off, go.transform, false);
            return go;
        }

        static GameObject Popup(Transform parent, string name, out Text text)
        {
            GameObject popup = Kit.Obj(name, parent, false);
            text = Kit.Add<Text>(popup.transform, name + "Text");
            return popup;
        }
    }

    public static partial class Prefabs
    {
        /// <summary>
        /// The names, conditions and values arrays are parallel by index; for example, index 1
        /// gives BEAR, bought with DIAMOND for a value of 100.
        /// </summary>
        public static CharacterItemInfo[] StoreProfiles(Transform holder)
        {
            string[] names = { "FOX", "BEAR", "OWL", "WOLF", "DEER", "RABBIT" };
            var conditions = new[] { CharacterItemInfo.BUY_CONDITION.NONE, CharacterItemInfo.BUY_CONDITION.DIAMOND, CharacterItemInfo.BUY_CONDITION.DIAMOND,
                CharacterItemInfo.BUY_CONDITION.DIAMOND, CharacterItemInfo.BUY_CONDITION.DAILY, CharacterItemInfo.BUY_CONDITION.FACEBOOK_LOGIN };
            int[] values = { 0, 100, 200, 300, 3, 0 };
            var profiles = new CharacterItemInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var p = profiles[i] = Kit.Add<CharacterItemInfo>(holder, "Profile " + names[i]);
                p.CharacterName = names[i];
                // Each sprite is named after its character, so the sprite that DataManager looks
                // up by name can be recognised in output.
                p.CharacterSpr = new Sprite { name = names[i] };
                p.Condition = conditions[i];
                p.ConditionValue = values[i];
            }
            return profiles;
        }

        // Star packs: IAP buttons on the catalog's products; the purchase result goes to the item.
        public static DiaGridItem[] StoreDiamonds(Transform holder)
        {
            // Each count names a pack object, such as Stars550, and ends its product id.
            int[] counts = { 100, 550, 1200, 2500 };
            var items = new DiaGridItem[counts.Length];
            for (int i = 0; i < counts.Length; i++)
            {
                // Both components are added before Wire, so Wire sees the item's fields on an
                // object that already exists.
                GameObject go = Kit.Obj("Stars" + counts[i], holder, true, typeof(IAPButton), typeof(DiaGridItem));
                var item = items[i] = go.GetComponent<DiaGridItem>();
                Kit.Wire(item);
                item.DiaCount = counts[i];
                var iap = go.GetComponent<IAPButton>();
                iap.productId = "com.pritavel.intothewild_stars" + counts[i];
                // A purchase result reaches the item through these persistent listeners.
                UnityEventTools.AddPersistentListener(iap.onPurchaseComplete, item.PurchaseSuccess);
                UnityEventTools.AddPersistentListener(iap.onPurchaseFailed, item.PurchaseFailed);
            }
            return items;
        }

        public static DiaAdsRewardItem[] DiaAdsRewards(Transform holder)
        {
            // With i running from 0 to 1, the rewards are 10 with a TimeGap of 1800, then 20 with
            // a TimeGap of 3600.
            var items = new DiaAdsRewardItem[2];
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i] = Kit.Obj("AdsReward" + (i + 1), holder, true, typeof(Button), typeof(DiaAdsRewardItem)).GetComponent<DiaAdsRewardItem>();
                Kit.Wire(item);
                item.DiaReward = 10 * (i + 1);
                item.TimeGap = 1800 * (i + 1);
            }
            return items;
        }
    }
}
