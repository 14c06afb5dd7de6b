/*
 * Keeps one Text or TextMeshProUGUI label translated. UpdateText looks up the key, applies the
 * case transformation, fills placeholders from arguments and adds prefix and suffix. Start
 * registers UpdateText with LanguageManager so each language change reapplies it, and OnDestroy
 * unregisters it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour
{
    [Header("General")]
    public string TranslationKey;

    [Header("Customizations")]
    public Transformation TextTransformation;
    public string[] arguments = new string[]{};
    public string prefix = string.Empty;
    public string sufix = string.Empty;

    private void Start() {
        UpdateText();
        if (LanguageManager.Instance != null) {
            LanguageManager.Instance.WatchLanguageChange(UpdateText);
        }
    }

    public void UpdateText() {
        if (LanguageManager.Instance == null) {
            return;
        }
        string text = LanguageManager.GetText(TranslationKey);
        switch (TextTransformation) {
            case Transformation.LowerCase:
                // Case changes happen before formatting, so argument values keep their own case.
                // For example, "Level {0}" in UpperCase with argument "3" gives "LEVEL 3".
                text = text.ToLower();
                break;
            case Transformation.UpperCase:
                text = text.ToUpper();
                break;
        }
        try {
            // The string array is passed as the format arguments. A placeholder past the array's
            // end throws FormatException, which is logged and leaves the previous text in place.
            string finalText = prefix + string.Format(text, arguments) + sufix;
            ApplyText(finalText);
            
        } catch (System.Exception e) {
            Debug.LogException(e, gameObject);
        }
    }

    private void ApplyText(string text) {
        // A Text component takes precedence when both kinds are present.
        var toUpdate = GetComponent<Text>();
        if (toUpdate != null) {
            toUpdate.text = text;
            return;
        }

        var tmToUpdate = GetComponent<TextMeshProUGUI>();
        if (tmToUpdate != null) {
            tmToUpdate.text = text;
            return;
        }

        Debug.LogError("Could not apply Translate Text because neither Text nor TextMeshProUGUI components were found.", gameObject);
    }

    private void OnDestroy() {
        if (LanguageManager.Instance != null) {
            LanguageManager.Instance.StopWatchingLanguageChange(UpdateText);
        }
    }

    public enum Transformation
    {
        Normal, UpperCase, LowerCase
    }
}
