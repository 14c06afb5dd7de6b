/*
 * Marks tutorial and calibration as wanted, then opens the Game scene.
 */
using UnityEngine;

public class CalibrationIntroController : MonoBehaviour
{
    public void StartCalibrating()
    {
		TutorialController.WantsTutorial = true;
		MainManager.Instance.NeedsCalibration = true;

		SceneNavigation.Show("Game", true, new string[0]);
    }
}
