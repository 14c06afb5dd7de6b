using System.Globalization;
using System.Linq;
using UnityEngine;

public static class CultureHelper
{
    static CultureInfo currentCulture;

    /// <summary>
    /// The first call looks up the culture whose English name starts with the system language name,
    /// or takes CultureInfo.CurrentCulture when none matches; every later call returns the same one.
    /// </summary>
    public static CultureInfo GetCurrentCulture() {
        if (currentCulture == null) {
            SystemLanguage language = Application.systemLanguage;
            // Null when no specific culture matches that name.
            currentCulture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => !x.IsNeutralCulture && x.EnglishName.StartsWith(language.GetType().GetEnumName(language)));
        }
        if (currentCulture == null) {
            currentCulture = CultureInfo.CurrentCulture;
        }

        return currentCulture;
    }   
}
