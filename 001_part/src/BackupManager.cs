using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps a copy of the wallet and the active power-ups on the player's account, so they follow the
/// account from one device or session to the next.
/// </summary>
public class BackupManager : MonoBehaviour
{
    public static BackupManager Instance;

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
    /// The request takes the session token when it starts, so a logout right after still saves to
    /// the account being left.
    /// </summary>
    public void SaveClientData()
    {
        var data = new ClientData
        {
            coins = WalletManager.Instance.Coins,
            gems = WalletManager.Instance.Gems,
            activePowerUps = PowerUpsManager.Instance.OwnedActivePowerUps
                .Select(x => new ClientDataPowerUpActive { id = x.Id, count = x.UseCount }).ToArray()
        };

        StartCoroutine(API.PostClientData(data, () => { }));
    }

    /// <summary>
    /// An account without a saved backup (or a failed request) leaves the local data as it is.
    /// </summary>
    public void RestoreClientData()
    {
        StartCoroutine(API.GetClientData(OnGetClientData));
    }

    void OnGetClientData(ClientData data)
    {
        WalletManager.Instance.Coins = data.coins;
        WalletManager.Instance.Gems = data.gems;

        if (data.activePowerUps == null)
            return;

        foreach (var item in data.activePowerUps)
        {
            var powerUp = PowerUpsManager.Instance.GetActive(item.id);
            if (powerUp == null)
                continue;

            powerUp.UseCount = item.count;
            PowerUpsManager.Instance.ValidatePowerUp(powerUp, true);
        }
    }
}
