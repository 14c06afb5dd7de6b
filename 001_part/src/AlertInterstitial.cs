/*
 * Full-screen subscription offer that shows itself on Start, slides its content up from below the
 * screen edge, and hides once a subscription becomes active. It listens to the purchase manager's
 * subscription updates from Start until OnDestroy. Purchase requests use the manager's monthly
 * subscription id, and hiding destroys the whole object when the slide-out ends.
 */
using DG.Tweening;
using UnityEngine.Purchasing;
using UnityEngine;
using TMPro;

public class AlertInterstitial : Alert {

	public RectTransform ContentTransform;
	public TextMeshProUGUI priceAfterLabel;
	public RectTransform purchaseButton;
	public RectTransform infoButton;

	void Start()
	{
		Show();
		var priceAfterText = LanguageManager.GetText("app_subscription_interstitial_free_after");
		// Every "{0}" in the localized text becomes the monthly product's localized price, or "-"
		// when the product is not found.
		priceAfterText = ReplaceWithProductPrice(priceAfterText, "{0}", InAppPurchaseManager.Instance.MonthSubscriptionId);
		priceAfterLabel.SetText(priceAfterText);

		if(SubscriptionCanvas.Instance == null)
			infoButton.gameObject.SetActive(false);

		if (!ConditionsController.IsRequired)
			purchaseButton.anchoredPosition = Vector2.up * (-450);
		
		InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
	}

	void OnSubscriptionUpdate(bool subscribed)
	{
		if (subscribed)
			Hide();
	}

	string ReplaceWithProductPrice(string text, string tagText, string productId)
	{
		var product = InAppPurchaseManager.Instance.FindProduct(productId);
		var priceText = product != null ? product.metadata.localizedPriceString : "-";
		return text.Replace(tagText, priceText);
	}

	public void ShowSubscriptionCanvas()
	{
		var canvas = SubscriptionCanvas.Instance;
		if (canvas != null)
			canvas.Present(Hide);
	}

	public void ExecutePurchase()
	{
		var productId = InAppPurchaseManager.Instance.MonthSubscriptionId;
		InAppPurchaseManager.Instance.RequestPurchase(productId);
	}

	protected override void AnimateShow()
	{
		OnShowAnimUpdate(0);
		var tweener = DOTween.To(() => 0, OnShowAnimUpdate, 1, 0.4f)
			.SetEase(Ease.OutCubic);
		animations.Add(tweener);
	}

	protected override void AnimateHide()
	{
		var tweener = DOTween.To(() => 1, OnShowAnimUpdate, 0, 0.4f)
			.SetEase(Ease.OutCubic)
			.OnComplete(()=>{ Destroy(gameObject); return; });
		animations.Add(tweener);
	}

	void OnShowAnimUpdate(float time)
	{
		// Content travels its own height plus 40 units: with a 600-unit height it starts at -640
		// and sits at -320 when time is 0.5.
		var height = ContentTransform.rect.height + 40f;
		var position = Mathf.Lerp(-height, 0, time);
		ContentTransform.offsetMin = new Vector2(0, position);
		ContentTransform.offsetMax = new Vector2(0, position);
	}

	void OnDestroy()
	{
		if (InAppPurchaseManager.Instance != null)
			InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
	}
}
