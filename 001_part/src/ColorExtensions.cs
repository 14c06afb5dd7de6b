/*
 * Color helpers that copy a color with a new alpha and parse hex strings into colors.
 */
using UnityEngine;

public static class ColorExtensions {

    public static Color WithAlpha(this Color color, float alpha) {
        return new Color(color.r, color.g, color.b, alpha);
    }

    public static Color Transparent(this Color color) {
        return color.WithAlpha(0f);
    }

    public static Color Opaque(this Color color) {
        return color.WithAlpha(1f);
    }

    public static Color FromHex(this string hex) {
        // A missing '#' is added before parsing.
        if (!hex.StartsWith("#")) {
            hex = $"#{hex}";
        }
        Color color;
        if (ColorUtility.TryParseHtmlString(hex, out color)) {
            return color;
        }

        // Input that can't be parsed logs a warning and gives black.
        Debug.LogWarning("Could not parse hex color: " + hex);
        return Color.black;
    }

}
