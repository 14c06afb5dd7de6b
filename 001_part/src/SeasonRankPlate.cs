/*
 * Shows either a countdown to the season end, when the season is current, or a localized
 * start-to-end date range. The content is refreshed at Start, on Reset, and whenever UpdateContent
 * is called.
 */
using System;
using TMPro;
using UnityEngine;

public class SeasonRankPlate : MonoBehaviour
{
    public TextMeshProUGUI dateRangeLabel;
    public CountDownDateLabel countDownLabel;

    public DateTime? SeasonStartDate;
    public DateTime? SeasonEndDate;

    public bool seasonIsCurrent;

    void Start()
    {
        UpdateContent();
    }

    public void Reset()
    {
        SeasonStartDate = null;
        SeasonEndDate = null;

        UpdateContent();
    }

    public void UpdateContent()
    {
        dateRangeLabel.gameObject.SetActive(!seasonIsCurrent);
        countDownLabel.gameObject.SetActive(seasonIsCurrent);

        if(seasonIsCurrent)
        {
            // The countdown receives SeasonEndDate even when it is null.
            countDownLabel.Date = SeasonEndDate;
        }
        else
        {
            string startDate, endDate;
            // If either date is missing, placeholders are shown for both.
            if (SeasonStartDate == null || SeasonEndDate == null)
            {
                startDate = "--/--";
                endDate = "--/--";
            }
            else
            {
                startDate = SeasonStartDate.Value.ToDayMonthString();
                endDate = SeasonEndDate.Value.ToDayMonthString();
            }
            dateRangeLabel.text = LanguageManager.Format("app_season_from_to", startDate, endDate).ToUpper();
        }
    }
}
