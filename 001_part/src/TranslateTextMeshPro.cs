/*
 * Sets the sibling TextMeshProUGUI to the translation of TranslationKey once, at Start, and does
 * nothing without a LanguageManager. RequireComponent makes the editor add that component.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TranslateTextMeshPro : MonoBehaviour
{
    public string TranslationKey;

    private void Start() {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

        if (LanguageManager.Instance == null || text == null) {
            return;
        }

        text.text = LanguageManager.GetText(TranslationKey);
    }
}
