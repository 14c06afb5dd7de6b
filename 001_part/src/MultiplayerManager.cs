using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;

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
                int pos = (1 + scores.IndexOf(item));
                item.position = pos;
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
