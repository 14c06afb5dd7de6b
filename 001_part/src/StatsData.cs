/*
 * Holds serializable stats data: a flag for new kits, the current season's number and endsIn
 * value, and a timestamp.
 */
using System;
using UnityEngine;

[Serializable]
public class StatsData {
    public bool hasNewKits;
    public RankingStatsData currentSeason;
    public long timestamp;
}

[Serializable]
public class RankingStatsData {
    public int number;
    public long endsIn;
}
