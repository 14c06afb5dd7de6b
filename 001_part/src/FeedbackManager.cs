/*
 * Shows pooled floating precision texts for hits, misses and calibration results above lane
 * columns. Each Show method takes a PrecisionText from textPool and returns silently if the pool
 * yields null. It then sets the text in upper case and passes a completion callback that adds that
 * same instance back to the pool. Instance is set in Awake, and the column transforms are read
 * from the children of columnsContainer in Start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FeedbackManager : MonoBehaviour
{
    public static FeedbackManager Instance;

    public Pool textPool;

    public Transform columnsContainer;
    private Transform[] _columns;

    public Transform[] Columns
    {
        get { return _columns; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Columns are cached in child order, so index i is the container's i-th child. Columns
        // stays null until Start has run.
        _columns = new Transform[columnsContainer.childCount];

        for (int i = 0; i < columnsContainer.childCount; i++)
        {
            _columns[i] = columnsContainer.GetChild(i);
        }
    }

    public void ShowCalibrationFeedback(int column, int sign)
    {
        var text = textPool.Remove<PrecisionText>();
        if (text == null)
            return;
        text.ShowCalibrationFeedback(column, sign, () => textPool.Add(text));
    }

    public void ShowHit(int column, string text, int score)
    {
        var feedback = textPool.Remove<PrecisionText>();
        if (feedback == null)
            return;
        feedback.precisionText.text = text.ToUpper();
        feedback.ShowHit(column, score, () => textPool.Add(feedback));
    }

    public void ShowCalibrationPerfectHit(int column)
    {
        var hit = textPool.Remove<PrecisionText>();
        if (hit == null)
            return;
        // Both calibration lines come from LanguageManager keys instead of from the caller.
        var text = LanguageManager.GetText("app_calibration_perfect_title").ToUpper();
        var subtitle = LanguageManager.GetText("app_calibration_perfect_subtitle").ToUpper();
        hit.ShowPerfectHit(column, text, subtitle, () => textPool.Add(hit));
    }

    public void ShowPerfectHit(int column, string text, int score)
    {
        var hit = textPool.Remove<PrecisionText>();
        if (hit == null)
            return;
        hit.precisionText.text = text.ToUpper();
        hit.ShowPerfectHit(column, score, () => textPool.Add(hit));
    }

    public void ShowMiss(int column, string text, int score)
    {
        var hit = textPool.Remove<PrecisionText>();
        if (hit == null)
            return;
        hit.precisionText.text = text.ToUpper();
        hit.ShowMiss(column, score, () => textPool.Add(hit));
    }
}
