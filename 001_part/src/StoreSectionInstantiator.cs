/*
 * Builds the cards for one store section. Start picks the item array for sectionType from the
 * power-ups or store manager. Each item then gets a card cloned from cardPrefab, which is
 * reparented into cardsContainer, given its item and recorded in cards so ClearCards can destroy
 * it later. The methods are virtual, so subclasses can change how items or cards are produced.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StoreSectionInstantiator : MonoBehaviour
{
    public GameObject cardPrefab;
    public RectTransform cardsContainer;

    public enum SectionType { PassivePowerUps, ActivePowerUps, CoinsPackages, GemsPackages };

    public SectionType sectionType;
    public StorePriceIcon[] priceIcons;

    protected List<StoreCard> cards = new List<StoreCard>();

    protected virtual void Start()
    {
        StoreItem[] items = null;

        switch(sectionType)
        {
            case SectionType.PassivePowerUps:
                items = PowerUpsManager.Instance.PassivePowerUps;
                break;

            case SectionType.ActivePowerUps:
                items = PowerUpsManager.Instance.ActivePowerUps;
                break;

            case SectionType.CoinsPackages:
                items = StoreManager.Instance.CoinsPackages;
                break;

            case SectionType.GemsPackages:
                items = StoreManager.Instance.GemsPackages;
                break;
        }

        // ToArray makes a new array, so the loop does not walk the manager's own array.
        InstantiateCards(items.ToArray());
    }

    protected virtual void InstantiateCards(StoreItem[] items)
    {
        foreach (StoreItem item in items)
        {
            InstantiateCard(item);
        }
    }

    /// <summary>
    /// Creates a card without an item; the overload below assigns one.
    /// </summary>
    protected virtual StoreCard InstantiateCard()
    {
        GameObject obj = Instantiate(cardPrefab);
        obj.transform.MoveToParentAndReset(cardsContainer);

        StoreCard card = obj.GetComponent<StoreCard>();

        cards.Add(card);

        return card;
    }

    protected virtual StoreCard InstantiateCard(StoreItem info)
    {
        StoreCard card = InstantiateCard();
        card.SetStoreItem(info);

        return card;
    }

    /// <summary>
    /// Destroys each card's GameObject and then empties the list, so a following InstantiateCards
    /// starts from an empty section.
    /// </summary>
    protected void ClearCards()
    {
        foreach (StoreCard card in cards)
        {
            Destroy(card.gameObject);
        }

        cards.Clear();
    }
}
