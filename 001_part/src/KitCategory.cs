/*
 * Holds one kit category: its id, display name, order and the ids of the kits it lists. It also
 * decides whether the category should appear at all and whether a kit belongs to it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

[System.Serializable]
public class KitCategory
{
	public string Id;
	public string Name;
	public int Order;
	public bool IsDeleted;
	public bool ReloadListOnSelectCard;

	/// <summary>
	/// Starts as an empty array rather than null, so IsValid and ContainsKit can read Length and
	/// Contains before any ids are assigned.
	/// </summary>
	public int[] KitIds = new int[0];
	public bool WantsOtherCards = true;
	public bool HideIfHasNoKits = true;


	public KitCategory() {}

	/// <summary>
	/// Copies only id, name, deleted flag and order from the data record, so KitIds,
	/// WantsOtherCards and HideIfHasNoKits keep their default values.
	/// </summary>
	public KitCategory(KitCategoryData data)
	{
		Id = data.id;
		Name = data.name;
		IsDeleted = data.isDeleted;
		Order = data.order;
	}


	public bool IsValid {
		get {
			// A deleted category is never valid. Otherwise an empty KitIds hides it only when
			// HideIfHasNoKits is set; for example, a category with zero kits and HideIfHasNoKits
			// false still counts as valid.
			return !IsDeleted && (!HideIfHasNoKits || KitIds.Length > 0);
		}
	}

	public bool ContainsKit(Kit kit)
	{
		// The "downloaded" category has no fixed id list; membership comes from the kit's own
		// downloaded state.
		if (Id == "downloaded")
			return kit.IsDownloaded;

		else
			return KitIds.Contains(kit.Id);
	}
}
