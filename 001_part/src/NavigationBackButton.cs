/*
 * The button's click and the Escape key both call Back, which disables the button, hides this
 * object and pops scene navigation.
 */
using UnityEngine;

public class NavigationBackButton : MonoBehaviour
{
	private AnimatedButton button;

	void Awake()
	{
		this.button = this.GetComponent<AnimatedButton>();

		// Clears existing listeners so Back is the only click action.
		this.button.onClick.RemoveAllListeners();
		this.button.onClick.AddListener(Back);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}

	public void Back()
	{
		this.button.Interactable = false;
		this.gameObject.SetActive(false);
		SceneNavigation.Pop();
	}
}
