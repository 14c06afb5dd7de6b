/*
 * Formats integers as scores with group separators or as short coin counts with K and M suffixes.
 */
using UnityEngine;

public static class IntExtensions
{
    public static string ToScoreString(this int score) {
        return score.ToString("N0");
    }

    public static string ToCoinsString(this int coins) {
        if (coins < 1000) {
            return coins.ToString();
        }

        if (coins >= 1000 && coins < 1000000) {
            // One optional decimal: 1500 gives 1.5K and 2000 gives 2K, since # drops a trailing
            // zero.
            return $"{(coins / 1000f):#.#}K";
        }

        // Whole millions, floored: 2500000 gives 2M.
        return $"{Mathf.FloorToInt(coins / 1000000f):#}M";
    }
}
