/*
 * Fits a scroll view's viewport width to its content. The width is clamped between minWidth and
 * either maxWidth or the scroll rect's own width. Horizontal scrolling is turned on only when the
 * content overflows, unless disablesScrollIfSmaller is off. Start applies the size instantly, and
 * later calls can tween it through the shared animation handler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollRectResizeable : MonoBehaviour
{
	[Header("Dimensions")]
	public float minWidth;
	[Tooltip("If Max Width is 0, then parent width will be considered.")]
	public float maxWidth;

	ScrollRect scrollRect;
	UniqueAnimations animations;

	[Header("Scroll")]
	public bool disablesScrollIfSmaller = true;

	void Awake ()
	{
		scrollRect = GetComponent<ScrollRect>();
		animations = UniqueAnimations.Create(gameObject);

		// Centering the viewport horizontally while stretching it vertically makes sizeDelta.x its
		// width and a sizeDelta.y of 0 its full height, which UpdateSize relies on.
		scrollRect.viewport.anchorMin = new Vector2(0.5f, 0);
		scrollRect.viewport.anchorMax = new Vector2(0.5f, 1);
	}

	void Start ()
	{
		UpdateSize(false);
	}

	[ContextMenu("Update Size")]
	public void UpdateSize ()
	{
		UpdateSize(true);
	}

	public void UpdateSize (bool animated)
	{
		UpdateSize(scrollRect.content.sizeDelta.x, animated);
	}

	public void UpdateSize (float contentWidth, bool animated = true)
	{
		// Reset is called on the shared handler before this call adds its own tweens.
		animations.Reset();

		// Calculates clamped size
		float parentWidth = maxWidth <= 0 ? ((RectTransform)scrollRect.transform).rect.width : maxWidth;
		// With minWidth 200 and a parent width of 600, content 800 gives 600 and enables
		// scrolling, while content 100 gives 200.
		float desiredWidth = Mathf.Clamp(contentWidth, minWidth, parentWidth);
		Vector2 size = new Vector2(desiredWidth, 0);

		// Activates horizontal scroll when content is bigger than the parent
		scrollRect.horizontal = !disablesScrollIfSmaller || contentWidth > parentWidth;

		if (animated)
		{
			animations.Add(scrollRect.viewport.DOSizeDelta(size, 0.4f).SetEase(Ease.OutCubic));

			// Resets position
			if (!scrollRect.horizontal)
			{
				animations.Add(scrollRect.content.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutCubic));
			}
		}
		else
		{
			scrollRect.viewport.sizeDelta = size;

			// Resets position
			if (!scrollRect.horizontal)
			{
				scrollRect.content.anchoredPosition = Vector2.zero;
			}
		}
	}
}
