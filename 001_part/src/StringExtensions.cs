/*
 * String helpers for accent- and case-insensitive search and for checking whether text parses as a
 * number type. SearchCompare normalizes both strings through SearchNormalize, which lowercases and
 * then strips diacritics with WithoutDiacritics.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

public static class StringExtensions
{
    public static string SearchNormalize(this string text) {
        // A null text becomes empty, so SearchCompare also works when called on null.
        if (text == null) {
            return string.Empty;
        }
        return text.ToLower().WithoutDiacritics();
    }

    public static string WithoutDiacritics(this string text) {
        // FormD splits accented letters into base letter plus combining mark; dropping the marks
        // and recomposing turns "café" into "cafe".
        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new StringBuilder();
        foreach (var c in normalizedString) {
            var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
            if (unicodeCategory != UnicodeCategory.NonSpacingMark) {
                stringBuilder.Append(c);
            }
        }
        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }

    public static bool SearchCompare(this string text, string query) {
        // A null or empty query matches any text.
        if (string.IsNullOrEmpty(query)) {
            return true;
        }

        string normalizedText = text.SearchNormalize();
        string normalizedQuery = query.SearchNormalize();
        return normalizedText.Contains(normalizedQuery);
    }

    public static bool IsInteger(this string str) {
        int intValue;
        // The TryParse checks use the current culture, so for floats the accepted decimal
        // separator depends on it.
        return int.TryParse(str, out intValue);
    }

    public static bool IsBool(this string str) {
        bool boolValue;
        return bool.TryParse(str, out boolValue);
    }

    public static bool IsFloat(this string str) {
        float floatValue;
        return float.TryParse(str, out floatValue);
    }
    public static bool IsLong(this string str) {
        long longValue;
        return long.TryParse(str, out longValue);
    }

    public static bool IsNumber(this string str)
    {
        // Digits with an optional '.' fraction only: "3.5" matches, while "-1", ".5" and "1e3"
        // don't.
        Regex numberRegex = new Regex(@"^\d+(\.\d+)?$");
        return numberRegex.IsMatch(str);
    }

}
