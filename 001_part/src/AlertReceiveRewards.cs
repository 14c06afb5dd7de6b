/*
 * Reward popup that opens a chest and plays particles scaled by the awarded amount. AnimateShow
 * schedules ReceiveCoins 0.8 s later, which runs the chest shake-and-open sequence; midway
 * through, that sequence calls StartCoinsTransference, which tunes and plays the particles and
 * schedules Hide for after they finish. Skip cancels the pending calls and hides at once.
 * Subclasses supply MinAmount and MaxAmount, which normalize the amount.
 */
using UnityEngine;
using DG.Tweening;

public abstract class AlertReceiveRewards : Alert {
    [Header("Coins")]
    public ParticleSystem particles;
    public int amount;

    [Header("Chest")]
    public RectTransform chest;
    public RectTransform chestBase;
    public RectTransform chestOpen;
    public RectTransform chestClosed;

    [Header("Skip")]
    public RectTransform skipButton;

    /// <summary>
    /// Holds the chest sequences, which Skip resets on their own; the base animations holder
    /// handles show and hide.
    /// </summary>
    private UniqueAnimations unlockAnimations;
    private Canvas baseCanvas;

    public abstract float MinAmount {
        get;
    }
    public abstract float MaxAmount {
        get;
    }

    protected override void Awake() {
        base.Awake();

        unlockAnimations = UniqueAnimations.Create(gameObject);
    }

    void Start() {
        // The chest starts closed; the open sprite is swapped in partway through AnimateOpenChest.
        chestOpen.gameObject.SetActive(false);
        chestClosed.gameObject.SetActive(true);

        baseCanvas = chestBase.GetComponent<Canvas>();
        // Stays under the alert's own ordering until the particles start, when
        // StartCoinsTransference lifts it above them.
        baseCanvas.overrideSorting = false;
    }

    protected override void AnimateShow() {
        base.AnimateShow();

        // The skip button stays hidden until the chest animation starts, 0.8 s after showing.
        skipButton.localScale = Vector3.zero;
        Invoke("ReceiveCoins", 0.8f);
    }

    void ReceiveCoins() {
        AnimateOpenChest(0.4f);
    }

    public void AnimateOpenChest(float delay = 0) {
        chestOpen.gameObject.SetActive(false);
        // The open chest is pre-stretched to 1.24 in Y, so it settles to 1 when revealed.
        chestOpen.localScale = new Vector3(1, 1.24f, 1);

        skipButton.localScale = Vector3.one * 0.8f;
        skipButton.DOScale(1, 0.4f).SetEase(Ease.OutCubic);

        // With the 0.4 s delay from ReceiveCoins, two 0.3 s wobbles separated by 0.2 s pauses end
        // at 1.4 s, when the particles start and the closed lid squashes and rebounds over 0.3 s
        // before the open sprite replaces it at 1.7 s.
        unlockAnimations.Add(DOTween.Sequence()
            .AppendInterval(delay)
            .Append(chest.DOLocalRotate(Vector3.forward * 6, 0.1f).SetEase(Ease.InOutQuint))
            .Append(chest.DOLocalRotate(Vector3.forward * -6, 0.1f).SetEase(Ease.InOutQuint))
            .Append(chest.DOLocalRotate(Vector3.zero, 0.1f).SetEase(Ease.InOutQuint))
            .AppendInterval(0.2f)
            .Append(chest.DOLocalRotate(Vector3.forward * 6, 0.1f).SetEase(Ease.InOutQuint))
            .Append(chest.DOLocalRotate(Vector3.forward * -6, 0.1f).SetEase(Ease.InOutQuint))
            .Append(chest.DOLocalRotate(Vector3.zero, 0.1f).SetEase(Ease.InOutQuint))
            .AppendInterval(0.2f)
            .AppendCallback(StartCoinsTransference)
            .Append(chestClosed.DOScaleY(0.61f, 0.15f).SetEase(Ease.InOutQuint))
            .Append(chestClosed.DOScaleY(1f, 0.15f).SetEase(Ease.InOutQuint))
            .AppendCallback(() => {
                chestOpen.gameObject.SetActive(true);
                chestClosed.gameObject.SetActive(false);
            })
            .Append(chestOpen.DOScaleY(1, 0.12f).SetEase(Ease.InOutQuint)));

        // Runs alongside the first sequence: at delay + 1.1 s (1.5 s after ReceiveCoins) the whole
        // chest squashes to 0.81 and back in 0.16 s, while the lid is still compressing.
        unlockAnimations.Add(DOTween.Sequence()
            .AppendInterval(delay)
            .AppendInterval(1.1f)
            .Append(chest.DOScaleY(0.81f, 0.08f).SetEase(Ease.InOutQuint))
            .Append(chest.DOScaleY(1, 0.08f).SetEase(Ease.InOutQuint)));
    }

    protected override void AnimateHide() {
        base.AnimateHide();

        // Drops the chest base back under normal canvas ordering while the particles shrink away.
        baseCanvas.overrideSorting = false;
        particles.transform.DOScale(0, 0.3f).SetEase(Ease.OutCubic);
    }

    [ContextMenu("Start Transference")]
    void StartCoinsTransference() {
        // Maps amount into 0..1 across the subclass range and clamps anything outside it; with a
        // range of 100–1100 and an amount of 600, p is 0.5 and duration becomes Lerp(1.4, 5, 0.5)
        // = 3.2 s.
        float p = Mathf.Clamp01((amount - MinAmount) / (MaxAmount - MinAmount));
        var main = particles.main;
        main.duration = Mathf.Lerp(1.4f, 5, p);
        main.startLifetime = new ParticleSystem.MinMaxCurve(Mathf.Lerp(0.4f, 0.7f, p), Mathf.Lerp(0.6f, 1, p));
        main.startSpeed = new ParticleSystem.MinMaxCurve(Mathf.Lerp(0.4f, 0.7f, p), Mathf.Lerp(2f, 3.5f, p));

        ParticleSystemRenderer pRenderer = particles.GetComponent<ParticleSystemRenderer>();
        // Particles draw one order above the alert and the chest base one order above them, so the
        // chest base renders over the particles.
        pRenderer.sortingOrder = Canvas.sortingOrder + 1;

        baseCanvas.overrideSorting = true;
        baseCanvas.sortingOrder = Canvas.sortingOrder + 2;

        // Stop then Play restarts the burst even if it was already running, as can happen through
        // the context-menu entry.
        particles.Stop();
        particles.Play();

        // Closes the alert half a second after emission ends; a 3.2 s duration hides the alert at
        // 3.7 s.
        Invoke("Hide", main.duration + 0.5f);
    }

    public void Skip() {
        // Cancels both pending Invokes, so neither fires after a skip.
        CancelInvoke("ReceiveCoins");
        CancelInvoke("Hide");

        unlockAnimations.Reset();
        particles.Stop();

        Hide();
    }
}
