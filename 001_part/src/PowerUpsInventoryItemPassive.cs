/*
 * Tile for a timed power-up. A coroutine started in Start refreshes the remaining-time label and
 * the progress fill every second. When no seconds remain, it calls Expire and stops. The about
 * dialog puts the remaining time into a localized template.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using TMPro;

public class PowerUpsInventoryItemPassive : PowerUpsInventoryItem {

    public Image progress;

    public override string PowerUpType {
        get {
            return "passive";
        }
    }

    public PowerUpPassive PassivePowerUp {
        get {
            return PowerUp as PowerUpPassive;
        }
    }

    protected override void Start() {
        base.Start();

        StartCoroutine(UpdateTime());
    }

    protected override void ShowAboutModal()
    {
        var aboutText = LanguageManager.GetText("app_store_passive_about_modal");
        var time = PassivePowerUp.SecondsToExpire.GetElapsedTime(true);
        var aboutMessage = string.Format(aboutText, time);

        AlertManager.Instance.ShowMessage(PowerUp.LocalizedName, PowerUp.LocalizedDescription + ". " + aboutMessage);
    }

    IEnumerator UpdateTime() {
        while (true) {
            UpdateInterface();

            // Checked after the refresh, so the last update shows zero time before the power-up
            // expires.
            if (PassivePowerUp.SecondsToExpire <= 0) {
                PowerUp.Expire();
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public override void UpdateInterface() {
        var totalSeconds = PassivePowerUp.SecondsToExpire;

        countLabel.text = totalSeconds.GetElapsedTime(true).ToUpper();
        // Fraction of the time left of the Duration written at purchase.
        progress.fillAmount = (float)totalSeconds / PassivePowerUp.Duration;
    }
}
