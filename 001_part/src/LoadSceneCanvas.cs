/*
 * A loading screen that outlives the scene it starts in. It waits a frame, marks itself
 * DontDestroyOnLoad, subscribes to active scene changes, pops in the indicator and then loads
 * sceneName asynchronously while filling the progress bar. When the active scene changes, it stops
 * the pulse, shrinks the indicator, destroys itself and shows the canvas flagged as initial.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class LoadSceneCanvas : CanvasToggler 
{
	public Slider progressBar;
	public RectTransform loadingIndicator;

	public string sceneName = "Main";

	private Sequence loadingAnimation;

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		DontDestroyOnLoad(gameObject);
		// The handler has to be removed in OnDestroy, since the event is static and would keep
		// calling a destroyed object.
		SceneManager.activeSceneChanged += OnSceneChange;

		yield return StartLoading();
	}

	private IEnumerator StartLoading()
	{
		loadingIndicator.localScale = Vector3.one * .5f;
		progressBar.value = 0;

		loadingIndicator.DOScale(1, .4f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(.5f);

		AnimateLoadingLabel();

		var operation = SceneManager.LoadSceneAsync(sceneName);
		while(!operation.isDone)
		{
			progressBar.value = operation.progress;
			yield return null;
		}

		progressBar.value = 1;
	}

	private void AnimateLoadingLabel()
	{
		var sequence = DOTween.Sequence();
		sequence.Append(loadingIndicator.DOScale(1.1f, .8f).SetEase(Ease.OutSine));
		sequence.Append(loadingIndicator.DOScale(1f, .8f).SetEase(Ease.InSine));
		// A loop count of -1 repeats the pulse forever, until FinishTransition kills it.
		sequence.SetLoops(-1);
		sequence.Play();

		loadingAnimation = sequence;
	}

	private void OnSceneChange(Scene from, Scene to)
	{
		StartCoroutine(FinishTransition());
	}

	private IEnumerator FinishTransition()
	{
		loadingAnimation.Kill(false);
		loadingIndicator.DOScale(0, .5f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(.5f);

		// Destroy takes effect after the current frame, so the lookup and ShowInitialCanvas below
		// still run.
		Destroy(this.gameObject);
		var mainCanvas = FindObjectsOfType<CanvasToggler>().FirstOrDefault(x => x.isInitialCanvas);
		CanvasNavigation.ShowInitialCanvas(mainCanvas);
	}

	private void OnDestroy()
	{
		SceneManager.activeSceneChanged -= OnSceneChange;
	}
}
