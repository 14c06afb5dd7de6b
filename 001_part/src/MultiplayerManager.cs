using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;

/// <summary>
/// Persistent multiplayer entry point: opens the matchmaking overlay, fetches the two opponents of
/// a match and keeps them for the Game scene, and sets the prizes.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager Instance;

    public GameObject transitionPrefab;

    [NonSerialized]
    public MultiplayerMatchData matchData;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The overlay calls back true once the match is found and the Game scene is loading, false
    /// after the no-match message.
    /// </summary>
    public void StartGame(Action<bool> completion)
    {
        // Each player bids the kit's multiplayer bid, the amount a rematch is checked against.
        MainManager.Instance.multiplayerBidAmount = MainManager.Instance.CurrentKit.MultiplayerBid;

        Instantiate(transitionPrefab).GetComponent<MPTransitionController>().Show(completion);
    }

    /// <summary>
    /// matchData keeps the last match until the answer comes; a failed request clears it, so the
    /// overlay ends with no match.
    /// </summary>
    public void RequestOpponents(Action<MultiplayerMatchData> completion)
    {
        Kit kit = MainManager.Instance.CurrentKit;

        StartCoroutine(API.GetMultiplayerMatch(kit.Id, MainManager.Instance.Difficulty, data =>
        {
            matchData = data;
            completion(data);
        }, error =>
        {
            matchData = null;
            completion(null);
        }));
    }

    /// <summary>
    /// The pot is the three players' bids: the winner takes two thirds, the second gets the last
    /// third (the bid back) and the third nothing. A bid of 30 pays 60, 30 and 0.
    /// </summary>
    public static int CalculatePrize(int coinsPerPlayer, int position)
    {
        int pot = coinsPerPlayer * 3;
        switch (position)
        {
            case 1: return pot * 2 / 3;
            case 2: return pot - pot * 2 / 3;
            default: return 0;
        }
    }
}

/// <summary>
/// One player's score and 1-based rank in a multiplayer match.
/// </summary>
public class MPPlayerScore
{
    public string userId;
    public int score;
    public int position;
}

public class MPGameController : MonoBehaviour
{
    public static MPGameController Instance;

    public int CoinsPerPlayer
    {
        get { return MainManager.Instance.multiplayerBidAmount; }
    }

    public int TotalCoinsBid
    {
        // Assumes three players each bid CoinsPerPlayer; with a bid of 30 the pot is 90.
        get { return CoinsPerPlayer * 3; }
    }

    /// <summary>
    /// Throws if the signed-in user is missing from PlayerScores.
    /// </summary>
    public int MainPlayerPosition
    {
        get { return PlayerScores.First(x => x.userId == LoginManager.Instance.UserId).position; }
    }

    public int CoinsForMainPlayer
    {
        get { return MultiplayerManager.CalculatePrize(CoinsPerPlayer, MainPlayerPosition); }
    }

    /// <summary>
    /// Rebuilt on every access from the local points plus each opponent in the match data.
    /// </summary>
    public MPPlayerScore[] PlayerScores
    {
        get
        {
            List<MPPlayerScore> scores = new List<MPPlayerScore>
            {
                new MPPlayerScore
                {
                    userId = LoginManager.Instance.UserId,
                    score = PointsCounterUI.Instance.GetPoints()
                },
            };
            
            var usersData = MultiplayerManager.Instance.matchData.matches;
            foreach (var user in usersData)
            {
                scores.Add(new MPPlayerScore
                {
                    userId = user.user.id,
                    score = user.score,
                });
            }

            // Gets position for each user.
            scores = scores.OrderByDescending(x => x.score).ToList();
            foreach (var item in scores)
            {
                // IndexOf gives each object its own slot, so tied scores get different positions,
                // ordered by the stable sort (local player first).
                item.position = 1 + scores.IndexOf(item);
            }
            
            return scores.ToArray();
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void OnGameOver ()
    {
        // The prize is paid here; the podium's coin transfer only animates the wallet label.
        WalletManager.Instance.Coins += CoinsForMainPlayer;
        MPGameOver.Instance.Show();
    }

    public void AskForQuit ()
    {
        AlertManager.Instance.ShowCancelable(LanguageManager.GetText("mp_quit_confirm_title"),
            LanguageManager.GetText("mp_quit_confirm_message"), LanguageManager.GetText("quit"), null, ()=>
            {
                // Quitting waits for the interstitial attempt to finish before leaving the match.
                AdsManager.Instance.TryToShowInterstitial(QuitGame);
            });
    }
    
    private void QuitGame ()
    {
        LevelController.Instance.SilentPause();
        LevelController.Instance.BackToMusicPreview();
    }

    public int CoinsForPosition(int position)
    {
        return MultiplayerManager.CalculatePrize(CoinsPerPlayer, position);
    }
    
    void OnDestroy ()
    {
        Instance = null;
    }
}
