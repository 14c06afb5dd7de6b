/*
 * Runs the main menu. It hides the signature button for subscribers, stacks the visible menu
 * buttons around the parent's centre, and shows the current season number and its remaining time
 * once app stats exist. Start subscribes to the stats event and the subscription event. OnDestroy
 * removes both, but only from a manager whose Instance is not null. The remaining public methods
 * each present another canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenuController : MonoBehaviour
{
    public static bool WantsKitsList;
    public static bool WantsMusicPreview;

    /// <summary>
    /// Stored in UserPreferences under statsTimestampKey; reads 0 when nothing has been saved.
    /// </summary>
    public static long StatsTimestamp
    {
        get { return UserPreferences.GetLong(statsTimestampKey, 0); }
        set { UserPreferences.SetLong(statsTimestampKey, value); }
    }

    const string statsTimestampKey = "stats_timestamp";

    public RectTransform buttonsParent;
    public AnimatedButton[] buttons;

    public GameObject signatureButton;
    public TextMeshProUGUI seasonLabel;
    public TextMeshProUGUI seasonDurationLabel;

    void Start ()
    {
        UpdateButtons();

        DistributeButtonsVertically();
        
        // The season labels stay hidden until UpdateStatsContent has stats to fill them.
        seasonLabel.gameObject.SetActive(false);
        seasonDurationLabel.gameObject.SetActive(false);

        AppStatsManager.Instance.onUpdateStats.AddListener(UpdateStatsContent);
        // With no cached stats, an update is requested and the labels are left to the listener
        // added just above. Otherwise the cached stats are shown at once.
        if (AppStatsManager.Instance.Stats == null)
        {
            AppStatsManager.Instance.UpdateStats(null);
        }
        else
        {
            UpdateStatsContent();
        }
        
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
    }

    void OnSubscriptionUpdate (bool subscribed)
    {
        UpdateButtons();

        // Showing or hiding the signature button changes how many children are active, so the
        // layout is recomputed.
        DistributeButtonsVertically();
    }

    public void PlayGame ()
    {
        KitsManager.Instance.HasNewKits = false;
        NewKitsBadge.Instance.Hide(true);
        
        KitCardsCanvas.Instance.Present();
    }
    
    public void PresentSettings ()
    {
        SettingsCanvas.Instance.Present();
    }

    public void PresentSubscription ()
    {
        SubscriptionCanvas.Instance.Present();
    }

    public void PresentSeasonRanking ()
    {
        SeasonRankCanvas.Instance.Present();
    }

    void UpdateButtons ()
    {
        bool isSubscribed = InAppPurchaseManager.Instance.IsSubscribed;
        signatureButton.SetActive(!isSubscribed);
    }

    void UpdateStatsContent ()
    {
        StatsData statsData = AppStatsManager.Instance.Stats;
        // Null stats leave the labels untouched, which keeps them hidden on first load.
        if (statsData == null)
        {
            return;
        }

        string seasonText = LanguageManager.GetText("app_season_name");
        seasonLabel.text = string.Format(seasonText, statsData.currentSeason.number);
        seasonDurationLabel.text = statsData.currentSeason.endsIn.GetFormattedRankingDuration();
        
        seasonLabel.gameObject.SetActive(true);
        seasonDurationLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// The context menu entry lets this layout be rerun from the Inspector.
    /// </summary>
    [ContextMenu("Distribute Buttons Vertically")]
    void DistributeButtonsVertically ()
    {
        // Only active children take a slot; inactive ones keep their old position.
        List<RectTransform> rectTransforms = new List<RectTransform>();
        for (int i = 0; i < buttonsParent.childCount; i++)
        {
            Transform child = buttonsParent.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                rectTransforms.Add(child as RectTransform);
            }
        }

        float spacingBetweenButtons = 136.0f;

        float totalHeight = spacingBetweenButtons * rectTransforms.Count;

        // Slots are centred on y = 0. With three buttons the total is 408 and startY is 136, so
        // the buttons land at 136, 0 and -136. Their x stays unchanged.
        float startY = totalHeight * 0.5f - spacingBetweenButtons * 0.5f;

        for (int i = 0; i < rectTransforms.Count; i++)
        {
            RectTransform rt = rectTransforms[i];
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, startY - i * spacingBetweenButtons);
        }
    }
    
    void OnDestroy ()
    {
        if (InAppPurchaseManager.Instance != null)
        {
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
        }

        if (AppStatsManager.Instance != null)
        {
            AppStatsManager.Instance.onUpdateStats.RemoveListener(UpdateStatsContent);
        }
    }
}
