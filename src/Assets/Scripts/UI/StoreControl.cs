/*
 * Drives the lobby store panel with a profile page and a diamond page. OpenStore hides every page,
 * and the page opener then shows its page, computes the page count, builds grid items from
 * DataManager's arrays on first use and activates only the current page's slice. LeftClick and
 * RightClick wrap the page index and reapply that slice. The profile and diamond item lists are
 * cached until CloseStore destroys them, so the next open rebuilds them. The no-ads button follows
 * DataManager's no-ads flag after start, restore and purchase callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class StoreControl : MonoBehaviour
{
    public enum PAGE : int
    {
        PROFILE = 0,
        DIAMOND,
        NONE
    }

    public GameObject[] StoreShowObj;
    public GameObject ProfileGridItem;     // 캐릭터 갤러리 리스트 아이템.
    public GameObject DiamondGridItem;     // 다이아 갤러리 리스트 아이템.
    public Transform ProfileGrid;         // 캐릭터 갤러리의 그리드 부모.
    public Transform DiamondGrid;         // 다이아 갤러리의 그리드 부모.
    public Transform AdsGrid;
    public GameObject[] StorePages;

    public GameObject StoreBlocker;
    public GameObject LeftBtn;
    public GameObject RightBtn;
    public GameObject NoAdsBtn;

    [Space(10)]
    [Header("현재 장착중인 프로필 이미지")]
    public Image PreviewImage;
    public Text PreviewName;

    [Space(10)]
    public int PageTotalItemCount;

    private List<CharacterGridItem> profileGridItemList;
    private List<DiaGridItem> diamondGridItemList;
    private List<DiaAdsRewardItem> diaAdsItemList;

    private int currPage;
    private int totalPage;

    public bool NowOpen { get; private set; }
    public PAGE CurrStorePage { get; private set; }

	// Use this for initialization
	void Start () {
        SetNoAdsButton();
    }

    public void OpenStore(PAGE cPage)
    {
        NowOpen = true;
        ActivateBackBlock(false);

        // Hides every entry up to the NONE value, so StorePages must list the pages in PAGE order
        // with at least that many entries.
        for (int i = 0; i < (int)PAGE.NONE; ++i)
            StorePages[i].SetActive(false);

        CurrStorePage = cPage;
        if (CurrStorePage == PAGE.PROFILE)
            OpenProfilePage();
        else if (CurrStorePage == PAGE.DIAMOND)
            OpenDiamondPage();
    }

    /// <summary>
    /// Always resets to the first page. The count rounds up only when there is more than one page's
    /// worth of items. For example, 5 items at 4 per page give 5/4 = 1, plus 1 for the remainder,
    /// so 2 pages. 3 items give 0 pages, which hides the arrows and makes the click handlers return
    /// early. PageTotalItemCount must be positive.
    /// </summary>
    private void SetPage()
    {
        currPage = 0;

        int dSize = (CurrStorePage == PAGE.PROFILE) ? DataManager.Instance.StoreProfiles.Length : DataManager.Instance.StoreDiamonds.Length;
        totalPage =  dSize / PageTotalItemCount;
        if(dSize > PageTotalItemCount && (dSize % PageTotalItemCount != 0))
        {
            ++totalPage;
        }
    }

    private void OpenProfilePage()
    {
        StorePages[(int)CurrStorePage].SetActive(true);
        SetPage();

        for (int i = 0; i < StoreShowObj.Length; ++i)
            StoreShowObj[i].SetActive(true);

        InitProfileItems();

        // Selects the item whose Name matches the equipped character. If none matches, the preview
        // keeps whatever it showed before.
        for (int i=0; i<profileGridItemList.Count; ++i)
        {
            if(DataManager.Instance.CurrentCharacter == profileGridItemList[i].Name)
            {
                SetPreviewCharacter(profileGridItemList[i]);
                break;
            }
        }

        UpdateProfileGridItem();

        LeftBtn.SetActive(totalPage > 1);
        RightBtn.SetActive(totalPage > 1);
        PreviewImage.transform.parent.gameObject.SetActive(true);
    }

    public void SetLocalProfile()
    {
        PreviewImage.sprite = DataManager.Instance.GetCurrentCharacterSpr();
    }

    public void SetPreviewCharacter(CharacterGridItem info)
    {
        // While logged in to Facebook, the user's own picture replaces the character, and the name
        // is blanked.
        if (FacebookController.IsLoggedIn)
        {
            PreviewImage.sprite = DataManager.Instance.UserSpr;
            PreviewName.text = string.Empty;
        }
        else
        {
            PreviewName.text = info.Name;
            PreviewImage.sprite = info.CharacterSpr.sprite;
        }
    }

	/// <summary>
	/// The no-ads flag is updated only on a successful restore, but the button is refreshed either
	/// way, using the same logic as SetNoAdsButton.
	/// </summary>
	public void RestoreFinished(bool success)
	{
		Util.DebugLog("Restore Finished :" + success);
        if (success)
		    DataManager.Instance.SetNoAds(CodelessIAPStoreListener.Instance.IsAlreadyBuyItem("com.pritavel.intothewild_noads"));
        
        NoAdsBtn.transform.Find("On").gameObject.SetActive(!DataManager.Instance.NoAdsActivate);
        NoAdsBtn.transform.Find("Off").gameObject.SetActive(DataManager.Instance.NoAdsActivate);
        NoAdsBtn.GetComponent<Ricimi.AnimatedButton>().enabled = !DataManager.Instance.NoAdsActivate;
	}

    /// <summary>
    /// Items are created only when the list is null, which is the first open or the first open
    /// after ResetGrid. Later calls only toggle visibility.
    /// </summary>
    private void InitProfileItems()
    {
        CharacterItemInfo[] info = DataManager.Instance.StoreProfiles;

        if (profileGridItemList == null)
        {
            profileGridItemList = new List<CharacterGridItem>();

            CharacterGridItem pGrid;

            for (int i=0; i < info.Length; ++i)
            {
                pGrid = Instantiate(ProfileGridItem, ProfileGrid).GetComponent<CharacterGridItem>();
                pGrid.Initialize(info[i]);
                profileGridItemList.Add(pGrid);
            }
        }

        // The visible slice is the half-open range [sIdx, eIdx). For example, page 1 with 4 per
        // page shows items 4 to 7.
        int sIdx = currPage * PageTotalItemCount;
        int eIdx = (currPage * PageTotalItemCount) + PageTotalItemCount;

        for (int i = 0; i < profileGridItemList.Count; ++i)
        {
            if (i < sIdx || i >= eIdx)
            {
                profileGridItemList[i].gameObject.SetActive(false);
                continue;
            }
            
            profileGridItemList[i].gameObject.SetActive(true);
        }
    }

    public void UpdateProfileGridItem()
    {
        for (int i = 0; i < profileGridItemList.Count; ++i)
        {
            profileGridItemList[i].UpdateData();
        }
    }

    private void OpenDiamondPage()
    {
        StorePages[(int)CurrStorePage].SetActive(true);
        SetPage();

        for (int i = 0; i < StoreShowObj.Length; ++i)
            StoreShowObj[i].SetActive(true);

        InitDiamondItems();

        LeftBtn.SetActive(totalPage > 1);
        RightBtn.SetActive(totalPage > 1);

        PreviewImage.transform.parent.gameObject.SetActive(false);

        InitAdsRewardItem();
        UpdateAdsRewardItem();
    }

    /// <summary>
    /// Unlike the profile page, each DataManager entry is itself the prefab that gets instantiated.
    /// </summary>
    private void InitDiamondItems()
    {
        DiaGridItem[] info = DataManager.Instance.StoreDiamonds;

        if (diamondGridItemList == null)
        {
            diamondGridItemList = new List<DiaGridItem>();

            DiaGridItem dGrid;

            for (int i = 0; i < info.Length; ++i)
            {
                dGrid = Instantiate(info[i], DiamondGrid).GetComponent<DiaGridItem>();
                dGrid.Initialize();

                diamondGridItemList.Add(dGrid);
            }
        }

        int sIdx = currPage * PageTotalItemCount;
        int eIdx = (currPage * PageTotalItemCount) + PageTotalItemCount;

        for (int i = 0; i < diamondGridItemList.Count; ++i)
        {
            if (i < sIdx || i >= eIdx)
            {
                diamondGridItemList[i].gameObject.SetActive(false);
                continue;
            }

            diamondGridItemList[i].gameObject.SetActive(true);
        }
    }

    private void UpdateDiamondGridItem()
    {
        for (int i = 0; i < diamondGridItemList.Count; ++i)
        {
            diamondGridItemList[i].UpdateData();
        }
    }

    /// <summary>
    /// Built once and never cleared by ResetGrid, so these items stay alive across closes and only
    /// their timers are refreshed on each open.
    /// </summary>
    private void InitAdsRewardItem()
    {
        DiaAdsRewardItem[] info = DataManager.Instance.DiaAdsRewards;

        if (diaAdsItemList == null)
        {
            diaAdsItemList = new List<DiaAdsRewardItem>();

            DiaAdsRewardItem aGrid;

            for (int i = 0; i < info.Length; ++i)
            {
                aGrid = Instantiate(info[i], AdsGrid).GetComponent<DiaAdsRewardItem>();
                aGrid.Initialize();

                diaAdsItemList.Add(aGrid);
            }
        }
    }

    private void UpdateAdsRewardItem()
    {
        for (int i = 0; i < diaAdsItemList.Count; ++i)
        {
            diaAdsItemList[i].UpdateTimer();
        }
    }

    public void OnProfileClick()
    {
        if (CurrStorePage == PAGE.PROFILE)
            return;

        OpenStore(PAGE.PROFILE);
    }

    public void OnStarClick()
    {
        if (CurrStorePage == PAGE.DIAMOND)
            return;

        OpenStore(PAGE.DIAMOND);
    }

    /// <summary>
    /// Destroys the grid children and nulls the lists, so the Init methods rebuild everything on
    /// the next open.
    /// </summary>
    private void ResetGrid()
    {
        Util.RemoveAllChild(ProfileGrid);
        Util.RemoveAllChild(DiamondGrid);

        if(profileGridItemList != null)
        {
            profileGridItemList.Clear();
            profileGridItemList = null;
        }

        if(diamondGridItemList != null)
        {
            diamondGridItemList.Clear();
            diamondGridItemList = null;
        }
    }

    private void SetNoAdsButton()
    {
        NoAdsBtn.transform.Find("On").gameObject.SetActive(!DataManager.Instance.NoAdsActivate);
        NoAdsBtn.transform.Find("Off").gameObject.SetActive(DataManager.Instance.NoAdsActivate);
        NoAdsBtn.GetComponent<Ricimi.AnimatedButton>().enabled = !DataManager.Instance.NoAdsActivate;
    }

    /// <summary>
    /// The blocker is lowered on both success and failure, so the store becomes usable again
    /// whatever the outcome. The banner is shown only while no-ads is off.
    /// </summary>
    public void NoAdsBuySuccess(Product p)
    {
        Util.DebugLog("No ads buy Success !");
        ActivateBackBlock(false);
        DataManager.Instance.SetNoAds(true);
        LobbyManager.Instance.UImanager.NoadsPopupButtonDeactivate();
        SetNoAdsButton();
		Pritavel.ADxEvent.ADxEvent.Instance.ShowBanner(!DataManager.Instance.NoAdsActivate);
    }

    public void NoAdsBuyFailed(Product p, PurchaseFailureReason r)
    {
        Util.DebugLog("No ads buy Failed : " + r);
        ActivateBackBlock(false);
        SetNoAdsButton();
		Pritavel.ADxEvent.ADxEvent.Instance.ShowBanner(!DataManager.Instance.NoAdsActivate);
    }

    public void ActivateBackBlock(bool activate)
    {
        StoreBlocker.SetActive(activate);
    }

    /// <summary>
    /// Hands the view back to the main camera through the UI manager after hiding the store
    /// objects.
    /// </summary>
    public void CloseStore()
    {
        ResetGrid();

        for (int i = 0; i < StoreShowObj.Length; ++i)
            StoreShowObj[i].SetActive(false);

        LobbyManager.Instance.UImanager.StoreMainCamSwap(true);
        NowOpen = false;
    }

    public void LeftClick()
    {
        if (totalPage == 0)
            return;

        // Adding totalPage before the modulo keeps the index non-negative. For example, page 0 of
        // 3 wraps to 2.
        currPage = (currPage - 1 + totalPage) % totalPage;

        if (CurrStorePage == PAGE.PROFILE)
        {
            InitProfileItems();
            UpdateProfileGridItem();
        }
        else if (CurrStorePage == PAGE.DIAMOND)
        {
            InitDiamondItems();
            UpdateDiamondGridItem();
        }
    }

    public void RightClick()
    {
        if (totalPage == 0)
            return;

        // Wraps forward. For example, page 2 of 3 becomes (2+1+3) % 3 = 0.
        currPage = (currPage + 1 + totalPage) % totalPage;

        if (CurrStorePage == PAGE.PROFILE)
        {
            InitProfileItems();
            UpdateProfileGridItem();
        }
        else if (CurrStorePage == PAGE.DIAMOND)
        {
            InitDiamondItems();
            UpdateDiamondGridItem();
        }
    }
}
