/*
 * Confirmation alert for buying a named product at a coin price, which animates coins from the
 * wallet into the price label. Purchase slides the wallet in, and after 0.3 seconds it locks the
 * buttons and starts the transfer. The transfer's final callback slides the wallet back and
 * reports success through OnButtonSuccess.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class AlertPurchaseWithCoins : Alert
{
    public TextMeshProUGUI descriptionLabel;
    public TextMeshProUGUI priceLabel;
    public WalletController walletController;


    public AnimatedButton purchaseButton;
    public AnimatedButton cancelButton;

    /// <summary>
    /// productName and price are set from code and must be in place before UpdateContent builds the
    /// labels.
    /// </summary>
    [HideInInspector]
    public string productName;

    [HideInInspector]
    public int price;

    protected override void AnimateShow()
    {
        base.AnimateShow();

        var walletRect = walletController.transform as RectTransform;
        walletRect.anchoredPosition = Vector2.up * 80.0f;

    }

    protected override void UpdateContent()
    {
        base.UpdateContent();

        var coinText = LanguageManager.Format("app_store_coin_count", price);

        descriptionLabel.text = LanguageManager.Format("app_store_confirm_purchase_message",
         productName, coinText);
        priceLabel.text = price.ToString();
    }

    void ShowWalletController()
    {
        var walletRect = walletController.transform as RectTransform;

        walletRect.anchoredPosition = Vector2.up * 80.0f;

        //Show it with an animation

        walletRect.DOAnchorPosY(-58,0.4f).SetEase(Ease.OutCubic);
    }

    void LockInterface()
    {
        purchaseButton.Interactable = false;
        cancelButton.Interactable = false;
        forcesButtonClick = true;
    }

    void ExecuteTransaction()
    {
        LockInterface();
        var walletRect = walletController.transform as RectTransform;
        // The first callback removes one coin from the wallet each time it runs. The second shows
        // price minus the received count, so with a price of 5 and a count of 2 the label reads 3.
        TransactionController.Instance.Transfer(walletRect, priceLabel.rectTransform, price, _ =>
        {
            WalletManager.Instance.Coins--;
        },
         count =>
         {
            int currentValue = price - count;
            priceLabel.text = currentValue.ToString();
         }, FinishAnimations
        );
    }

    void FinishAnimations()
    {
        var walletRect = walletController.transform as RectTransform;
        walletRect.DOAnchorPosY(80, 0.4f).SetEase(Ease.OutCubic).OnComplete(OnButtonSuccess);

    }

    //Manual 'OnClick' events
    public void Purchase()
    {
        ShowWalletController();

        // Invoke finds the method by its name, so renaming ExecuteTransaction breaks this call.
        Invoke("ExecuteTransaction", 0.3f);
    }
}
