/*
 * Shows the time left until an optional target date in a TextMeshPro label. The label refreshes
 * once per second while enabled, and also at once whenever Date is set.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class CountDownDateLabel : MonoBehaviour
{
    public String LocalizeFormatKey = String.Empty;
    
    private TextMeshProUGUI label;
    public bool uppercased = false;

    private DateTime? date;

    public DateTime? Date {
        get {
            return date;
        } set {
            date = value;
            // The label is refreshed as soon as the value changes, which needs Awake to have
            // already cached the label.
            UpdateContent();
        }
    }

    private void Awake()
    {
        label = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable() {
        StartCoroutine("UpdateEachSecond");
    }

    private IEnumerator UpdateEachSecond() {
        while (true) {
            UpdateContent();
            yield return new WaitForSeconds(1f);
        }
    }

    public void UpdateContent() {
        // "-" is shown when no date is set.
        var content = "-";
        if (Date != null) {
            // A date in the past gives negative seconds, and the cast truncates toward zero, so
            // 1.9 s left becomes 1.
            long seconds = (long)(Date.Value - DateTime.Now).TotalSeconds;

            content = seconds.GetElapsedTime(false);
        }

        // With an empty key the raw time text is shown unformatted.
        if (!string.IsNullOrEmpty(LocalizeFormatKey))
        {
            content = LanguageManager.Format(LocalizeFormatKey, content);
        }

        label.text = uppercased ? content.ToUpper() : content;
    }
}
