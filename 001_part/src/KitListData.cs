/*
 * Holds serializable shapes for kit list data, plus GetKitsData, which turns the raw list into Kit
 * objects. The conversion marks a kit as purchased when its id appears in userPurchases and sorts
 * the kits by Order. The other arrays are assigned as they are, with no copying.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class KitsListData {
    public KitData[] kits;
    public KitCategoryData[] categories;
    public KitCategoryRelationshipData[] categoryKits;
    public int[] userPurchases;
    public KitBestScoreData[] bestScores;
    public KitScoreData[] userScores;
    public long timestamp;

    
    
}

[Serializable]
public class GetKitsData {
    public Kit[] kits;
    public KitCategoryData[] categories;
    public KitCategoryRelationshipData[] categoryKits;
    public int[] purchases;
    public KitBestScoreData[] bestScores;
    public KitScoreData[] userScores;
    public long timestamp;


    public GetKitsData(KitsListData data) {
        // A kit counts as purchased only if its id is found in userPurchases. Each kit scans that
        // whole array.
        var list = from x in data.kits select new Kit(x) {IsPurchasedRemote = data.userPurchases.Contains(x.id)};
        // OrderBy is a stable sort, so kits with equal Order keep their incoming order.
        var ordered = list.OrderBy(x => x.Order);
        kits = ordered.ToArray();
        categories = data.categories;
        categoryKits = data.categoryKits;
        purchases = data.userPurchases;
        bestScores = data.bestScores;
        timestamp = data.timestamp;
        userScores = data.userScores;
    }
}

[Serializable]
public class KitCategoryRelationshipData {
    public string id;
    public int order;
    public int kitId;
    public string categoryId;
    public bool isDeleted;
}

[Serializable]
public class KitBestScoreData {
    public int kitId;
    public int score;
    public float hits;
    public UserData user;
}
