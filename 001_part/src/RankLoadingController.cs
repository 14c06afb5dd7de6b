/*
 * Shows and hides a full-screen loading overlay by fading its background and scaling an indicator
 * with tweens, and runs the animator only while the overlay is displayed. Awake puts everything in
 * the hidden state. Show and Hide each reset the shared animation group before adding their
 * tweens, so a new call replaces any tweens still running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RankLoadingController : MonoBehaviour
{
	public Image background;
	public RectTransform indicator;
    public Animator animator;
	
    private UniqueAnimations animations;

	void Awake() {
		animations = UniqueAnimations.Create(gameObject);

        background.raycastTarget = false;
		background.color = background.color.WithAlpha(0);
		indicator.localScale = Vector3.zero;

        animator.enabled = false;
	}

    [ContextMenu("Show")]
    public void Show(TweenCallback completion = null) {
        animator.enabled = true;
        animator.SetTrigger("Reset");

        background.raycastTarget = true;

        animations.Reset();
        animations.Add(
            background.DOFade(1, 0.2f).SetEase(Ease.OutCubic)
        );
        animations.Add(
            indicator.DOScale(1, 0.3f).SetEase(Ease.OutCubic).OnComplete(completion)
        );
    }

    [ContextMenu("Hide")]
    public void Hide() {
        background.raycastTarget = false;

        animations.Reset();
        animations.Add(
            background.DOFade(0, 0.2f).SetEase(Ease.InCubic).SetDelay(0.2f)
        );
        animations.Add(
            indicator.DOScale(0, 0.3f).SetEase(Ease.InCubic).OnComplete(() => {
                // The animator is disabled only after the indicator finishes shrinking, so its
                // animation keeps playing through the hide.
                animator.enabled = false;
            })
        );
    }
}
