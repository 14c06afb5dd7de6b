using UnityEngine;

/// <summary>
/// The running score of a level, shown through PointsUI. Points may go below zero.
/// </summary>
public class PointsCounterUI : MonoBehaviour
{
    public static PointsCounterUI Instance;

    public PointsUI pointsUI;

    private int points;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        pointsUI.SetPoints(points);
    }

    public int GetPoints()
    {
        return points;
    }

    public void AddPoints(int delta)
    {
        points += delta;
        pointsUI.SetPoints(points);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
