/*
 * Writes Amount followed by the localized "app_generic_coins" word into this object's Text once,
 * at Start. For example, 50 becomes "50 " followed by that word.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateCoinAmount : MonoBehaviour
{
    public float Amount;

    private void Start()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        Text text = this.GetComponent<Text>();
        text.text = string.Format("{0} {1}", Amount, LanguageManager.GetText("app_generic_coins"));
    }
}
