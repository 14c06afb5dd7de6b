/*
 * In debug builds, puts the scene's MainManager into multiplayer mode with a bid of 30, loads
 * match data from a JSON text asset, and adds the starting points in Start. Outside debug builds
 * it destroys its own GameObject.
 */
using UnityEngine;

public class MultiplayerGameTest : MonoBehaviour
{
    public TextAsset testData;

    public int startPoints;

    private bool updatedPoints;
    
    private void Awake()
    {
        if (!SuperTiles.IsDebug)
        {
            Destroy(gameObject);
            return;
        }

        MainManager manager = FindObjectOfType<MainManager>();
        manager.isMultiplayer = true;
        manager.multiplayerBidAmount = 30;

        MultiplayerManager mpManager = FindObjectOfType<MultiplayerManager>();
        var matchData = JsonUtility.FromJson<MultiplayerMatchData>(testData.text);
        mpManager.matchData = matchData;
    }

    private void Start()
    {
        PointsCounterUI.Instance.AddPoints(startPoints);
        updatedPoints = true;
    }
}
