/*
 * Runs the multiplayer matchmaking overlay: Show stores a completion callback, and WillShow
 * schedules the staggered intro animations and sends the opponent request. Update then polls until
 * both the 2-second intro timer and the opponent callback have fired, or until 10 seconds have
 * passed. If matchData has exactly two matches, StopRoulettes fills and stops the player panels,
 * ShowCoins deducts the bid, and StartGame loads the "Game" scene and hides the overlay. On
 * timeout or a wrong match count, an alert is shown, the overlay hides, and the completion gets
 * false from the alert callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MPTransitionController : CanvasToggler
{		
	/// <summary>
	/// Set in Awake with no duplicate check, so the last instance to awake wins. The object
	/// survives scene loads until AnimateHide destroys it 1.5 seconds after hiding starts.
	/// </summary>
	public static MPTransitionController Instance;
	
	public RectTransform mePanel;
	public MPTransitionPanel player1Panel;
	public MPTransitionPanel player2Panel;
	
	public MPTransitionUserDetails meDetails;
	
	public Image versusImage;

	public WebImage meImage;
	
	/// <summary>
	/// Update acts only when this flag and opponentsReady are both true. It clears both before
	/// acting, so the match-found path runs once.
	/// </summary>
	private bool transitionReady = false;
	private bool opponentsReady = false;

	/// <summary>
	/// Called at most once and then nulled: with true when a match is found, or with false from the
	/// no-match alert's callback.
	/// </summary>
	private Action<bool> completion;

	private DateTime startLoadingDate;
	private bool isLoading = false;
	
	/// <summary>
	/// Compared against seconds elapsed since startLoadingDate. If the request started at 0s, the
	/// timeout branch fires on the first Update at or after 10.0s, and it is checked before
	/// readiness, so timeout wins a tie.
	/// </summary>
	public const int MaxLoadingSeconds = 10;
	
	//--------------------------------------
	// CanvasToggler
	//--------------------------------------
	
	protected override float BackgroundOpacity { get { return 0.7f; } }
	protected override float BackgroundShowDelay { get { return 0.5f; } }
	protected override float BackgroundShowDuration { get { return 1.0f; } }
	
	protected override void Awake()
	{
		base.Awake();
		
		Instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		// Starts at zero scale so ShowVersus grows the image from nothing.
		versusImage.transform.localScale = Vector3.zero;
		
		// Moving pivot Y while anchoredPosition stays fixed shifts the rect by its own height.
		// ShowMePanel tweens this to 1 and HideMePanel tweens it back to 0.
		mePanel.pivot = new Vector2(0.5f, 0);
	}
		
	//--------------------------------------
	// Public
	//--------------------------------------
	
	public void Show(Action<bool> completion)
	{
		// Stored before Show() so it is in place before WillShow starts the request.
		this.completion = completion;

		Show();
	}

	//--------------------------------------
	// CanvasToggler Animation Methods
	//--------------------------------------
	
	protected override void WillShow()
	{	
		ShowMePanel();

		// Schedule: the me panel shows at once, player panels at 0.1s, the gate sound at 0.27s,
		// and the versus image at 1.0s. The 2.0s TransitionReady timer holds back the result even
		// if opponents arrive sooner.
		Invoke("ShowPlayerPanels", 0.1f);

		Invoke("ShowVersus", 1.0f);

		Invoke("PlayGateEffect", 0.27f);
		
		RequestOpponents();
		Invoke("TransitionReady", 2.0f);
		
		base.WillShow();
	}
	
	//--------------------------------------
	// Updates
	//--------------------------------------
	
	void Update()
	{
		if (!isLoading)
			return;

		Kit currentKit = MainManager.Instance.CurrentKit;
		
		if ((DateTime.Now - startLoadingDate).TotalSeconds >= MaxLoadingSeconds)
		{
			Analytics.FindMultiplayerFailTimeout(currentKit);
			
			StopLoadingWithNoMatches();
			return;
		}
		
		if (!transitionReady || !opponentsReady)
			return;
		
		transitionReady = false;
		opponentsReady = false;
		
		// StopRoulettes indexes matches[0] and matches[1], so anything other than exactly two
		// entries is treated as no match.
		if (MultiplayerManager.Instance.matchData == null || MultiplayerManager.Instance.matchData.matches.Length != 2)
		{			
			Analytics.FindMultiplayerFailNoPlayers(currentKit);

			StopLoadingWithNoMatches();
			return;
		}
		
		Analytics.MultiplayerMatchFound(currentKit);
		
		StopRoulettes();

		if (completion != null)
		{
			completion(true);
			completion = null;
		}

		isLoading = false;
	}
	
	private void StopLoadingWithNoMatches()
	{
		// Cleared first so Update stops polling and cannot reach this path a second time.
		isLoading = false;

		AlertManager.Instance.ShowMessage(LanguageManager.GetText("mp_no_match_title"),
		                                  LanguageManager.GetText("mp_no_match_message"), null, delegate {
			if (completion != null)
			{
				completion(false);
				completion = null;
			}
		});

		Hide();
	}
	
	//--------------------------------------
	// Networking
	//--------------------------------------

	private void TransitionReady()
	{
		this.transitionReady = true;
	}
	
	private void RequestOpponents()
	{
		// The timeout clock starts here, and the callback ignores its argument; the match is read
		// later from MultiplayerManager.Instance.matchData.
		this.startLoadingDate = DateTime.Now;
		this.isLoading = true;

		MultiplayerManager.Instance.RequestOpponents(delegate(MultiplayerMatchData obj) 
		{
			this.opponentsReady = true;
		});
	}
	
	//--------------------------------------
	// Transition Panels
	//--------------------------------------

	public void ShowMePanel()
	{
		// With no user data the image URL is set to null.
		meImage.Url = LoginManager.Instance.UserData == null ? null : LoginManager.Instance.UserData.imageUrl;
		
		mePanel.DOPivotY(1, 0.3f).SetEase(Ease.OutQuint);
		
		meDetails.SetText(LanguageManager.GetText("me").ToUpper());
		meDetails.Invoke("Show", 0.1f);
	}
	
	private void HideMePanel()
	{
		mePanel.DOPivotY(0, 0.3f).SetEase(Ease.InQuint);
	}
	
	/// <summary>
	/// Collapses the panels and the versus image, turns the background off, and schedules this
	/// persistent object's destruction before running the base hide coroutine.
	/// </summary>
	protected override System.Collections.IEnumerator AnimateHide()
	{
		HideMePanel();
		
		HidePlayerPanels();
		
		HideVersus();
		
		background.enabled = false;
		
		Destroy(gameObject, 1.5f);
		
		return base.AnimateHide();
	}
	
	/// <summary>
	/// The overlay survives the scene load through DontDestroyOnLoad and hides itself 0.4 seconds
	/// after the load call.
	/// </summary>
	public void StartGame()
	{
		MainManager.Instance.isMultiplayer = true;

		CanvasNavigation.Reset();
		
		SceneManager.LoadScene("Game");
		
		Invoke("Hide", 0.4f);
	}
	
	private void StopRoulettes()
	{
		// The URLs and names must be assigned before each StopRoulette, which reads them. Player 2
		// stops 0.6s after player 1, coins show at 1.5s, and the game starts at 3.0s.
		UserScoreData[] users = MultiplayerManager.Instance.matchData.matches;

		player1Panel.pictureUrl = users[0].user.imageUrl;
		player1Panel.playerName = users[0].user.name;

		player2Panel.pictureUrl = users[1].user.imageUrl;
		player2Panel.playerName = users[1].user.name;
		
		player1Panel.StopRoulette();		
		player2Panel.Invoke("StopRoulette", 0.6f);

		AdsManager.Instance.HideBanner();
		
		Invoke("ShowCoins", 1.5f);
		
		Invoke("StartGame", 3.0f);
	}
	
	private void ShowCoins()
	{
		// The bid is deducted only here, 1.5s after a match is found. The badges then appear
		// staggered at 0, 0.2 and 0.4 seconds.
		WalletManager.Instance.Coins -= MainManager.Instance.multiplayerBidAmount;
		
		meDetails.coinsBadge.Show();

		player1Panel.details.coinsBadge.Invoke("Show", 0.2f);
		player2Panel.details.coinsBadge.Invoke("Show", 0.4f);
	}
	
	private void PlayGateEffect()
	{
		AudioManager.Instance.ForcePlayEffect(AudioManager.MULTIPLAYER_GATE);
	}
	
	private void ShowPlayerPanels()
	{
		player1Panel.Show();
		player2Panel.Show();
	}
	
	private void HidePlayerPanels()
	{
		player1Panel.Hide();
		player2Panel.Hide();
	}
	
	#region VS image
	
	private void ShowVersus()
	{
		// rotation is (0, 0, 720). The Z angle is set to -720 and then rotated by +720 over 1s
		// with FastBeyond360, so the image makes two full turns and lands at 0 while scaling to 1.
		Vector3 rotation = Vector3.forward * 360 * 2;
		versusImage.transform.localEulerAngles = -rotation;

		float duration = 1.0f;

		versusImage.transform.DOScale(1, duration).SetEase(Ease.InOutQuart);
		versusImage.transform.DOBlendableRotateBy(rotation, duration, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart);
	}
	
	private void HideVersus()
	{
		// The reverse of ShowVersus: two turns the other way (-720) over 0.6s while shrinking to
		// zero.
		Vector3 rotation = Vector3.forward * 360 * -2;
		
		float duration = 0.6f;
		
		versusImage.transform.DOScale(0, duration).SetEase(Ease.InOutQuart);
		versusImage.transform.DOBlendableRotateBy(rotation, duration, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart);
	}
	
	#endregion

}
