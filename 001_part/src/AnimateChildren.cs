/*
 * Staggers an entrance or exit animation across the direct children of this transform, each of
 * which must be a RectTransform. Show first has the animator collapse every child, then starts one
 * coroutine per child with delays that grow by DeltaDelay; Hide gives each child a random delay
 * instead. CreateAnimator maps the type field to an Animator subclass, and Scale is the only type.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class AnimateChildren : MonoBehaviour {
    public AnimationType type;

    public float startDelay = 0.2f;

    public bool showsAutomatically = true;
    
    void Start() {
        if (showsAutomatically) {
            Show();
        }
    }

    protected Animator CreateAnimator() {
        switch (type) {
        case AnimationType.Scale:
            return new AnimateChildrenScale();
        }
        return null;
    }

    public enum AnimationType {
        Scale
    }

    public void Show() {
        Animator animator = CreateAnimator();
        int i = 0;
        foreach (RectTransform c in transform) {
            animator.PrepareChild(c, i);
            i++;
        }

        // The first child animates after startDelay and each following one DeltaDelay later; with
        // the default 0.2 s and the scale animator, the fourth child starts at 0.29 s.
        float delay = startDelay;
        foreach (RectTransform c in transform) {
            StartCoroutine(WaitAndAnimate(delay, () => {
                // The null check skips children destroyed during the wait.
                if (c != null) animator.AnimateChild(c, i, true);
            }));
            delay += animator.DeltaDelay;
            i++;
        }
    }

    public void Hide() {
        Animator animator = CreateAnimator();

        for (int i = transform.childCount - 1; i >= 0; i--) {
            RectTransform c = transform.GetChild(i) as RectTransform;
            // Each child waits a random time below five steps, 0 to 0.15 s with the scale
            // animator, so the exit is scattered rather than ordered.
            float d = UnityEngine.Random.Range(0, animator.DeltaDelay * 5);
            StartCoroutine(WaitAndAnimate(d, () => {
                if (c != null) animator.AnimateChild(c, i, false);
            }));
        }
    }

    IEnumerator WaitAndAnimate(float delay, System.Action animation) {
        yield return new WaitForSeconds(delay);
        animation();
    }

    public abstract class Animator {
        public abstract float DeltaDelay { get; }

        public abstract void PrepareChild(RectTransform child, int index);
        public abstract void AnimateChild(RectTransform child, int index, bool forward);
    }

    class AnimateChildrenScale : Animator {

        public override float DeltaDelay {
            get {
                return 0.03f;
            }
        }

        public override void PrepareChild(RectTransform child, int index) {
            // Collapses the child to zero so it stays hidden until its delayed AnimateChild runs.
            child.localScale = Vector3.zero;
        }

        public override void AnimateChild(RectTransform child, int index, bool forward) {
            if (forward) {
                // Children pop in from 0.7 scale with an overshooting ease; on hide they shrink to
                // zero in 0.3 s.
                child.localScale = Vector3.one * 0.7f;
                child.DOScale(1, 0.4f).SetEase(Ease.OutBack);
            } else {
                child.DOScale(0, 0.3f).SetEase(Ease.InCubic);
            }
        }
    }
}
