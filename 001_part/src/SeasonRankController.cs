/*
 * Shows one ranking page per season, page 1 being the current season and higher pages older ones.
 * RequestRanking fetches API index page - 1 and passes the rankings to the success callback. It
 * then rebuilds the page indicators from the season count and fills the plate and labels.
 * SetCurrentPage is reached from PreviousSeason, NextSeason and each SeasonRankPageIndicator via
 * Instance; it clamps the page, relabels the season and refreshes the ranking. Season numbers for
 * older pages come from currentSeason, which only a page 1 response sets.
 */
using System;
using System.Collections;
using UnityEngine;

public class SeasonRankController : RankContentController
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; page indicators reach this controller through it.
    /// </summary>
    public static SeasonRankController Instance;

    public SeasonRankPlate plate;
    public TranslateText seasonLabel;
    public TranslateText currentSeasonCount;

    [Header("Pagination")]
    public Transform pagesContainer;
    public GameObject pagePrefab;

    [Header("Navigation")]
    public AnimatedButton previousButton;
    public AnimatedButton nextButton;

    private int currentSeason;

    private int page = 1;
    public int Page => page;

    private int pageCount = 1;

    private void Awake()
    {
        Instance = this;

        MainManager.Instance.CurrentKit = null;
    }

    private void Start()
    {
        SetPageCount(1);
    }

    void UpdateRanking()
    {
        rankController.Refresh();
    }

    /// <summary>
    /// Older seasons sit on higher pages, so going back a season adds one to the page; the clamp in
    /// SetCurrentPage stops it at pageCount.
    /// </summary>
    public void PreviousSeason()
    {
        SetCurrentPage(page + 1);
    }

    public void NextSeason()
    {
        SetCurrentPage(page - 1);
    }

    /// <summary>
    /// Next is disabled on page 1 (newest season) and Previous on the last page; with a single page
    /// both are disabled.
    /// </summary>
    private void UpdateNavigationButtons()
    {
        nextButton.Interactable = page != 1;
        previousButton.Interactable = page != pageCount;
    }

    public void SetCurrentPage(int page)
    {
        // Out-of-range input is clamped, and asking for the page already shown returns at once
        // without refetching.
        int clampedPage = Mathf.Clamp(page, 1, pageCount);

        if (clampedPage == this.page) return;

        this.page = clampedPage;

        // Example: currentSeason 12 and page 3 gives season 10.
        int seasonNumber = currentSeason - this.page + 1;

        seasonLabel.arguments = new string[] { seasonNumber.ToString()};
        seasonLabel.UpdateText();
        // Argument 0 is the season number and argument 1, set in UpdateInterface, the season
        // count, so this array must already hold two entries.
        currentSeasonCount.arguments[0] = seasonNumber.ToString();
        currentSeasonCount.UpdateText();

        UpdateInterface(null);
        UpdateNavigationButtons();
        UpdateRanking();
    }

    private void SetPageCount(int pageCount)
    {
        this.pageCount = pageCount;

        // Unity defers Destroy to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < pagesContainer.childCount; i++)
        {
            Destroy(pagesContainer.GetChild(i).gameObject);
        }

        for (int i = 0; i < pageCount; i++)
        {
            // Indicators are created from the highest page down; with pageCount 3 the children are
            // pages 3, 2, 1.
            InstantiatePage(pageCount - i);
        }

        UpdateNavigationButtons();
    }

    private void InstantiatePage(int pageNumber)
    {
        GameObject page = Instantiate(pagePrefab);
        page.transform.MoveToParentAndReset(pagesContainer);
        page.GetComponent<SeasonRankPageIndicator>().page = pageNumber;
    }

    private void UpdateInterface(SeasonRankingData data)
    {
        if (data == null) plate.Reset();
        else
        {
            currentSeasonCount.arguments[1] = data.seasonCount.ToString();
            seasonLabel.arguments = new string[] { data.season.number.ToString() };

            plate.SeasonStartDate = data.season.StartDate;

            plate.SeasonEndDate = data.season.EndDate;
        }

        plate.UpdateContent();
        currentSeasonCount.UpdateText();
        seasonLabel.UpdateText();
    }

    public void ShowRewards()
    {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);

        SceneNavigation.Push("SeasonRewards");
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public override IEnumerator RequestRanking(Action<RankingData> success, Action<APIError> error)
    {
        // Only page 1 is the current season; the plate is cleared while the request runs.
        plate.seasonIsCurrent = (page == 1);
        plate.Reset();

        return API.GetSeasonRanking(page - 1, delegate (SeasonRankingData seasonData)
        {
            RankingData rankingData = new RankingData
            {
                highScores = seasonData.season.seasonRankings,
                userScore = seasonData.seasonUser,
                countScores = seasonData.seasonRecordCount
            };

            success(rankingData);

            if (page == 1)
            {
                currentSeason = seasonData.season.number;
            }

            int pageCount = Mathf.Max(1, seasonData.seasonCount);

            SetPageCount(pageCount);

            UpdateInterface(seasonData);
        }, error);
    }
}
