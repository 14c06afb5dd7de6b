/*
 * Coin reward alert; its amount range runs from the smallest to the largest coinsToReceive across
 * the store's coin packages.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class AlertReceiveCoins : AlertReceiveRewards {
    public override float MinAmount {
        get {
            return StoreManager.Instance.CoinsPackages.Select(x => x.coinsToReceive).Min();
        }
    }
    public override float MaxAmount {
        get {
            return StoreManager.Instance.CoinsPackages.Select(x => x.coinsToReceive).Max();
        }
    }
}
