using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// One pooled feedback text: the precision label and the points, shown over a column. It rises,
/// fades out, then calls back so FeedbackManager returns it to the pool.
/// </summary>
public class PrecisionText : MonoBehaviour
{
    public TMP_Text precisionText;
    public TMP_Text scoreText;

    public Color hitColor = Color.white;
    public Color perfectColor = Color.white;
    public Color missColor = Color.red;

    public float rise = 1f;
    public float duration = 0.6f;

    private UniqueAnimations animations;

    void Awake()
    {
        animations = UniqueAnimations.Create(gameObject);
    }

    /// <summary>
    /// Also shows a wrong tap, whose negative score takes the miss colour.
    /// </summary>
    public void ShowHit(int column, int score, Action onComplete)
    {
        Show(column, ScoreText(score), score < 0 ? missColor : HitColor(hitColor), 1f, onComplete);
    }

    public void ShowPerfectHit(int column, int score, Action onComplete)
    {
        Show(column, ScoreText(score), HitColor(perfectColor), 1.2f, onComplete);
    }

    public void ShowPerfectHit(int column, string title, string subtitle, Action onComplete)
    {
        precisionText.text = title;
        Show(column, subtitle, perfectColor, 1.2f, onComplete);
    }

    public void ShowMiss(int column, int score, Action onComplete)
    {
        Show(column, ScoreText(score), missColor, 1f, onComplete);
    }

    /// <summary>
    /// sign is +1 for a tap before the beat and -1 for one after it.
    /// </summary>
    public void ShowCalibrationFeedback(int column, int sign, Action onComplete)
    {
        precisionText.text = LanguageManager.GetText(sign > 0 ? "app_calibration_early" : "app_calibration_late").ToUpper();
        Show(column, string.Empty, hitColor, 1f, onComplete);
    }

    /// <summary>
    /// A running power-up may set the colour of the hit texts (misses keep theirs).
    /// </summary>
    Color HitColor(Color color)
    {
        var effects = GamePowerUpsController.Instance;
        return effects.OverridesPrecisionTextColor ? effects.PrecisionTextColor : color;
    }

    static string ScoreText(int score)
    {
        return score > 0 ? "+" + score : score.ToString();
    }

    void Show(int column, string subtitle, Color color, float scale, Action onComplete)
    {
        scoreText.text = subtitle;
        precisionText.color = color;
        scoreText.color = color;

        transform.position = FeedbackManager.Instance.Columns[column].position;
        transform.localScale = Vector3.one * scale * 0.5f;

        animations.Reset();
        animations.Add(DOTween.Sequence()
            .Append(transform.DOScale(scale, 0.2f).SetEase(Ease.OutBack))
            .Join(transform.DOLocalMoveY(transform.localPosition.y + rise, duration).SetEase(Ease.OutCubic))
            .Insert(duration * 0.5f, precisionText.DOFade(0f, duration * 0.5f))
            .Join(scoreText.DOFade(0f, duration * 0.5f))
            .OnComplete(() => onComplete()));
    }
}
