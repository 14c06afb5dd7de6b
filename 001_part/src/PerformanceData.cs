using System;
using System.Collections.Generic;

/// <summary>
/// How a level was played, sent with the score and replayed for multiplayer opponents. Times are
/// the level's music times (LevelController.MusicTime) in seconds.
/// </summary>
[Serializable]
public class PerformanceData
{
    /// <summary>
    /// The points total after each change.
    /// </summary>
    public List<PerformanceScore> scores = new List<PerformanceScore>();
    /// <summary>
    /// Specials fired from the charged bar.
    /// </summary>
    public List<PerformanceSpecial> specials = new List<PerformanceSpecial>();
    /// <summary>
    /// Active power-ups used, by PowerUp.Id.
    /// </summary>
    public List<PerformancePowerUp> powerUps = new List<PerformancePowerUp>();
}

[Serializable]
public class PerformanceScore
{
    public float time;
    public int score;
}

[Serializable]
public class PerformanceSpecial
{
    public float time;
    public float duration;
}

[Serializable]
public class PerformancePowerUp
{
    public float time;
    public string id;
}
