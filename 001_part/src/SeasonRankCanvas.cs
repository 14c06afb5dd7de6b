using UnityEngine;
using DG.Tweening;
using System.Collections;

public class SeasonRankCanvas : CanvasToggler
{
    private static SeasonRankCanvas _instance;

    public RankController rank;

    public static SeasonRankCanvas Instance
    {
        get
        {
            // The getter never assigns _instance itself; it returns whatever Awake stored, so it
            // stays null unless CreateCanvas causes this component's Awake to run.
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("season_ranking");
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    protected override void WillShow()
    {
        base.WillShow();
        rank.Refresh();
    }

    protected override IEnumerator AnimateShow()
    {
        // Puts the panel in its lowered, 0.8-scale pose before the base show runs.
        OnAnimUpdate(0);
        yield return base.AnimateShow();
        PlayAnim(DOTween.To(() => 0, OnAnimUpdate, 1, 0.4f).SetEase(Ease.OutCubic));
    }

    protected override IEnumerator AnimateHide()
    {
        yield return base.AnimateHide();
        PlayAnim(DOTween.To(() => 1, OnAnimUpdate, 0, 0.4f).SetEase(Ease.InCubic));
    }

    private void OnAnimUpdate(float time)
    {
        var rt = rank.transform as RectTransform;

        // At time 0 yDelta is -1100, so the bottom offset is -960 and the top offset is -1450; at
        // time 1 they are 140 and -350.
        var yDelta = Mathf.Lerp(-1100, 0, time);

        rt.offsetMin = new Vector2(52, 140 + yDelta);
        rt.offsetMax = new Vector2(-52, -350 + yDelta);

        rt.localScale = Vector3.one * Mathf.Lerp(0.8f, 1, time);
    }

    void OnDestroy()
    {
        // Clearing the reference lets the Instance getter create the canvas again.
        _instance = null;
    }
}
