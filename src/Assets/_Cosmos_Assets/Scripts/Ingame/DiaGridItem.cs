/*
 * Runs one diamond pack in the store grid through an IAPButton on the same object. UpdateData
 * shows the pack size and the store's localized price. OnClick raises the store's back block, and
 * both purchase handlers lower it again. On success the handler also tracks the sale, adds
 * DiaCount diamonds and refreshes the lobby UI.
 */
using UnityEngine;


using UnityEngine.UI;

using UnityEngine.Purchasing;



public class DiaGridItem : MonoBehaviour
{
    public Text PriceText;
    public Text DiaText;
    public Image DiaImage;
    public Image GlowImage;

    [Header("판매 갯수")]
    public int DiaCount;



    public void Initialize()
    {
        UpdateData();
    }

    public void UpdateData()
    {
        IAPButton curIAP = GetComponent<IAPButton>();

        // This needs an IAPButton on this object and a store product registered under its
        // productId.
        Product curPro = CodelessIAPStoreListener.Instance.GetProduct(curIAP.productId);



        DiaText.text = DiaCount.ToString() + " STARS";
        PriceText.text = curPro.metadata.localizedPriceString + " " + curPro.metadata.isoCurrencyCode;
    }




    public void OnClick()
    {
        LobbyManager.Instance.UImanager.StoreCtrl.ActivateBackBlock(true);
    }

    public void PurchaseSuccess(Product p)
    {
        Util.DebugLog("Purchase Success!");

        TrackController.Instance.TrackPurchase(p.definition.id, p.metadata.isoCurrencyCode, (double)p.metadata.localizedPrice);
        
        // Diamonds are granted in the success handler, tagged as a purchase.
        DataManager.Instance.UpdateDiamondData(DiaCount, TrackController.INGAME_MONEY.PURCHASE);
        LobbyManager.Instance.UImanager.UpdateDiamond();
        LobbyManager.Instance.UImanager.StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
        LobbyManager.Instance.UImanager.StoreCtrl.ActivateBackBlock(false);
    }
    public void PurchaseFailed(Product p,PurchaseFailureReason r)
    {
        Util.DebugLog("Purchace failed");
        LobbyManager.Instance.UImanager.UpdateDiamond();
        LobbyManager.Instance.UImanager.StoreCtrl.ActivateBackBlock(false);
    }
}
