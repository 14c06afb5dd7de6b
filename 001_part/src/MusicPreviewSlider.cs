/*
 * Plays two AudioSources in step, a back and a front clip, with a slider showing and seeking the
 * back clip's progress. Start creates both sources and disables the controls, so the clip setters
 * need Start to have run first. The controls become interactable only once both clips are set.
 * Play and Stop switch the button sprite and run or kill a looping pulse tween.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MusicPreviewSlider : MonoBehaviour {

	public Sprite playSprite;
	public Sprite stopSprite;
	public Button previewButton;
	public Slider slider;
	
	private bool isPlaying = false;
	private float sliderSetValue;
	private Sequence buttonAnimation;
	private AudioSource backSource, frontSource;

	public bool IsInteractable
	{
		get { return previewButton.interactable; }
		set
		{
			previewButton.interactable = value;
			slider.interactable = value;
		}
	}

	void Start () 
	{
		previewButton.image.sprite = playSprite;
		
		backSource = gameObject.AddComponent<AudioSource>();
		backSource.playOnAwake = false;
		frontSource = gameObject.AddComponent<AudioSource>();
		frontSource.playOnAwake = false;

		IsInteractable = false;
	}

	void Update ()
	{
		if (!isPlaying)
			return;

		// At 15s into a 60s clip this gives 0.25.
		float sliderValue = backSource.time / backSource.clip.length;
		// Records the value written by code so that OnSliderDrag can ignore the change it
		// triggers.
		sliderSetValue = sliderValue;
		slider.value = sliderValue;

		// A clip that ends on its own resets the button and slider through Stop.
		if (!backSource.isPlaying)
			Stop();
	}

	public void TogglePlay()
	{
		if (isPlaying)
			Stop();
		else
			Play();
	}

	public void OnSliderDrag()
	{
		float evalutatedValue = slider.value;
		// Ignores changes that match the last value set by Update, so only user drags seek.
		if (Mathf.Approximately(evalutatedValue, sliderSetValue))
			return;

		float delta = Mathf.Clamp(evalutatedValue, 0f, 1f);
		// A value of 0.5 on a 60s clip seeks to 30s. Both sources move to the same time to stay in
		// sync.
		float newTime = Mathf.Lerp(0, backSource.clip.length, delta);

		backSource.time = newTime;
		frontSource.time = newTime;
	}
	
	public void Play () 
	{	
		isPlaying = true;

		Image image = previewButton.image;

		Color tintColor = Color.white;
		tintColor.a = 0.4f;
		image.sprite = stopSprite;
		Sequence seq = DOTween.Sequence();
		seq.Append(image.DOColor(tintColor, 0.4f).SetEase(Ease.InOutCubic));
		seq.Append(image.DOColor(Color.white, 0.4f).SetEase(Ease.InOutCubic));
		seq.AppendInterval(0.3f);
		// -1 loops forever, so the tween runs until Stop kills it.
		seq.SetLoops(-1);

		buttonAnimation = seq;

		backSource.Play();
		frontSource.Play();
	}


	public void Stop () 
	{
		isPlaying = false;

		if (buttonAnimation != null)
		{
			buttonAnimation.Kill();
			buttonAnimation = null;
		}

		previewButton.image.color = Color.white;
		previewButton.image.sprite = playSprite;
		slider.value = 0;

		backSource.Stop();
		frontSource.Stop();
	}

	public void SetBackClip(AudioClip clip)
	{
		backSource.clip = clip;
		CheckAudioClipsLoad();
	}

	public void SetFrontClip(AudioClip clip)
	{
		frontSource.clip = clip;
		CheckAudioClipsLoad();
	}

	private void CheckAudioClipsLoad()
	{
		// Either setter may be called first; the controls are enabled once both clips are present.
		if (frontSource.clip != null && backSource.clip != null)
			OnAudioClipsLoad();
	}

	private void OnAudioClipsLoad()
	{
		IsInteractable = true;
	}
}
