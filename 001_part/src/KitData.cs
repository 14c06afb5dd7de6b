/*
 * Serializable record matching the kit json read by JsonUtility; Kit's constructor copies it and
 * parses colorBackground as semicolon-separated 0–255 channels.
 */
using System;
using UnityEngine;

[Serializable]
public class KitData
{
    public int id;
    public string name;
    public string authorName;
    public string musicTitle;
    public string colorBackground;
    public int maxScore;
    public int difficult;
    public int price;
    public int bid;
    public bool isDeleted;
    public bool isPremium;

    public float bpm;
    public float bpmMetronome;
    public int coins;
    public int order;
    public float speed;
}
