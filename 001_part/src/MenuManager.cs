/*
 * Navigation handlers for UI buttons. Most play the positive click sound and push a named scene
 * onto SceneNavigation; the others replace the scene, pop back, or start a tile or fade transition
 * to a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
	public void ChangeSceneTo(string scene)
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		// Uses Show instead of Push, unlike the fixed-scene actions below.
		SceneNavigation.Show(scene);
	}

    public void PushScene(string scene)
    {
        // Pushes without a click sound, as TutorialAction and GameFadeAction also do.
        SceneNavigation.Push(scene);
    }

    public void PopScene()
    {
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        SceneNavigation.Pop();
    }

	public void KitsAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("Kits");
	}

	public void PlayAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		// Leads to the same Kits scene as KitsAction.
		SceneNavigation.Push("Kits");
	}

	public void RankAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("SeasonRanking");
	}

	public void SettingsAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("Settings");
	}

	public void AchievementsAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("Achievements");
	}

	public void StoreAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("Store");
	}

	public void PurchaseAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("RemoveAds");
	}

    public void MenuAction()
    {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        SceneNavigation.Push("Main");
    }

	public void GameAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        // The game scene opens through the tile transition rather than through SceneNavigation.
        TransitionsManager.Instance.TilesTransition("Game");
	}

    public void TutorialAction()
    {
        TransitionsManager.Instance.TilesTransition("Tutorial");
    }

    public void GameFadeAction()
    {
        // Fades into the game scene through Initiate, without a click sound.
        Initiate.Fade("Game");
    }


	public void RemoveAdsAction()
	{
		AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
		SceneNavigation.Push("RemoveAds");
	}
}
