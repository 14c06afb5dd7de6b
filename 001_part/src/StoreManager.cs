using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class StoreManager : MonoBehaviour
{
    public static StoreManager Instance;

    [Header("Packages")]
    [SerializeField] private CoinsPackage[] coinsPackages = new CoinsPackage[0];
    [SerializeField] private GemsPackage[] gemsPackages = new GemsPackage[0];

    [HideInInspector]
    public UnityEvent onUpdatePricing = new UnityEvent();

    private bool isUpdatingPricing;

    public CoinsPackage[] CoinsPackages { get { return coinsPackages; } }
    public GemsPackage[] GemsPackages { get { return gemsPackages; } }

    // Null until the server answers; power-ups are not for sale before that.
    public StorePricingData PricingData { get; private set; }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        UpdatePricing();
    }

    // Called again when the store opens while the pricing could not be loaded yet.
    public void UpdatePricing()
    {
        if (isUpdatingPricing)
        {
            return;
        }

        isUpdatingPricing = true;

        StartCoroutine(API.GetStorePricing(data =>
        {
            isUpdatingPricing = false;
            PricingData = data;
            UpdateCoinsPackages();
            onUpdatePricing.Invoke();
        }, error =>
        {
            isUpdatingPricing = false;
            Debug.Log("STORE: Could not load the pricing.");
        }));
    }

    // The server's coin offers fill the coin packages in order: what they cost and how many coins
    // they give.
    void UpdateCoinsPackages()
    {
        var prices = PricingData.currencyPrices.Where(x => x.amount.type == StorePriceType.Coins).ToArray();

        for (int i = 0; i < coinsPackages.Length && i < prices.Length; i++)
        {
            coinsPackages[i].price = prices[i].price;
            coinsPackages[i].coinsToReceive = prices[i].amount.value;
        }
    }

    public void PurchasePowerUp(PowerUp powerUp)
    {
        if (!powerUp.AvailableForPurchase)
        {
            return;
        }

        Purchase(powerUp, powerUp.LocalizedName, () => GrantPowerUp(powerUp));
    }

    public void PurchaseCoinsPackage(CoinsPackage package)
    {
        string name = LanguageManager.Format("app_store_coin_count", package.coinsToReceive);

        Purchase(package, name, () =>
        {
            WalletManager.Instance.Coins += package.coinsToReceive;
            AlertManager.Instance.ShowReceiveCoins(package.coinsToReceive);
        });
    }

    // Coins are taken by the confirm alert, one per flying coin, before onPurchase runs. There is
    // no confirm alert for gems: they are taken at once.
    void Purchase(StoreItem item, string name, Action onPurchase)
    {
        int value = item.price.value;

        if (item.price.type == StorePriceType.Coins)
        {
            AlertManager.Instance.TryPurchaseWithCoins(name, value, onPurchase);
        }
        else if (item.price.type == StorePriceType.Gems)
        {
            if (value > WalletManager.Instance.Gems)
            {
                AlertManager.Instance.ShowNotEnoughGems();
                return;
            }

            WalletManager.Instance.Gems -= value;
            onPurchase();
        }
    }

    // An active power-up gets its purchaseCount more uses. A passive one gets purchaseSeconds more
    // time, and its Duration (the progress bar's full length) becomes the whole time left.
    void GrantPowerUp(PowerUp powerUp)
    {
        var activePowerUp = powerUp as PowerUpActive;
        var passivePowerUp = powerUp as PowerUpPassive;

        if (activePowerUp != null)
        {
            activePowerUp.UseCount += activePowerUp.purchaseCount;
        }
        else if (passivePowerUp != null)
        {
            long seconds = passivePowerUp.SecondsToExpire + passivePowerUp.purchaseSeconds;
            passivePowerUp.SecondsToExpire = seconds;
            passivePowerUp.Duration = (int)seconds;
        }

        PowerUpsManager.Instance.ValidatePowerUp(powerUp, true);
    }
}
