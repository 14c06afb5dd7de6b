/*
 * Checks the season ranking canvas against the test server. It first fetches the current season's
 * ranking through API.GetSeasonRanking to learn the expected counts, the player's ranking and the
 * season dates, then compares them with the rows, the season dots, the countdown plate and page
 * changes. A pass with every host unreachable must offer the retry button, whose click reloads the
 * rows once the server is back. The test ends in the SeasonRewards scene, which shows the current
 * season's dates and leads back to the menu.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The season ranking canvas (pages, the player's place, the countdown, retry) and the season rewards scene.</summary>
public class RankingTests : GameTest, IClassFixture<ServerFixture>
{
    /// <summary>
    /// Reads one label from every RankRow under the rows container, in hierarchy order, so index i
    /// is the row at place i + 1.
    /// </summary>
    static string[] Rows(RankController rank, Func<RankRow, TextMeshProUGUI> label) =>
        rank.rowsContainer.GetComponentsInChildren<RankRow>().Select(r => label(r).text).ToArray();

    [Fact]
    public void SeasonRankingPagesShowsThePlayersPlaceCountsDownRetriesAndLeadsToTheRewards()
    {
        StartReady();
        AccountsTests.SignIn("caio@example.com", "password");
        SeasonRankingData current = null;
        // Run blocks until the request's callback has filled current; page 0 asks for the current
        // season.
        ServerFixture.Run(API.GetSeasonRanking(0, d => current = d));

        SeasonRankCanvas.Instance.Present();
        var rank = SeasonRankCanvas.Instance.rank;
        var season = SeasonRankController.Instance;
        // The canvas has loaded once it shows as many rows as the season's record count.
        Assert.True(Player.RunUntil(() => Rows(rank, r => r.nameLabel).Length == current.seasonRecordCount, 10), "no rows");
        Player.Tick();
        // The player's own line is at the player's place.
        int place = Array.IndexOf(Rows(rank, r => r.nameLabel), "CAIO DRUMS") + 1;
        Assert.Equal(current.seasonUser.ranking, place);
        Assert.Equal(place.ToString(), Rows(rank, r => r.positionLabel)[place - 1]);
        // One dot per season; the current one counts down to its end.
        Assert.Equal(3, current.seasonCount);
        Assert.Equal(3, season.pagesContainer.childCount);
        Assert.Equal("Season 3", season.seasonLabel.GetComponent<TextMeshProUGUI>().text);
        Assert.True(season.plate.countDownLabel.gameObject.activeSelf);
        Assert.False(season.plate.dateRangeLabel.gameObject.activeSelf);
        Assert.Matches(@"\d", season.plate.countDownLabel.GetComponent<TextMeshProUGUI>().text);
        Assert.False(season.nextButton.Interactable);

        // Page follows the season number: going back from season 3 gives page 2, with a date range
        // and Next enabled.
        season.PreviousSeason();
        Assert.True(Player.RunUntil(() => season.plate.dateRangeLabel.gameObject.activeSelf && season.plate.dateRangeLabel.text.Contains("/"), 10), "the last season's dates were not shown");
        Assert.Equal("Season 2", season.seasonLabel.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(2, season.Page);
        Assert.True(season.nextButton.Interactable);

        // A failed request offers the retry button, which loads the page again.
        ServerFixture.OutOfReach(() =>
        {
            // While no host is reachable, the refresh must clear the rows and scale the retry
            // button to full size.
            rank.Refresh();
            Assert.True(Player.RunUntil(() => rank.retryButton.transform.localScale == Vector3.one, 10), "no retry offered");
            Assert.Empty(Rows(rank, r => r.nameLabel));
        });
        // The host map has been restored by now, so the retry reaches the server again and hides
        // the button by scaling it to zero.
        rank.retryButton.Click();
        Assert.True(Player.RunUntil(() => Rows(rank, r => r.nameLabel).Length > 0, 10), "the retry did not load the ranking");
        Assert.Equal(Vector3.zero, rank.retryButton.transform.localScale);
        NoNewExceptions();

        season.ShowRewards();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "SeasonRewards", 5));
        var rewards = UnityEngine.Object.FindObjectOfType<SeasonRewardsController>();
        Assert.True(Player.RunUntil(() => rewards.seasonLabel.GetComponent<TextMeshProUGUI>().text == "Season 3", 10), "the season was not shown");
        // The rewards scene formats the same start and end dates through the app_season_from_to
        // text.
        Assert.Equal(LanguageManager.Format("app_season_from_to", current.season.StartDate.ToDayMonthString(), current.season.EndDate.ToDayMonthString()),
            rewards.seasonDurationLabel.GetComponent<TextMeshProUGUI>().text);
        Tap(rewards, "Back");
        AtMenu();
        NoNewExceptions();
    }
}
