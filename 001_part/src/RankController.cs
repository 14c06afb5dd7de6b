using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ranking list: Refresh shows the loading overlay, asks the content controller for the ranking and
/// lays out one row per high score, then the player's own row when the player is placed below them.
/// On error the retry button is offered instead.
/// </summary>
public class RankController : MonoBehaviour
{
    public RankContentController content;
    public RankLoadingController loading;
    public AnimatedButton retryButton;

    [Header("Rows")]
    public RectTransform rowsContainer;
    public GameObject rowPrefab;

    private List<RankRow> rows = new List<RankRow>();
    private Coroutine request;

    void Awake()
    {
        retryButton.Hide(false);
    }

    public void Refresh()
    {
        // A newer refresh (another page) replaces the one still waiting for its answer.
        if (request != null)
            StopCoroutine(request);

        retryButton.Hide(false);
        ClearRows();
        loading.Show();

        request = StartCoroutine(content.RequestRanking(OnRanking, OnRankingFailed));
    }

    void OnRanking(RankingData data)
    {
        request = null;
        loading.Hide();

        var highScores = data.highScores ?? new RankItemData[0];
        for (int i = 0; i < highScores.Length; i++)
        {
            AddRow(i + 1, highScores[i]);
        }

        // The player's own line comes last, apart from the list, when the player ranks below it.
        var user = data.userScore;
        if (user != null && user.score != null && user.ranking > highScores.Length)
        {
            if (rows.Count > 0)
                rows[rows.Count - 1].separator.SeparatesPlayer = true;

            AddRow(user.ranking, user.score);
        }
    }

    void OnRankingFailed(APIError error)
    {
        request = null;
        loading.Hide();
        retryButton.Show();
    }

    void AddRow(int position, RankItemData item)
    {
        var row = Instantiate(rowPrefab).GetComponent<RankRow>();
        row.transform.MoveToParentAndReset(rowsContainer);
        row.SetContent(position, item);
        rows.Add(row);
    }

    void ClearRows()
    {
        foreach (var row in rows)
        {
            Destroy(row.gameObject);
        }
        rows.Clear();
    }
}
