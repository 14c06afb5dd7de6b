/*
 * Abstract base for power-ups sold in the store. A power-up can be bought only while pricing data
 * is loaded and that data lists a power-up price whose item key matches FullId. Expire hands the
 * power-up to PowerUpsManager for validation. The virtual effect properties return neutral
 * defaults: zero easiness and zero caps, multipliers of 1, no immediate special, and white and
 * black colors. Subclasses override only the effects they change, keep stored state under
 * PlayerPrefsPrefix and look up localized text by type and Id.
 */
using UnityEngine;
using System.Linq;

public abstract class PowerUp : StoreItem, IPowerUpEffects {

    public Sprite inventorySprite;

    public override bool AvailableForPurchase {
        get {
            var pricingData = StoreManager.Instance.PricingData;
            if (pricingData == null) {
                return false;
            }

            // One matching entry is enough; if no power-up prices are listed, nothing is for sale.
            return pricingData.powerUpPrices.Any(x => x.item.key == FullId);           
        }
    }

    public abstract PowerUpType Type { get; }
    public abstract bool IsOwned { get; }

    public virtual void Expire() {
        PowerUpsManager.Instance.ValidatePowerUp(this, false);
    }

    #region Properties

    public virtual float EasinessToGetPerfect {
        get {
            return 0f;
        }
    }

    public virtual float SpecialDurationMultiplier {
        get {
            return 1f;
        }
    }

    public virtual float SpecialIncreaseMultiplier {
        get {
            return 1f;
        }
    }

    public virtual float PadSpeedMultiplier {
        get {
            return 1f;
        }
    }
    
    public virtual int MaxBonusMultiplier {
        get {
            return 0;
        }
    }

    public virtual int MaxSpecialMultiplier {
        get {
            return 0;
        }
    }

    public virtual bool ActivatesSpecialImmediately {
        get {
            return false;
        }
    }

    public virtual Color CustomSpecialBackgroundTop {
        get {
            return Color.white;
        }
    }

    public virtual Color CustomSpecialBackgroundBottom {
        get {
            return Color.black;
        }
    }

    public virtual bool OverridesPrecisionTextColor {
        get {
            return false;
        }
    }

    public virtual Color PrecisionTextColor {
        get {
            return Color.black;
        }
    }

    protected string PlayerPrefsPrefix {
        get {
            // For Id "x" the prefix is "powerup_x_". Subclasses append "count", "expiration_date"
            // or "duration" to it, which keeps each power-up's stored values apart.
            return "powerup_" + Id + "_";
        }
    }

    public string LocalizedName
    {
        get
        {
            // The type name is lower-cased, so an Active power-up with Id x reads the key
            // app_store_active_x_name.
            return LanguageManager.GetText("app_store_" + Type.ToString().ToLower() + "_" + Id + "_name");
        }
    }

    public string LocalizedDescription
    {
        get
        {
            return LanguageManager.GetText("app_store_" + Type.ToString().ToLower() + "_" + Id + "_description");
        }
    }

    #endregion

}
