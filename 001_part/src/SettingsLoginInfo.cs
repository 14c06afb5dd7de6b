/*
 * Fetches and shows the logged-in user's name and picture, resetting them to placeholders first
 * and fetching again on every login state change. The fetch result selects the success or error
 * container, and the popup's change-picture option is enabled only on success. IsError lets other
 * code detect the failed case.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsLoginInfo : MonoBehaviour
{
	public static SettingsLoginInfo Instance;

	public LoginOptionsPopup popup;
	public WebImage picture;
    public Text userNameLabel;

	public GameObject successContainer;
	public GameObject errorContainer;

	public bool IsError {
        get {
        	return errorContainer.activeSelf;
        }
    }

    void Awake() {
        Instance = this;
    }

    void Start() {
        LoginManager.Instance.onStateChange += OnLoginStateChange;
    }

    void OnLoginStateChange(LoginManager.State state) {
        UpdateUserInfo();
    }

    public void UpdateUserInfo() {
        var state = LoginManager.Instance.LoginState;
        var loggedIn = state != LoginManager.State.LoggedOut;

        // When logged out, the placeholders stay and the containers keep their previous state.
        picture.Url = null;
        userNameLabel.text = "...";

        if (loggedIn) {
            StartCoroutine(API.GetUserData(OnGetUserData, OnGetUserDataFailed));
        }
    }

    void OnUpdateContent(bool success) {
        popup.changePictureOption.Interactable = success;
        successContainer.SetActive(success);
        errorContainer.SetActive(!success);
    }

    void OnGetUserDataFailed(APIError error) {
        OnUpdateContent(false);
    }

    void OnGetUserData(UserData data) {
        // Falls back to the username when name is null, then uppercases it.
        userNameLabel.text = (data.name ?? data.username).ToUpper();
        picture.Url = data.imageUrl;
        OnUpdateContent(true);
    }
    
    void OnDestroy() {
        if (LoginManager.Instance != null) {
            LoginManager.Instance.onStateChange -= OnLoginStateChange;
        }
        if (Instance == this) {
            Instance = null;
        }
    }
}
