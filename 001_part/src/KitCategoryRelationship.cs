/*
 * Links one kit to one category, with an order and a deleted flag copied from a
 * KitCategoryRelationshipData record.
 */
using UnityEngine;

[System.Serializable]
public class KitCategoryRelationship
{
	public string Id;
	public int Order;
	public int KitId;
	public string CategoryId;
	public bool IsDeleted;

	public KitCategoryRelationship(KitCategoryRelationshipData data)
	{
		Id = data.id;
		KitId = data.kitId;
		CategoryId = data.categoryId;
		Order = data.order;
		IsDeleted = data.isDeleted;
	}
}
