/*
 * Sets each listed TextMeshProUGUI to the translation of its paired key once, at Start. Later
 * language changes do not refresh these texts.
 */
using UnityEngine;
using TMPro;

public class TranslatableTextsMeshProController : MonoBehaviour
{
    public TranslatableTextMeshPro[] TranslatableTextsMeshPro;

    // Use this for initialization
    void Start () 
    {
        // Without a LanguageManager the texts are left untouched.
        if (LanguageManager.Instance == null)
        {
            return;
        }
        
        foreach (TranslatableTextMeshPro translatableText in TranslatableTextsMeshPro)
        {
            translatableText.TextMesh.text = LanguageManager.GetText(translatableText.TranslationKey);
        }
    }
	
    void Update () 
    {
		
	}
}

[System.Serializable]
public class TranslatableTextMeshPro
{
    public TextMeshProUGUI TextMesh;
    public string TranslationKey;
}
