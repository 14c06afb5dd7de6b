/// <summary>
/// Formats durations as day, hour, minute and second text. GetFormattedRankingDuration reads its
/// value as milliseconds and drops seconds, while GetElapsedTime and GetElapsedTimeSummarized read
/// seconds and split them with integer division and remainders into days, hours, minutes and
/// seconds. GetElapsedTime lists either only nonzero units or every unit from the largest nonzero
/// one down, and GetElapsedTimeSummarized keeps just the largest nonzero unit.
/// </summary>
public static class LongExtensions
{
    public static string GetFormattedRankingDuration(this long timestamp) {
        long msPerDay = 1000 * 60 * 60 * 24, msPerHour = 1000 * 60 * 60, msPerMinute = 1000 * 60;
        // For 90061000 ms this gives 1 day, 1 hour and 1 minute, so the result is "(1d 1h 1m)".
        long d = timestamp / msPerDay;
        long h = (timestamp - (d * msPerDay)) / msPerHour;
        long m = (timestamp - (d * msPerDay) - (h * msPerHour)) / msPerMinute;
        return "(" + d + "d " + h + "h " + m + "m)";
    }
    public static string GetElapsedTime(this long totalSeconds, bool hideEmptyValues = true) {
        // Zero or negative input gives "0s".
        if (totalSeconds <= 0) {
            return "0s";
        }
        long totalMinutes = totalSeconds / 60;
        long totalHours = totalMinutes / 60;
        long totalDays = totalHours / 24;
        long seconds = totalSeconds % 60;
        long minutes = totalMinutes % 60;
        long hours = totalHours % 24;
        long days = totalDays;
        // Skips zero units: 3605 gives "1h 5s".
        if (hideEmptyValues) {
            string result = string.Empty;
            if (days > 0) {
                result += $"{days}d ";
            }
            if (hours > 0) {
                result += $"{hours}h ";
            }
            if (minutes > 0) {
                result += $"{minutes}m ";
            }
            if (seconds > 0) {
                result += $"{seconds}s ";
            }
            return result.TrimEnd();
        }
        string format = string.Empty;
        // Picks the largest nonzero total and shows all smaller units, zeros included: 3605 gives
        // "1h 0m 5s".
        if (totalDays > 0) {
            format = "{0}d {1}h {2}m {3}s";
        } else if (totalHours > 0) {
            format = "{1}h {2}m {3}s";
        } else if (totalMinutes > 0) {
            format = "{2}m {3}s";
        } else {
            format = "{3}s";
        }

        return string.Format(format, days, hours, minutes, seconds);
    }

    public static string GetElapsedTimeSummarized(this long totalSeconds) {
        if (totalSeconds <= 0) {
            return "0s";
        }
        long totalMinutes = totalSeconds / 60;
        long totalHours = totalMinutes / 60;
        long totalDays = totalHours / 24;
        long seconds = totalSeconds % 60;
        long minutes = totalMinutes % 60;
        long hours = totalHours % 24;
        long days = totalDays;
        // Only the largest nonzero unit, truncated: 3605 and 7199 both give "1h".
        if (days > 0) {
            return $"{days}d";
        } else if (hours > 0) {
            return $"{hours}h";
        } else if (minutes > 0) {
            return $"{minutes}m";
        }
        
        return $"{seconds}s";
    }

}
