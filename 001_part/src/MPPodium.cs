/*
 * Drives the three-column results podium. ShowUsers fills the columns, ranks them by score and
 * grows them. ReorderColumns slides each column to its rank's slot, and RevealPositions sets the
 * final heights and coin awards. Column position is the shared state that both later steps read,
 * so ShowUsers must run first.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;

public class MPPodium : MonoBehaviour
{
    public static MPPodium Instance;
    private ScaleAccordingToCanvas scaleCanvas;

    public MPPodiumColumn[] columns;
    /// <summary>
    /// Lists the columns sorted by rank. MainPlayerColumn throws if no column holds the main
    /// player's position.
    /// </summary>
    public MPPodiumColumn[] OrderedColumns => columns.OrderBy(x => x.position).ToArray();
    public MPPodiumColumn MainPlayerColumn => columns.First(x => x.position == MPGameController.Instance.MainPlayerPosition);

    void Awake()
    {
        Instance = this;
        scaleCanvas = GetComponent<ScaleAccordingToCanvas>();
        // A zero duration sets the 290 height at once, with no tween.
        AnimateIndicators(290, 0);
    }

    void AnimateIndicators(float height, float duration, Ease ease = Ease.InOutQuint)
    {
        // Multiplies each height by the inverse of the canvas scale, cancelling the factor that
        // CalculateScale returns.
        var scale = 1 / scaleCanvas.CalculateScale();
        foreach (var column in columns)
        {
            column.UpdateHeight(height * scale, duration, ease);
        }
    }

    public void ShowUsers()
    {
        var mainPlayerData = new UserScoreData
        {
            user = new UserData
            {
                id = LoginManager.Instance.UserId
            },
            score = PointsCounterUI.Instance.GetPoints()
        };

        // Column 0 always holds the main player, and columns 1 and 2 take the first two match
        // entries, so at least two matches are needed.
        var list = new UserScoreData[3];
        list[0] = mainPlayerData;
        columns[0].userData = mainPlayerData;
        columns[0].UpdateContent();
        for (var i = 1; i <= 2; i++)
        {
            columns[i].userData = MultiplayerManager.Instance.matchData.matches[i - 1];
            list[i] = columns[i].userData;
            columns[i].UpdateContent();
        }

        // OrderByDescending is stable, so tied scores keep list order and the main player wins a
        // tie. Example: main player 50, first rival 80, second rival 30 gives positions 2, 1 and
        // 3.
        list = list.OrderByDescending(x => x.score).ToArray();
        foreach (var column in columns)
        {
            // Columns are matched to ranks by user id. If two entries share an id, both get the
            // first matching rank.
            var position = 1 + Array.FindIndex(list, x => x.user.id == column.userData.user.id);
            column.position = position;
        }
        
        AnimateIndicators(1100, 1, Ease.OutQuart);
    }

    public void ReorderColumns(bool animated = true)
    {
        var orderedColumns = OrderedColumns;
        foreach (var column in orderedColumns)
        {
            ReorderColumn(column, animated);
        }
    }

    void ReorderColumn(MPPodiumColumn column, bool animated)
    {
        var rectTransform = (RectTransform)column.transform;
        var xPosition = 0f;
        var offset = 250f;
        // Rank 1 sits in the centre, rank 2 sits 250 units left and rank 3 sits 250 units right.
        // Any other value centres the column.
        switch (column.position)
        {
            case 1: xPosition = 0; break;
            case 2: xPosition = -offset; break;
            case 3: xPosition = offset; break;
        }
        var p = rectTransform.anchoredPosition;
        p.x = xPosition;
        if (!animated)
        {
            rectTransform.anchoredPosition = p;
        }
        else
        {
            rectTransform.DOAnchorPosX(xPosition, 0.7f).SetEase(Ease.InOutCubic);
        }
    }

    public void RevealPositions()
    {
        var scale = 1 / scaleCanvas.CalculateScale();
        var columns = OrderedColumns;
        // Heights go 1250, 1150 and 1050 from first to third place, scaled the same way as in
        // AnimateIndicators.
        columns[0].UpdateHeight(1250 * scale, 1, Ease.InOutQuart);
        columns[1].UpdateHeight(1150 * scale, 1, Ease.InOutQuart);
        columns[2].UpdateHeight(1050 * scale, 1, Ease.InOutQuart);
        foreach (var column in columns)
        {
            var expectedCoins = MPGameController.Instance.CoinsForPosition(column.position);
            column.UpdateCoins(expectedCoins, 1);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
