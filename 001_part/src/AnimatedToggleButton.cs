/*
 * Button that flips a boolean state on each click and shows either its normal or its active
 * content to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedToggleButton : AnimatedButton
{
	[Header("Toggle")]
	public string id;
	[SerializeField] private bool _state;

	[Header("Content states")]
	public GameObject normalContent;
	public GameObject activeContent;

	public StateChangeEvent onStateChange = new StateChangeEvent();

	public bool State
	{
		get { return _state; }
		set
		{
			// Setting the same value does nothing, so onStateChange fires only on a real change.
			if (_state == value)
				return;

			_state = value;
			StateDidChange();
		}
	}

	void Start()
	{
		UpdateContent();
	}

	/// <summary>
	/// Updates the visible content without raising onStateChange, which lets a group adjust buttons
	/// without re-entering its handler.
	/// </summary>
	public void SetStateSilently(bool state)
	{
		_state = state;
		UpdateContent();
	}

	protected override void OnButtonClick()
	{
		base.OnButtonClick();
		State = !State;
	}

	protected virtual void StateDidChange()
	{
		if (onStateChange != null)
			onStateChange.Invoke(State);

		UpdateContent();
	}

	private void UpdateContent()
	{
		normalContent.SetActive(!_state);
		activeContent.SetActive(_state);
	}

	public class StateChangeEvent : UnityEngine.Events.UnityEvent<bool> { }
}
