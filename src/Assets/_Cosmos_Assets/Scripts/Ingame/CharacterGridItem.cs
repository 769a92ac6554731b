/*
 * Drives one selectable character tile in the lobby store. Initialize copies the item's condition,
 * value and name, sets the sprite and calls UpdateData to colour the tile by whether it is the
 * current character. BuyClick either equips an unlocked character or routes a locked one to the
 * buy popup, whose confirm button comes back through BuyPopupOkClick to BuyAction. Diamonds,
 * unlocked characters and the current character all live in DataManager, so tiles share that state
 * rather than holding their own.
 */
using UnityEngine;


using UnityEngine.UI;



public class CharacterGridItem : MonoBehaviour
{
    public Image CharacterSpr;

    public GameObject ConditionObj;

    public Text EquipText;

    public GameObject HasCheckObj;

    public Image BG;


    /// <summary>
    /// Set by Initialize; UpdateData, BuyClick and the buy helpers all read it, so Initialize must
    /// run before any of them.
    /// </summary>
    private CharacterItemInfo info = null;

    public CharacterItemInfo.BUY_CONDITION Condition { get; private set; }
    public string Name { get; private set; }
    public int ConditionValue { get; private set; }
    public void Initialize(CharacterItemInfo charInfo)
    {
        transform.name = charInfo.CharacterName;

        info = charInfo;
        Condition = info.Condition;
        ConditionValue = info.ConditionValue;
        Name = info.CharacterName;
        CharacterSpr.sprite = charInfo.CharacterSpr;
        UpdateData();
    }

    public void SetEquiped()
    {
        // While FacebookController.IsLoggedIn is true the equipped label is not shown; BuyClick is
        // blocked by the same check.
        if (FacebookController.IsLoggedIn)
            return;


        EquipText.text = "EQUIPED";
        EquipText.gameObject.SetActive(true);
        BG.color = Color.white;

    }

    public void UpdateData()
    {
        // Cleared first so a tile that is no longer the current character loses its old label.
        EquipText.text = string.Empty;
        if (DataManager.Instance.CurrentCharacter == info.CharacterName)
        {
            BG.color = Color.white;
            SetEquiped();
        }
        else
        {
            // Tiles that are not the current character get this fixed RGB colour instead of white.
            BG.color = new Color(66.0f / 255.0f, 103.0f / 255.0f, 178.0f / 255.0f);
        }

    }

    public void BuyClick()
    {
        if (FacebookController.IsLoggedIn)
            return;
        // Only a locked character with a buy condition enters the purchase path; NONE or an
        // already opened character goes straight to equipping.
        if (info.Condition != CharacterItemInfo.BUY_CONDITION.NONE && !DataManager.Instance.HasOpenCharacterData(info.CharacterName))
        {
            if (CanBuyCharacter())
                LobbyManager.Instance.BuyPopupOpen(this);
            else if (info.Condition == CharacterItemInfo.BUY_CONDITION.DIAMOND)
                LobbyManager.Instance.UImanager.ShowNoStarItemPopup(true);
            // Rechecked because CanBuyCharacter can unlock a DAILY character as a side effect
            // while still returning false, in which case the click goes on to equip it; a diamond
            // purchase instead waits for the popup.
            if (!DataManager.Instance.HasOpenCharacterData(info.CharacterName))
                return;
        }
        DataManager.Instance.SetCurrentCharacter(info.CharacterName);
        DataManager.Instance.SetUserImg(info.CharacterSpr);
        LobbyManager.Instance.UImanager.TempProfileImg.sprite = DataManager.Instance.GetCurrentCharacterSpr();
        LobbyManager.Instance.UImanager.StoreCtrl.UpdateProfileGridItem();
        LobbyManager.Instance.UImanager.StoreCtrl.SetPreviewCharacter(this);
    }

    public void BuyPopupOkClick()
    {
        // BuyAction charges and unlocks first, so the stage and profile refreshes see the new
        // state.
        BuyAction();
        LobbyManager.Instance.UImanager.StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
        LobbyManager.Instance.UImanager.StoreCtrl.UpdateProfileGridItem();
    }
    private bool CanBuyCharacter()
    {
        switch (info.Condition)
        {
            case CharacterItemInfo.BUY_CONDITION.DIAMOND:
                if (DataManager.Instance.Diamond >= info.ConditionValue)
                {
                    return true;
                }
                break;
            case CharacterItemInfo.BUY_CONDITION.DAILY:
                // When the daily count reaches ConditionValue the character is unlocked here
                // directly, but the method still returns false, so no popup opens.
                int count = DataManager.Instance.LoadDailyCount();
                if (count >= info.ConditionValue)
                {
                    if (!DataManager.Instance.HasOpenCharacterData(info.CharacterName))
                    {
                        DataManager.Instance.SaveOpenCharacter(info.CharacterName);
                    }
                }
                break;
            case CharacterItemInfo.BUY_CONDITION.FACEBOOK_LOGIN:
                break;
        }
        return false;
    }

    private void BuyAction()
    {
        switch (info.Condition)
        {
            case CharacterItemInfo.BUY_CONDITION.DIAMOND:
                // The price is passed as a negative change, e.g. a ConditionValue of 300 becomes
                // -300.
                DataManager.Instance.UpdateDiamondData(-(info.ConditionValue), TrackController.INGAME_MONEY.PURCHASE_PROFILE);
                DataManager.Instance.SaveOpenCharacter(info.CharacterName);
                LobbyManager.Instance.UImanager.UpdateDiamond();
                break;
            case CharacterItemInfo.BUY_CONDITION.DAILY:
                break;
            case CharacterItemInfo.BUY_CONDITION.FACEBOOK_LOGIN:
                break;
        }
    }
}
