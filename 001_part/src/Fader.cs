/*
 * Keeps one persistent, topmost screen overlay holding a full-screen black Image, and uses it to
 * fade to black over 0.1 s, load a scene and fade back. FadeToScene starts the chain FadeOut,
 * LoadScene, FadeIn, Finish. isAnimating turns away further requests until Finish clears it, and
 * onFadeIn fires once the new scene is visible again. Instance points at whichever Fader ran Awake
 * last.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Fader : MonoBehaviour
{
    public static Fader Instance = null;
    public Action onFadeIn;

    Canvas canvas;
    Image image;
    string sceneName;
    bool isAnimating;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        canvas = gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // 32767 is the largest sorting order a Canvas accepts, so the overlay draws above every
        // other canvas.
        canvas.sortingOrder = 32767;
        var transition = new GameObject("transition");
        transition.transform.SetParent(transform);
        image = transition.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        // Anchors spanning 0 to 1 with zero offsets stretch the image over the whole screen.
        image.rectTransform.anchorMin = Vector2.zero;
        image.rectTransform.offsetMin = Vector2.zero;
        image.rectTransform.anchorMax = Vector2.one;
        image.rectTransform.offsetMax = Vector2.zero;
    }

    public void FadeToScene(string scene)
    {
        if (isAnimating) return;
        sceneName = scene;
        FadeOut();
    }

    void FadeIn()
    {
        image.DOFade(0f, 0.1f).SetEase(Ease.OutQuad).OnComplete(Finish);
    }

    void FadeOut()
    {
        isAnimating = true;
        gameObject.SetActive(true);
        image.DOFade(1f, 0.1f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            SceneManager.LoadScene(sceneName);
            FadeIn ();
        });
    }

    void Finish()
    {
        isAnimating = false;
        gameObject.SetActive(false);

        if (onFadeIn != null)
            onFadeIn();

    }
}
