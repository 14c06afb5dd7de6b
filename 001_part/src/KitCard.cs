/*
 * Shows one kit as a table row: UpdateContent copies the kit's labels, price, stars and king info
 * into the UI and picks which badges to show. The card subscribes to KitsManager's list-update and
 * purchase events in Start, drops them in OnDestroy, and refreshes when they concern its kit.
 * Present and GoAway slide the content with DOTween sequences kept in a UniqueAnimations helper.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KitCard : TableViewRow
{
    public RectTransform content;
    public Image background;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI artistLabel;
    public TextMeshProUGUI songLabel;
    public TextMeshProUGUI priceLabel;
    public StarsProgress starsProgress;
    public GameObject lockedContainer;
    public GameObject premiumContainer;
    public GameObject priceContainer;
    public GameObject newContainer;
    public KitCardKing kingInfo;

    private UniqueAnimations animations;

    [HideInInspector]
    public Kit kit;


    private void Awake()
    {
        animations = UniqueAnimations.Create(gameObject);
    }

    void Start()
    {
        KitsManager.Instance.onKitsUpdated.AddListener(OnKitsUpdated);
        KitsManager.Instance.onPurchaseKit.AddListener(OnPurchaseKit);
    }

    void OnKitsUpdated()
    {
        // Like a purchase event, a list update may reach a card that has no kit yet.
        if (kit != null) {
            UpdateContent();
        }
    }

    void OnPurchaseKit(Kit kit)
    {
        // Purchases of other kits are ignored, as is any purchase while no kit is assigned.
        if (this.kit == null || this.kit.Id != kit.Id) {
            return;
        }

        UpdateContent();
    }

    public void UpdateContent()
    {
        nameLabel.text = kit.Name.ToUpper();
        artistLabel.text = kit.AuthorName;
        songLabel.text = kit.MusicTitle;
        priceLabel.text = kit.Price.ToCoinsString();
        kingInfo.kit = kit;
        kingInfo.UpdateContainers();
        starsProgress.StarCount = kit.Stars;

        // Reset containers

        priceContainer.SetActive(false);
        lockedContainer.SetActive(false);
        premiumContainer.SetActive(false);

        // Common state

        background.color = kit.ColorBackground;
        newContainer.SetActive(kit.IsNew);

        // Clears any slide offset left by Present or GoAway.
        content.anchoredPosition = Vector2.zero;
        // Subscribers see no lock, premium or price badge, since all three were just hidden.
        if (InAppPurchaseManager.Instance.IsSubscribed) {
            return;
        }

        lockedContainer.SetActive(kit.IsPremium || kit.IsLocked);

        // A premium kit that is also locked shows the premium badge, not the price.
        if (kit.IsPremium) {
            premiumContainer.SetActive(true);
        } else if (kit.IsLocked) {
            priceContainer.SetActive(true);
        }
    }

    public void PrepareForPresent()
    {
        content.anchoredPosition += Vector2.left * 1000f;
    }

    /// <summary>
    /// After the delay, the content eases from 1000 units left back to zero over 0.6 seconds.
    /// </summary>
    public void Present(float delay)
    {
        animations.Reset();

        // Preparation
        PrepareForPresent();

        // Present
        animations.Add(DOTween.Sequence()
                              .AppendInterval(delay)
                              .Append(content.DOAnchorPos(Vector2.zero, 0.6f).SetEase(Ease.OutCubic)));
    }

    public void GoAway(float delay)
    {
        animations.Reset();

        const float gradToRad = Mathf.PI / 180f;
        float angle = 3f * gradToRad;
        // A 3 degree direction times -1000 sends the content to about (-998.6, -52.3), left and
        // slightly down.
        Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

        animations.Add(
            DOTween.Sequence()
                .AppendInterval(delay)
                .Append(content.DOAnchorPos(direction * -1000f, 0.4f)
                               .SetEase(Ease.InCubic)).Play());
    }

    public void DidOpenKit()
    {
        newContainer.SetActive(false);
    }

    public void Select()
    {
        KitCardsController.Instance.OpenKit(kit);
    }

    void OnDestroy()
    {
        if (KitsManager.Instance != null) {
            KitsManager.Instance.onPurchaseKit.RemoveListener(OnPurchaseKit);
            KitsManager.Instance.onKitsUpdated.RemoveListener(OnKitsUpdated);
        }
    }
}
