/*
 * Holds plain serializable shapes for users, kit scores, categories, rankings, seasons and
 * purchases. They nest: a ranking holds score items, and each item holds a user.
 */
using System;


[Serializable]
public class UserData {
    public string name;
    public string imageUrl;
    public int coins;
    public string username;
    public string email;
    public string id;
    
}

[Serializable]
public class KitScoreData {
    public int kitId;
    public int score;
    public float hits;
}

[Serializable]
public class KitCategoryData {
    public string id;
    public string name;
    public int order;
    public bool isDeleted;
}

[Serializable]
public class RankingData {
    public RankItemData[] highScores;
    public RankItemUser userScore;
    /// <summary>
    /// countScores and seasonEndsAt are plain ints, kept as the data provides them.
    /// </summary>
    public int countScores;
    public int seasonEndsAt;
    
}

[Serializable]
public class SeasonRankingData {
    public SeasonData season;
    public RankItemUser seasonUser;
    public int seasonCount;
    public int seasonRecordCount;
}

[Serializable]
public class SeasonData {
    public string id;
    public int number;
    public string startsAt;
    public string endsAt;
    
    public RankItemData[] seasonRankings;

    /// <summary>
    /// Both dates are parsed on every read with the current culture's rules, and DateTime.Parse
    /// throws on null or text it cannot parse.
    /// </summary>
    public DateTime StartDate => DateTime.Parse(startsAt);
    public DateTime EndDate => DateTime.Parse(endsAt);
}

[Serializable]
public class RankItemUser {
    public int ranking;
    /// <summary>
    /// The ranking value sits apart from the score item, so the same RankItemData shape serves
    /// lists and the user's own entry.
    /// </summary>
    public RankItemData score;
}

[Serializable]
public class RankItemData {
    public int score;
    public int kitId;
    public string id;
    public float hits;
    public string imageUrl;
    public UserData user;
}

[Serializable]
public class PurchaseData {
    public int kitId;
    public string id;
}
