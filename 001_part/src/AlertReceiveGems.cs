/*
 * Gem reward alert; its amount range runs from the fewest to the most gems in any store gem
 * package.
 */
using UnityEngine;
using System.Linq;

public class AlertReceiveGems : AlertReceiveRewards {
    public override float MinAmount {
        get {
            return StoreManager.Instance.GemsPackages.Select(x => x.gems).Min();
        }
    }
    public override float MaxAmount {
        get {
            return StoreManager.Instance.GemsPackages.Select(x => x.gems).Max();
        }
    }
}
