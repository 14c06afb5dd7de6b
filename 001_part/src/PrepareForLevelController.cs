/*
 * Drives the pre-level screen: starting the level along one of three paths, and opening power-up
 * management.
 */
using System.Linq;
using UnityEngine;

public class PrepareForLevelController: MonoBehaviour {

	public static PrepareForLevelController Instance;

    [Space]

	public GameObject inventory;

	void Awake() {
		Instance = this;
	}

	public void StartLevel() {
		Kit currentKit = MainManager.Instance.CurrentKit;
		if (MainManager.Instance.isMultiplayer) {
			MultiplayerManager.Instance.StartGame(null);
		} else if (!CalibrationController.HasCalibratedBefore || TutorialController.WantsTutorial) {
			currentKit.UnloadAssetBundle();
			SceneNavigation.Show("Calibration", true, new string[0]);
		} else {
			TransitionsManager.Instance.TilesTransition("Game");
		}
	}

    public void ManagePowerUps() {
        // Only active power-ups go in slots, so with none owned a message replaces the management
        // alert.
        bool hasActive = PowerUpsManager.Instance.OwnedPowerUps.Any(x => x is PowerUpActive);
        if (hasActive) {
            AlertManager.Instance.ShowPowerUpsManagement();
        } else {
            AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_manage_powerups_none_title"), LanguageManager.GetText("app_manage_powerups_none_message"));
        }
    }

    void OnDestroy() {
        Instance = null;
    }

}
