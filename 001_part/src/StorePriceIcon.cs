/*
 * Serializable pairing of a store price currency with the sprite shown for it.
 */
using UnityEngine;

[System.Serializable]
public class StorePriceIcon
{
    public StorePriceType type;
    public Sprite icon;
}
