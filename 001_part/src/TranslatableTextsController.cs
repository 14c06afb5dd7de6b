/*
 * Sets each listed Text to the translation of its paired key once, at Start. Later language
 * changes do not refresh these texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslatableTextsController : MonoBehaviour
{
    public TranslatableText[] TranslatableTexts;

    // Use this for initialization
    void Start () 
    {
        // Without a LanguageManager the texts keep their authored content.
        if (LanguageManager.Instance == null)
        {
            return;
        }
        
        foreach (TranslatableText translatableText in TranslatableTexts)
        {
            translatableText.Text.text = LanguageManager.GetText(translatableText.TranslationKey);
        }
    }
}

[System.Serializable]
public class TranslatableText
{
    public Text Text;
    public string TranslationKey;
}
