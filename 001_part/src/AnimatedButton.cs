using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Button that shrinks while pressed and grows in and out with Show and Hide. Taps are ignored while
/// the component is disabled or not Interactable.
/// </summary>
public class AnimatedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public UnityEvent onClick = new UnityEvent();

	[SerializeField] private bool interactable = true;

	private UniqueAnimations animations;
	private bool isPressed;

	public bool Interactable
	{
		get { return interactable; }
		set { interactable = value; }
	}

	/// <summary>
	/// Created on first use, because other objects may call Hide(false) from their own Awake before
	/// this one has woken.
	/// </summary>
	private UniqueAnimations Animations
	{
		get
		{
			if (animations == null)
				animations = UniqueAnimations.Create(gameObject);

			return animations;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!interactable)
			return;

		isPressed = true;
		Animations.Reset();
		Animations.Add(transform.DOScale(0.9f, 0.1f).SetEase(Ease.OutCubic));
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!isPressed)
			return;

		isPressed = false;
		Animations.Reset();
		Animations.Add(transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack));
	}

	// The event system sends the click only when the finger lifts over the button without dragging.
	public void OnPointerClick(PointerEventData eventData)
	{
		Click();
	}

	/// <summary>
	/// Acts as a tap, so the back key and code can press the button the way a finger does.
	/// </summary>
	public void Click()
	{
		if (!enabled || !interactable)
			return;

		OnButtonClick();
	}

	protected virtual void OnButtonClick()
	{
		onClick.Invoke();
	}

	// The parameterless overloads exist for Invoke("Show", delay) and Invoke("Hide", delay).
	public void Show()
	{
		Show(true);
	}

	public void Show(bool animated)
	{
		Animations.Reset();

		if (animated)
			Animations.Add(transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack));
		else
			transform.localScale = Vector3.one;
	}

	public void Hide()
	{
		Hide(true);
	}

	public void Hide(bool animated)
	{
		Animations.Reset();

		if (animated)
			Animations.Add(transform.DOScale(0f, 0.3f).SetEase(Ease.InBack));
		else
			transform.localScale = Vector3.zero;
	}
}
