/*
 * Inspector-edited asset, loaded by LanguageManager from Resources, holding the localization sheet
 * address and the default languages.
 */
using UnityEngine;

public class LanguageManagerConfig : ScriptableObject
{
    [SerializeField, Header("Google Sheets")]
    private string sheetUrl = string.Empty;

    [SerializeField, Header("Default language")]
    private SystemLanguage appLanguage = SystemLanguage.English;
    [SerializeField]
    private SystemLanguage editorLanguage = SystemLanguage.English;
    

    /// <summary>
    /// Cuts the address at the first "/edit", then at the first "?", and appends
    /// "/export?format=csv". An address ending in "/edit#gid=0" becomes the same path ending in
    /// "/export?format=csv". A match at index 0 is not trimmed, because the checks use end &gt; 0.
    /// </summary>
    public string CSVDownloadUrl {
        get {
            string url = sheetUrl;
            int end = url.IndexOf("/edit");
            if (end > 0) {
                url = url.Substring(0, end);
            }
            end = url.IndexOf("?");
            if (end > 0) {
                url = url.Substring(0, end);
            }
            return url + "/export?format=csv";
        }
    }

    public SystemLanguage DefaultAppLanguage { get { return appLanguage; } }
    public SystemLanguage DefaultEditorLanguage { get { return editorLanguage; } }

    /// <summary>
    /// Returns the app language; the editor language is only exposed through DefaultEditorLanguage.
    /// </summary>
    public SystemLanguage DefaultLanguage { get {
        return appLanguage;
    } }
}
