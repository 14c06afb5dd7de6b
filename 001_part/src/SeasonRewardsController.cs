/*
 * Shows the current season's number and date range on the rewards screen. Price labels first get
 * the loading text, then a ranking request for index 0 fills the season labels, and PopScene
 * leaves the screen with a click sound.
 */
using UnityEngine;
using TMPro;
public class SeasonRewardsController : MonoBehaviour
{
    public TranslateText seasonLabel;
    public TranslateText seasonDurationLabel;
    public TextMeshProUGUI[] prices;

    private void Start()
    {
        foreach (TextMeshProUGUI price in prices)
        {
            price.text = LanguageManager.GetText("app_generic_loading");
        }
        UpdateSeason();
    }

    private void UpdateSeason()
    {
        // Index 0 is the current season, the same index SeasonRankController uses for page 1.
        StartCoroutine(API.GetSeasonRanking(0, OnGetSeasonRanking, OnGetSeasonRankingFailed));
    }

    private void OnGetSeasonRanking(SeasonRankingData data)
    {
        seasonLabel.arguments = new string[] { data.season.number.ToString() };
        seasonDurationLabel.arguments = new string[]
        {
            data.season.StartDate.ToDayMonthString(),
            data.season.EndDate.ToDayMonthString()
        };

        seasonLabel.UpdateText();
        seasonDurationLabel.UpdateText();
    }

    private void OnGetSeasonRankingFailed(APIError error)
    {
    }

    public void PopScene()
    {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        SceneNavigation.Pop();
    }
}
