/*
 * Switches between the logged-in and logged-out containers as the login state changes, and slides
 * the panel between its authored Y position and 350 units below it. Awake records the authored
 * position and hides instantly. Start subscribes and applies the current state, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using DG.Tweening;

public class SettingsLoginController : MonoBehaviour
{
    public GameObject loggedInContainer;
    public GameObject loggedOutContainer;
    public AnimatedButton[] authenticationButtons;

    private float defaultPosition;

    void Awake() {
        var rect = transform as RectTransform;
        defaultPosition = rect.anchoredPosition.y;
        Hide(false);
    }

    void Start() {
        LoginManager.Instance.onStateChange += OnLoginStateChange;
        // Applying the current state right away covers a login that happened before this
        // subscribed.
        OnLoginStateChange(LoginManager.Instance.LoginState);
    }

    void OnLoginStateChange(LoginManager.State state) {
        // Every state other than LoggedOut counts as logged in.
        var loggedIn = state != LoginManager.State.LoggedOut;

        loggedInContainer.SetActive(loggedIn);
        loggedOutContainer.SetActive(!loggedIn);

        SettingsLoginInfo.Instance.UpdateUserInfo();
    }

    public void RequestEmailLogin() {
        LoginCanvas.Instance.Present();
    }

    public void RequestFacebookLogin() {
        LoginManager.Instance.RequestFacebookLogin(null);
    }

    void OnDestroy() {
        if (LoginManager.Instance != null) {
            LoginManager.Instance.onStateChange -= OnLoginStateChange;
        }
    }

    public void Show(bool animated = true) {
        var rect = transform as RectTransform;

        // Killing running tweens first lets a show cleanly interrupt a half-finished hide.
        rect.DOKill();

        if (animated) {
            rect
                .DOAnchorPosY(defaultPosition, 0.4f)
                .SetEase(Ease.OutBack);
        }
        else {
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, defaultPosition);
        }

        foreach (var button in authenticationButtons) {
            button.Show(animated);
        }

        // Showing the panel retries the user info fetch when the last attempt left the error
        // container active.
        if (SettingsLoginInfo.Instance.IsError) {
            SettingsLoginInfo.Instance.UpdateUserInfo();
        }
    }

    public void Hide(bool animated = true) {
        var rect = transform as RectTransform;
        rect.DOKill();

        if (animated) {
            rect
                .DOAnchorPosY(defaultPosition - 350f, 0.4f)
                .SetEase(Ease.InBack);
        }
        else {
            var pos = rect.anchoredPosition;

            // Matches the animated hide target, 350 units below the recorded position.
            pos.y = defaultPosition - 350f;

            rect.anchoredPosition = pos;
        }

        foreach (var button in authenticationButtons) {
            button.Hide(animated);
        }
    }
}
