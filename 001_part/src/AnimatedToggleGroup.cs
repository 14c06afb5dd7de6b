/*
 * Coordinates toggle buttons as a group, optionally keeping at least one selected and at most one
 * selected.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class AnimatedToggleGroup : MonoBehaviour

{
	[Header("Selection")]
	public bool allowsMultipleSelection;
	public bool allowsEmptySelection;

	[Header("Buttons")]
	public AnimatedToggleButton[] buttons;

	[Header("Events")]
	public UnityEvent onStateChange;

	public int ActiveCount { get { return buttons.Count(x => x.State); } }

	public int InactiveCount { get { return buttons.Count(x => !x.State); } }

	public string[] ActiveIds { get { return buttons.Where(x => x.State).Select(x => x.id).ToArray(); } }

	public string[] InactiveIds { get { return buttons.Where(x => !x.State).Select(x => x.id).ToArray(); } }

	protected virtual void Start()
	{
		foreach (var button in buttons)
		{
			button.onStateChange.AddListener(state => OnButtonStateChange(button, state));
		}
	}

	protected virtual void OnButtonStateChange(AnimatedToggleButton button, bool state)
	{
		// With empty selection disallowed, turning off the only active button turns it back on
		// silently, yet onStateChange still fires below.
		if (!allowsEmptySelection && ActiveCount == 0)
			button.SetStateSilently(true);

		// In single selection, with B active, turning A on turns B off silently, leaving only A
		// selected.
		if (state && !allowsMultipleSelection)
		{
			foreach (var otherButton in buttons)
			{
				if (otherButton != button)
					otherButton.SetStateSilently(false);
			}
		}

		onStateChange.Invoke();
	}

	public AnimatedToggleButton FindButton(string id)
	{
		return buttons.FirstOrDefault(x => x.id == id);
	}

	/// <summary>
	/// Expects id to match a button, since FindButton returns null when none does.
	/// </summary>
	public void Select(string id)
	{
		var button = FindButton(id);
		button.State = true;
	}

    public bool IsSelected(string id)
    {
        return ActiveIds.Contains(id);
    }
}
