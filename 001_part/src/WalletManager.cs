using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Persistent singleton over the coin and gem balances kept in UserPreferences; every set fires the
/// matching event.
/// </summary>
public class WalletManager : MonoBehaviour
{
    public static WalletManager Instance;

    public UnityEvent onCoinsChange = new UnityEvent();
    public UnityEvent onGemsChange = new UnityEvent();

    public int Coins
    {
        get { return UserPreferences.GetInt("coins"); }
        set
        {
            UserPreferences.SetInt("coins", value);
            onCoinsChange.Invoke();
        }
    }

    public int Gems
    {
        get { return UserPreferences.GetInt("gems"); }
        set
        {
            UserPreferences.SetInt("gems", value);
            onGemsChange.Invoke();
        }
    }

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

    /// <summary>
    /// A price equal to the balance can be paid.
    /// </summary>
    public bool CanPurchaseWithCoins(int price)
    {
        return price <= Coins;
    }
}
