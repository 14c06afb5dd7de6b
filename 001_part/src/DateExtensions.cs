/*
 * Converts between DateTime and Unix seconds, and formats a date as its short date string without
 * the year.
 */
using System;
using UnityEngine;

public static class DateExtensions
{
    public static DateTime FromTimestamp(this long timestamp) {
        DateTime posixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return posixEpoch.AddSeconds(timestamp);
    }
    public static long GetTimestamp(this DateTime date) {
        DateTime posixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Subtraction ignores DateTimeKind, so a local time is treated as if it were UTC; the cast
        // drops fractional seconds.
        TimeSpan ts = date - posixEpoch;
        return (long)ts.TotalSeconds;
    }
    public static string ToDayMonthString(this DateTime date) {
        string fullDate = date.ToShortDateString();
        string year = date.Year.ToString();
        int index = fullDate.IndexOf(year);
        if (index >= 0) {
            fullDate = fullDate.Remove(index, year.Length);
        }
        // Only '/' is trimmed at the ends, so in a format with another separator the one next to
        // the removed year stays.
        return fullDate.Trim(new char[] { '/' });
    }
}
