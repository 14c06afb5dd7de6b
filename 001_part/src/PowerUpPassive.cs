/*
 * Time-limited power-up. It is owned until a stored expiration timestamp, kept in user preferences
 * under the prefix plus "expiration_date". Reading SecondsToExpire gives the time from now to that
 * moment, floored at zero, and writing it sets the expiration that many seconds from now. Duration
 * separately stores the full length. Expire writes zero seconds, which makes IsOwned false, and
 * then runs the base validation.
 */
using UnityEngine;
using System;

public class PowerUpPassive : PowerUp {
	public int purchaseSeconds = 900;

    #region Properties

    public override bool IsOwned {
        get {
            return SecondsToExpire > 0;
        }
    }

    string ExpirationDateKey
    {
        get
        {
            return PlayerPrefsPrefix + "expiration_date";
        }
    }

    public DateTime ExpirationDate
    {
        get
        {
            if (!UserPreferences.ContainsLong(ExpirationDateKey))
            {
                // With no stored timestamp, the expiration is now, so SecondsToExpire is 0 and the
                // power-up is not owned.
                return DateTime.Now;
            }

            var timestamp = UserPreferences.GetLong(ExpirationDateKey, 0);

            return timestamp.FromTimestamp();
        }

        set
        {
            var timestamp = value.GetTimestamp();

            UserPreferences.SetLong(ExpirationDateKey, timestamp);
        }
    }

    public long SecondsToExpire
    {
        get
        {
            var date = ExpirationDate;
            var now = DateTime.Now;

            // A past date gives a negative span that Max clamps to 0; a date 90.7 s ahead gives
            // 90, because the cast truncates.
            return (long)Mathf.Max(0f, (float)(date - now).TotalSeconds);
        }

        set
        {
            // Writing the value replaces any earlier expiration instead of extending it; for
            // example, 900 sets it 15 minutes from now.
            ExpirationDate = DateTime.Now.AddSeconds(value);
        }
    }

    string DurationKey
    {
        get
        {
            return PlayerPrefsPrefix + "duration";
        }
    }

    /// <summary>
    /// Full length used to draw the progress bar; the store purchase writes it.
    /// </summary>
    public int Duration
    {
        get
        {
            return UserPreferences.GetInt(DurationKey, 0);
        }

        set
        {
            UserPreferences.SetInt(DurationKey, value);
        }
    }

    public override PowerUpType Type
    {
        get
        {
            return PowerUpType.Passive;
        }
    }

    public override string TypeIdentifier
    {
        get
        {
            return "passive";
        }
    }

    #endregion

    public override void Expire()
    {
        SecondsToExpire = 0;

        base.Expire();
    }
}
