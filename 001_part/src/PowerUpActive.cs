/*
 * Power-up bought as a number of uses. The remaining count is stored in user preferences under the
 * prefix plus "count", and the power-up is owned while that count is above zero. Expire clears the
 * count and then runs the base validation.
 */
using UnityEngine;

public class PowerUpActive : PowerUp {
    public Color mainColor;

    public Sprite enabledBackgroundSprite;

    public Sprite managementSprite;

    public int purchaseCount = 1;

    public float activeDuration = 4f;

    #region Properties

    public int UseCount
    {
        get
        {
            return UserPreferences.GetInt(PlayerPrefsPrefix + "count", 0);
        }
        set
        {
            UserPreferences.SetInt(PlayerPrefsPrefix + "count", value);
        }
    }

    public override PowerUpType Type
    {
        get
        {
            return PowerUpType.Active;
        }
    }

    public override string TypeIdentifier
    {
        get
        {
            return "active";
        }
    }

    public override bool IsOwned
    {
        get
        {
            return UseCount > 0;
        }
    }

    public virtual Color? ColumnTapColor
    {
        get
        {
            return null;
        }

    }


    #endregion

    public override void Expire()
    {
        // The count is zeroed first so that IsOwned is already false when the manager validates
        // the power-up.
        UseCount = 0;

        base.Expire();
    }
}
