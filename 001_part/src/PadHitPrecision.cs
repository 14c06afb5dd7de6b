/*
 * Serializable settings for one pad-hit precision grade. A satisfaction of 0 marks the grade as
 * bad and 1 marks it as perfect, compared approximately.
 */
using UnityEngine;

[System.Serializable]
public class PadHitPrecision
{
    public string id;

    [HideInInspector]
    public string text;

    [Range(0.0f, 1.0f)]
    public float satisfaction;

    [Range(0.0f, 0.3f)]
    public float threshold;

    public int score;

    public bool IsBad
    {
        get
        {
            return Mathf.Approximately(satisfaction, 0.0f);
        }
    }

    public bool IsPerfect
    {
        get
        {
            return Mathf.Approximately(satisfaction, 1.0f);
        }
    }
}
