/*
 * Base for store items: an id, a price given as currency type and amount, and a sprite. FullId
 * joins TypeIdentifier and Id with "_", so "coins" and "pack1" give "coins_pack1".
 */
using UnityEngine;

[System.Serializable]
public struct StoreItemPrice
{
    public StorePriceType type;
    public int value;

    public StoreItemPrice(StorePriceType type, int value)
    {
        this.type = type;
        this.value = value;
    }
}

public abstract class StoreItem : MonoBehaviour
{
    public string Id;
    public StoreItemPrice price;
    public Sprite storeSprite;

    public abstract string TypeIdentifier { get; }

    public virtual bool AvailableForPurchase
    {
        get
        {
            return true;
        }
    }

    public string FullId
    {
        get
        {
            return TypeIdentifier + "_" + Id;
        }
    }
}
