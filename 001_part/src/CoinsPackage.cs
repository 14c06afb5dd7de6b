/*
 * Store item of type "coins" holding the coin amount, 50 by default.
 */
using UnityEngine;

public class CoinsPackage : StoreItem
{
    public override string TypeIdentifier => "coins";
    public int coinsToReceive = 50;
}
