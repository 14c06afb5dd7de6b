/*
 * A store item, typed "gems", that holds a gem count and reports the Android id as its purchase
 * id.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class GemsPackage : StoreItem
{
	public string androidPurchaseId;
	public string iOSPurchaseId;

	public int gems;
    

    public string PurchaseId { get { return androidPurchaseId; } }

    public override string TypeIdentifier { get { return "gems"; } }
}
