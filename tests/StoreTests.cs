/*
 * Drives the example's lobby store end to end by sending text commands to Commands.Run and then
 * checking the UI objects, DataManager and PlayerPrefs. Each test first starts scene 1 and taps
 * past the start screen through StartLobby, then clicks buttons, pages grids, swipes the stage
 * list or makes purchases. Purchases go through CodelessIAPStoreListener, which declines unless
 * ApproveNextPurchase is set before the call. Every test ends by checking that Host.Errors is
 * empty.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Pritavel.ADxEvent;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The store through the example's lobby: profiles, stars, ad rewards, no-ads, buying a world.
public class StoreTests
{
    /// <summary>
    /// Both properties go back to LobbyManager.Instance on each read, so they always reach the
    /// lobby built by the latest scene start.
    /// </summary>
    static LobbyUIManager UI => LobbyManager.Instance.UImanager;
    static StoreControl Store => UI.StoreCtrl;

    /// <summary>
    /// Lines run one after another in the given order, each passed as a whole to Commands.Run.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    /// <summary>
    /// The start screen is tapped before the extra lines run, so those lines act on the lobby and
    /// not on the start screen.
    /// </summary>
    static void StartLobby(params string[] lines)
    {
        Scenes.Start(1);
        Run("call LobbyUIManager LobbyUIManager.TapStartScreen");
        Run(lines);
    }

    /// <summary>
    /// Kit.Find looks objects up by their scene name. Active is false when the object or any parent
    /// is inactive.
    /// </summary>
    static CharacterGridItem Profile(string name) => Kit.Find(name).GetComponent<CharacterGridItem>();
    static bool Active(string name) => Kit.Find(name).activeInHierarchy;

    [Fact]
    public void Profiles_OpenEquipBuyAndClose()
    {
        // After buying BEAR for 100 the test expects 100 stars left, so AddDiamond leaves 200
        // stars at this point.
        StartLobby("call LobbyUIManager LobbyUIManager.AddDiamond", "call LobbyUIManager LobbyUIManager.StoreClick");
        Assert.False(UI.MainCam.gameObject.activeSelf || Active("LobbyPanel"));
        Assert.True(UI.StoreCam.gameObject.activeSelf && Active("ProfilePage") && Store.LeftBtn.activeSelf);
        // The grid holds six profiles and the first page shows four of them.
        Assert.Equal(new[] { true, true, true, true, false, false }, Store.ProfileGrid.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Assert.Equal("EQUIPED", Profile("FOX").EquipText.text);

        Run("call BEAR CharacterGridItem.BuyClick"); // not bought yet: the buy popup, nothing equipped
        Assert.Equal("BUY WITH 100 STARS?", UI.buyItemText.text);
        Assert.Equal("EQUIPED", Profile("FOX").EquipText.text);
        // Confirming takes 100 of the 200 stars, closes the popup and stores the unlock under
        // OpenCharacter_BEAR.
        Run("call LobbyUIManager LobbyUIManager.PopupBuyOkClick");
        Assert.False(UI.buyItemPopupObj.activeSelf);
        Assert.Equal("100", UI.DiamondText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("OpenCharacter_BEAR"));

        // BEAR is now owned, so a second click equips it instead of buying. The fox loses its
        // label, and the lobby and store previews switch sprites.
        Run("call BEAR CharacterGridItem.BuyClick");
        Assert.Equal("EQUIPED", Profile("BEAR").EquipText.text);
        Assert.Equal("", Profile("FOX").EquipText.text);
        Assert.Equal("BEAR", PlayerPrefs.GetString("CurrentCharacter"));
        Assert.Equal("BEAR", UI.TempProfileImg.sprite.name);
        Assert.Equal("BEAR", Store.PreviewImage.sprite.name);

        Run("call WOLF CharacterGridItem.BuyClick"); // 300 stars, 100 held: the no-star popup
        Assert.True(UI.NoStarItemPopupObj.activeSelf && !UI.buyItemPopupObj.activeSelf);
        Assert.Equal(100, DataManager.Instance.Diamond);
        Assert.Equal(0, PlayerPrefs.GetInt("OpenCharacter_WOLF"));
        Assert.Equal("BEAR", PlayerPrefs.GetString("CurrentCharacter"));

        // Closing the store empties the profile grid, so it is built again the next time the store
        // opens.
        Run("call Store StoreControl.CloseStore");
        Assert.True(UI.MainCam.gameObject.activeSelf && Active("LobbyPanel"));
        Assert.False(UI.StoreCam.gameObject.activeSelf || Active("StoreUI"));
        Assert.Equal(0, Store.ProfileGrid.childCount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Paging_TwoProfilePagesWrap_OneStarPageStays()
    {
        // Pressing left on the first page wraps to the last page, which shows only the fifth and
        // sixth profiles.
        StartLobby("call LobbyUIManager LobbyUIManager.StoreClick", "call Store StoreControl.LeftClick");
        Assert.Equal(new[] { false, false, false, false, true, true }, Store.ProfileGrid.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Run("call Store StoreControl.RightClick");
        Assert.True(Profile("FOX").gameObject.activeSelf);

        // The star catalog fits on one page, so the page arrows are hidden and pressing right
        // changes nothing.
        Run("call Store StoreControl.OnStarClick", "call Store StoreControl.RightClick");
        Assert.False(Active("ProfilePage") || Store.LeftBtn.activeSelf || Store.RightBtn.activeSelf);
        Assert.All(Store.DiamondGrid.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Stars_ShowCatalogPrices_PurchaseDeclinedThenApproved()
    {
        StartLobby("call LobbyUIManager LobbyUIManager.StoreClick", "call Store StoreControl.OnStarClick");
        DiaGridItem[] packs = Store.DiamondGrid.GetComponentsInChildren<DiaGridItem>();
        // Pack order follows the grid children, so labels and prices are compared position by
        // position.
        Assert.Equal(new[] { "100 STARS", "550 STARS", "1200 STARS", "2500 STARS" }, packs.Select(p => p.DiaText.text));
        Assert.Equal(new[] { "$0.99 USD", "$4.99 USD", "$9.99 USD", "$19.99 USD" }, packs.Select(p => p.PriceText.text));

        // Clicking a pack raises the blocker, and the purchase outcome lowers it again. Here the
        // purchase is declined because no approval is set, so no stars are added.
        Run("call Stars550(Clone) DiaGridItem.OnClick");
        Assert.True(Store.StoreBlocker.activeSelf);
        Run("call Stars550(Clone) IAPButton.PurchaseProduct");
        Assert.False(Store.StoreBlocker.activeSelf);
        Assert.Equal(0, DataManager.Instance.Diamond);

        // Console output is captured to read the purchase log. The finally block restores the
        // console even if the call throws.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            // Approval is set right before the purchase it is meant for, and the later tests do
            // the same.
            CodelessIAPStoreListener.ApproveNextPurchase = true;
            Run("call Stars550(Clone) IAPButton.PurchaseProduct");
        }
        finally { Console.SetOut(console); }
        Assert.Equal("550", UI.DiamondText.text);
        Assert.Equal(550, PlayerPrefs.GetInt("Diamond"));
        // The log line holds the product id, the price and the currency of the 550 pack.
        Assert.Contains("purchase com.pritavel.intothewild_stars550 4.99 USD", output.ToString());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AdReward_GivesStarsThenCooldownThenAvailableAgain()
    {
        StartLobby("call LobbyUIManager LobbyUIManager.StoreClick", "call Store StoreControl.OnStarClick");
        var item = Kit.Find("AdsReward1(Clone)").GetComponent<DiaAdsRewardItem>();
        Assert.True(item.On.activeSelf && item.GetComponent<Button>().interactable);

        // One ad reward gives 10 stars and starts a countdown shown in minutes, with the button
        // disabled.
        Run("call AdsReward1(Clone) DiaAdsRewardItem.OnClick");
        Assert.Equal("10", UI.DiamondText.text);
        Assert.EndsWith("MINS", item.GapSeconds.text);
        Assert.True(item.Off.activeSelf && !item.On.activeSelf && !item.GetComponent<Button>().interactable);
        Run("call AdsReward1(Clone) DiaAdsRewardItem.OnClick"); // still cooling down: no ad, no stars
        Assert.Equal(10, DataManager.Instance.Diamond);

        PlayerPrefs.SetInt(item.name, Timer.Instance.GetCurrentSeconds() - 1); // the cooldown has run out
        // After 31 seconds of game time the item shows On again with no countdown text.
        Run("wait 31");
        Assert.True(item.On.activeSelf);
        Assert.Equal("", item.GapSeconds.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NoAds_DeclinedKeepsAds_ApprovedRemovesThemAndRestoreKeepsIt()
    {
        // The popup's purchase and restore both run without approval, so ads stay on: the banner
        // shows and the no-ads button is in its On state.
        StartLobby("call LobbyUIManager LobbyUIManager.ShowNoadsPopup true", "call OK_Btn IAPButton.PurchaseProduct", "call RESTORE_Btn IAPButton.PurchaseProduct");
        GameObject noAds = UI.Btns[(int)LobbyUIManager.BUTTON.NOADS];
        Assert.False(DataManager.Instance.NoAdsActivate);
        Assert.True(noAds.transform.Find("On").gameObject.activeSelf && ADxEvent.Instance.BannerShown);

        CodelessIAPStoreListener.ApproveNextPurchase = true;
        // An approved purchase sets NoAds to 1 and hides the banner. It also turns the lobby
        // button Off and stops its animation, and disables the popup's OK button and hides its
        // circle.
        Run("call OK_Btn IAPButton.PurchaseProduct");
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
        Assert.False(ADxEvent.Instance.BannerShown);
        Assert.True(noAds.transform.Find("Off").gameObject.activeSelf);
        Assert.False(noAds.GetComponent<Ricimi.AnimatedButton>().enabled);
        Transform ok = UI.NoAdsPopupObj.transform.Find("OK_Btn");
        Assert.False(ok.GetComponent<Button>().interactable || ok.Find("Circle").gameObject.activeSelf);

        // Restoring after a purchase leaves no-ads active.
        Run("call RESTORE_Btn IAPButton.PurchaseProduct");
        Assert.True(DataManager.Instance.NoAdsActivate);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BuyTheme_SpendsStarsOpensTheWorld_TooFewStarsShowTheNoStarPopup()
    {
        // A 100-pixel swipe to the left, followed by a 1.5 second wait, moves the stage list to
        // world 2, which is still locked.
        StartLobby("call LobbyUIManager LobbyUIManager.AddDiamond", "touch 500 500", "move 400 500", "release", "wait 1.5",
            "call LobbyUIManager LobbyUIManager.ShowBuyThemePopup true");
        // The text must match exactly, including the line break and the trailing space.
        Assert.Equal("OPEN WORLD 2\nwith 100 STARS ? ", UI.buyThemeText.text);
        Assert.False(LobbyManager.Instance.StageList.GetCurrStage().CanEnterNow());

        // Buying world 2 takes 100 of the 200 stars, stores OpenTheme as 1 and unlocks the current
        // stage and the play button.
        Run("call LobbyUIManager LobbyUIManager.PopupBuyTheme");
        Assert.False(UI.BuyThemePopupObj.activeSelf);
        Assert.Equal("100", UI.DiamondText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("OpenTheme"));
        Assert.True(LobbyManager.Instance.StageList.GetCurrStage().CanEnterNow());
        Assert.Equal("WORLD 2", UI.worldText.text);
        Assert.True(UI.PlayButtonObj.transform.GetChild(0).gameObject.activeSelf);

        Run("touch 500 500", "move 400 500", "release", "wait 1.5", "call LobbyUIManager LobbyUIManager.PopupBuyTheme"); // world 3: 200 stars
        Assert.True(UI.NoStarPopupObj.activeSelf);
        Assert.Equal(100, DataManager.Instance.Diamond);
        Assert.Equal(1, PlayerPrefs.GetInt("OpenTheme"));

        // Swiping right returns to world 2, where every chapter now shows its play state.
        Run("touch 400 500", "move 500 500", "release", "wait 1.5", "call LobbyManager LobbyManager.ShowChapterList");
        Assert.All(UI.ChapterListItems, c => Assert.True(c.PlayOn.activeSelf));
        // Starting chapter 1 loads the scene at build index 2 with stage number 1.
        Run("call Chapter1 ChapterListItem.StartButtonClick", "wait 1");
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, IngameManager.Instance.DataStage.StageNumber);
        Assert.Empty(Host.Errors);
    }
}
