/*
 * Keeps a row of live score badges ordered by current score during a multiplayer level: the main
 * player's badge first, plus one badge created for each match opponent. Start builds the badges
 * and places them without animation. It then starts a coroutine that checks every half second
 * whether the ranking has changed and, if so, tweens the badges into the new order, stopping once
 * the game is over.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class MPPositionsController : MonoBehaviour
{
    public static MPPositionsController Instance;
    public GameObject badgePrefab;
    public float badgeDistance = 200;

    private const float ReorderInterval = 0.5f;

    private PlayerPerformanceBadge[] badges;
    private UniqueAnimations reorderAnimations;
    private PlayerPerformanceBadge[] orderedBadges;

    void Awake()
    {
        Instance = this;
        reorderAnimations = UniqueAnimations.Create(gameObject);
    }

    void Start()
    {
        if (!LevelController.Instance.IsMultiplayer)
        {
            gameObject.SetActive(false);
            return;
        }

        InstantiateBadges();
        Reorder(false);
        StartCoroutine(UpdateReorder());
    }

    void InstantiateBadges()
    {
        // The main badge already exists; only the opponents' badges are created from the prefab.
        var list = new System.Collections.Generic.List<PlayerPerformanceBadge>
        {
            PlayerPerformanceBadge.Main
        };
        foreach (var data in MultiplayerManager.Instance.matchData.matches)
        {
            var badge = InstantiateBadge(data);
            list.Add(badge);
        }
        badges = list.ToArray();
        // Both arrays start as the same array in join order, so the first check compares the score
        // ranking against that order.
        orderedBadges = badges;
    }

    PlayerPerformanceBadge InstantiateBadge(UserScoreData data)
    {
        var go = Instantiate(badgePrefab);
        go.transform.MoveToParentAndReset(transform);
        var badge = go.GetComponent<PlayerPerformanceBadge>();
        badge.scoreData = data;
        return badge;
    }

    public void Show()
    {
        foreach (var badge in badges)
        {
            badge.Show();
        }
    }

    public bool WantsReorder()
    {
        // Ties sort by the order in badges, since OrderByDescending is stable. Badges are compared
        // by reference.
        var sorted = badges.OrderByDescending(x => x.CurrentScore).ToArray();
        for (var p = 0; p < orderedBadges.Length; p++)
        {
            if (sorted[p] != orderedBadges[p])
            {
                return true;
            }
        }
        return false;
    }

    void Reorder(bool animated = true)
    {
        // Tweens from the previous pass are held in reorderAnimations, which is reset before new
        // ones are added.
        reorderAnimations.Reset();
        orderedBadges = badges.OrderByDescending(x => x.CurrentScore).ToArray();
        var startPosition = -badgeDistance;
        foreach (var badge in orderedBadges)
        {
            var pos = System.Array.IndexOf(orderedBadges, badge);
            var rectTransform = (RectTransform)badge.transform;
            var p = rectTransform.anchoredPosition;
            // Slots start one distance left of centre. With 200 units and three badges, x is -200,
            // 0 and 200, with the highest score on the left.
            p.x = startPosition + pos * badgeDistance;
            if (animated)
            {
                // ReorderInterval is also the tween length, so a move finishes before the next
                // check can start another.
                reorderAnimations.Add(rectTransform.DOAnchorPos(p, ReorderInterval).SetEase(DG.Tweening.Ease.OutQuart));
            }
            else
            {
                rectTransform.anchoredPosition = p;
            }
        }
    }

    IEnumerator UpdateReorder()
    {
        // Polling stops once the level reports game over, leaving the badges in their last order.
        while (!LevelController.Instance.IsGameOver)
        {
            if (WantsReorder())
            {
                Reorder();
            }
            yield return new WaitForSeconds(ReorderInterval);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
