/*
 * Plays a "3, 2, 1" countdown overlay with a beep on each beat, then runs an optional completion
 * callback. Show derives the beat interval from the current kit's metronome BPM and starts two
 * DOTween sequences side by side. The visual one scales the container in, steps through the
 * numbers, fires the callback at zero and scales out. The audio one beeps four times at the same
 * interval. Awake stores the component in the static Instance and hides the container.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static AudioManager;

public class CountDownUI : MonoBehaviour {
    public static CountDownUI Instance;

    public Transform container;
    public Text countDownText;

    /// <summary>
    /// The callback is held only until the count reaches zero and is cleared after it runs, so it
    /// fires at most once per Show.
    /// </summary>
    TweenCallback onCountdownFinish;

    private Sequence animation;
    private Sequence animationAudio;

    private void Awake() {
        Instance = this;

        container.localScale = Vector3.zero;
        container.gameObject.SetActive(false);
    }

    public void Show(TweenCallback completion = null) {
        onCountdownFinish = completion;

        float bpm = MainManager.Instance.CurrentKit.BPMMetronome;
        // 60 / bpm is the length of one beat in seconds, so 120 BPM gives 0.5 s between numbers
        // and between beeps.
        StartAnimationAudio(60/bpm);
        StartAnimation(60/bpm);
    }

    public void StartAnimation(float beatDelay) {
        // Killing a sequence that is still running lets a new Show restart the countdown instead
        // of layering two of them.
        if (animation != null)
            animation.Kill();

        container.gameObject.SetActive(true);

        countDownText.text = "3";

        animation = DOTween.Sequence();
        // The 0.1 s scale-in comes before the first interval, so each number change lands 0.1 s
        // after its matching beep.
        animation.Append(container.DOScale(1, 0.1f));
        animation.AppendCallback(() => { SetNumber(3); });
        animation.AppendInterval(beatDelay);
        animation.AppendCallback(() => { SetNumber(2); });
        animation.AppendInterval(beatDelay);
        animation.AppendCallback(() => { SetNumber(1); });
        animation.AppendInterval(beatDelay);
        // The callback runs at zero, before the 0.2 s scale-out, so the caller continues while the
        // overlay is still shrinking.
        animation.AppendCallback(() => { SetNumber(0); OnCountdownFinish(); });
        animation.Append(container.DOScale(0, 0.2f));

        // The reference is cleared and the container deactivated only after the scale-out, leaving
        // it ready for the next Show.
        animation.OnComplete(()=> {
            animation = null;
            container.gameObject.SetActive(false);
        });
    }

    public void StartAnimationAudio(float beatDelay) {
        if (animationAudio != null)
            animationAudio.Kill();

        animationAudio = DOTween.Sequence();
        // There are four beeps with three intervals between them, matching the 3, 2, 1 and 0 steps
        // of the visual sequence.
        animationAudio.AppendCallback(() => { PlayBip(); });
        animationAudio.AppendInterval(beatDelay);
        animationAudio.AppendCallback(() => { PlayBip(); });
        animationAudio.AppendInterval(beatDelay);
        animationAudio.AppendCallback(() => { PlayBip(); });
        animationAudio.AppendInterval(beatDelay);
        animationAudio.AppendCallback(() => { PlayBip(); });

        animationAudio.OnComplete(() => {
            animationAudio = null;
        });
    }

    public void Pause() {
        // Both sequences are paused together so numbers and beeps stay in step.
        animation.Pause();
        animationAudio.Pause();
    }

    public void OnCountdownFinish() {
        if (onCountdownFinish != null)
            onCountdownFinish();

        // The callback is cleared after it is invoked, so a second call does nothing.
        onCountdownFinish = null;
    }

    public void SetNumber(int number) {
        countDownText.text = number.ToString();
    }

    void PlayBip() {
        AudioManager.Instance.ForcePlayEffect(BIP_1);
    }
}
