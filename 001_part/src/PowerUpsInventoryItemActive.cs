/*
 * Tile for a power-up with a use count. The label shows the remaining uses with an X suffix, for
 * example "3X" for 3 uses. The about dialog puts the same text into a localized template after the
 * name and description.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerUpsInventoryItemActive : PowerUpsInventoryItem {

    public override string PowerUpType {
        get {
            return "active";
        }
    }

    public PowerUpActive ActivePowerUp {
        get {
            return PowerUp as PowerUpActive;
        }
    }

    protected override void ShowAboutModal()
    {
        var aboutText = LanguageManager.GetText("app_store_active_about_modal");
        var aboutMessage = string.Format(aboutText, ActivePowerUp.UseCount + "X");

        AlertManager.Instance.ShowMessage(PowerUp.LocalizedName, PowerUp.LocalizedDescription + ". " + aboutMessage);
    }

    public override void UpdateInterface() 
    {
        countLabel.text = ActivePowerUp.UseCount.ToString() + "X";
    }
}
