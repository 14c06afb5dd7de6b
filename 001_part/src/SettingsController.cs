/*
 * Handles the settings screen buttons. Most handlers forward directly to singleton managers or
 * scene navigation, and the Test methods trigger sample alerts, rewards and loading screens. The
 * restore purchases button starts hidden in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsController : MonoBehaviour
{
	public GameObject restorePurchasesButton;

    void Awake() {
        restorePurchasesButton.SetActive(false);
    }

    public void Calibrate() {
        // The manager state is set before Push so it is already in place when the Game scene reads
        // it.
        MainManager.Instance.CurrentKit = null;
        MainManager.Instance.GameKit = null;
        MainManager.Instance.isMultiplayer = false;
        MainManager.Instance.NeedsCalibration = true;

        SceneNavigation.Push("Game");
    }

    public void LoginWithMail() {
        LoginCanvas.Instance.Present();
    }

    public void ManageSubscription() {
        SubscriptionCanvas.Instance.Present();
    }

    public void ResetAllData() {
        MainManager.Instance.AskForAppReset();
    }

    public void RateOnAppStore() {
        // Requests the in-app review through AppReview instead of opening a store link.
        AppReview.RequestInAppIfNeeded();
    }

    public void ShowLevelBuilder() {
        SceneNavigation.Push("LevelBuilder");
    }

    /// <summary>
    /// The test methods that follow show sample alerts whose callbacks only log or open a follow-up
    /// message.
    /// </summary>
    public void TestAlertMessage() {
        AlertManager.Instance.ShowMessage("Hello, there!", "This is just a simple message. Try to tap outside the window to close it.", "Oh, right!", () => {
            Debug.Log("ALERT CLOSED");
        });
    }

    public void TestAlertCancelable() {
        AlertManager.Instance.ShowCancelable("Hello, there!", "Welcome to Super Pads Tiles! Do you like to play a music right now?", "For sure!", "Not now", () => {
            Debug.Log("ALERT BUTTON SUCCESS");
        }, () => {
            Debug.Log("ALERT BUTTON CLOSED");
        });
    }

    public void TestAlertNotEnoughCoins() {
        AlertManager.Instance.ShowNotEnoughCoins();
    }

    public void TestAlertAskForNotifications() {
        AlertManager.Instance.ShowAskForNotifications(null, null);
    }

    public void TestPurchaseWithCoins() {
        AlertManager.Instance.ShowPurchaseWithCoins("Meu rim", 30, () => {
            AlertManager.Instance.ShowMessageClose("Incr\u00edvel!", "Agora ele \u00e9 todo seu :)");
        }, null);
    }

    public void TestReceiveCoins() {
        AlertManager.Instance.ShowReceiveCoins(150);
    }

    public void TestReceiveGems() {
        AlertManager.Instance.ShowReceiveGems(10);
    }

    public void TestCanvasContainer() {
        SceneNavigation.Show("CanvasContainerTests", true);
    }

    public void TestAlertYesNo() {
        // The final boolean is true here and false in the next test, which is the only difference
        // in how the two yes-no alerts are called.
        AlertManager.Instance.ShowCancelableYesNo("Está curtindo?", "O que acha do Super Pads Tiles, está curtindo?", () => {
            AlertManager.Instance.ShowMessageClose("Uhul!", "Que bom!");
        }, () => {
            AlertManager.Instance.ShowMessageClose("Ah...", "Que pena :(");
        }, true);
    }

    public void TestAlertNoYes() {
        AlertManager.Instance.ShowCancelableYesNo("O correto é...", "Biscoito?", () => {
            AlertManager.Instance.ShowMessageClose("Eu sabia!", "Claro que é biscoito");
        }, () => {
            AlertManager.Instance.ShowMessageClose("Claro", "É bolacha!");
        }, false);
    }

    public void TestInterstitial() {
        AlertManager.Instance.ShowInterstitial();
    }

    public void TestWinCoins() {
        // Plays the cash register effect and adds 50 coins straight to the wallet, without any
        // purchase.
        AudioManager.Instance.ForcePlayEffect(AudioManager.CASH_REGISTER, false, false);
        WalletManager.Instance.Coins += 50;
    }

    public void TestCancelableLoading() {
        // Cancelling this loading screen opens a message, and nothing here hides it any other way.
        AlertManager.Instance.ShowLoading("Loading forever", true, () => {
            AlertManager.Instance.ShowMessage("Cancelado", "Você cancelou o carregamento.", null, null);
        });
    }

    public void TestLoadingWithTimer() {
        AlertManager.Instance.ShowLoading(null, false, null);
        // Invoke calls HideLoading on the alert manager by name after 3 seconds, so renaming that
        // method would break this without a compile error.
        AlertManager.Instance.Invoke("HideLoading", 3);
    }

    public void ReloadScene() {
        // Reloads by navigating to the Main scene with a loading screen.
        SceneNavigation.ShowWithLoading("Main");
    }

    public void RestorePurchases() {
        InAppPurchaseManager.Instance.RestorePurchases();
    }

    public void TestPrepareForLevel() {
        PrepareForLevelCanvas.Instance.Present();
    }
}
