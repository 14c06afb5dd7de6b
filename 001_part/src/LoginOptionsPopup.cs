/*
 * Drives a popup panel that scales and slides its content in and out over a fading background with
 * DOTween, and routes its buttons to logout, cancel or picking a new profile picture. Show and
 * Hide share the IsVisible flag and the visibilityAnimation tweener, and each kills any running
 * tweens before starting its own. Picking a picture runs a coroutine that reads the file, decodes
 * it into a texture, waits for the upload through API.UpdatePicture and then refreshes the
 * settings login info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoginOptionsPopup : MonoBehaviour {

    public RectTransform content;
    public Image background;
    public WebImage picture;
    public AnimatedButton changePictureOption;

    Tweener visibilityAnimation;
    /// <summary>
    /// Resting anchored position captured in Awake; Show returns the content here and Hide offsets
    /// downward from it.
    /// </summary>
    Vector2 contentPosition;

    public bool IsVisible { get; private set; }

    void Awake() {
        // IsVisible starts true so the guard in Hide does not return early, letting Hide(false)
        // snap the popup hidden at load.
        IsVisible = true;
        contentPosition = content.anchoredPosition;
        Hide(false);
    }

    public void Show(bool animated = true) {

        if (IsVisible == true) {
            return;
        }

        IsVisible = true;

        if (visibilityAnimation != null) {
            visibilityAnimation.Kill();
        }

        // Killing every tween on content and background stops a half-finished Hide from fighting
        // the new Show.
        content.DOKill();
        background.DOKill();

        // The background catches raycasts while shown, so taps do not reach the UI behind it.
        background.raycastTarget = true;
        // Starting at 0.7 scale gives the OutBack tween room to grow the content to full size.
        content.localScale = Vector3.one * 0.7f;

        if (animated == true) {
            visibilityAnimation = content.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
            background.DOFade(0.5f, 0.4f).SetEase(Ease.InOutCubic);
            content.DOAnchorPos(contentPosition, 0.3f).SetEase(Ease.OutCubic);
        } else {
            content.localScale = Vector3.one;
            content.anchoredPosition = contentPosition;
            background.color = background.color.WithAlpha(0.6f);
        }
    }

    public void Hide(bool animated = true) {

        if (IsVisible == false) {
            return;
        }

        IsVisible = false;

        if (visibilityAnimation != null) {
            visibilityAnimation.Kill();
        }

        content.DOKill();
        background.DOKill();

        // Turning raycasts off lets touches pass through the faded background while the popup is
        // hidden.
        background.raycastTarget = false;
        // Target lies 700 units below the resting position, e.g. a resting (0, 100) becomes (0,
        // -600).
        Vector2 down = contentPosition + Vector2.down * 700f;

        if (animated == true) {
            visibilityAnimation = content.DOScale(0.7f, 0.3f).SetEase(Ease.InBack);
            background.DOFade(0f, 0.4f).SetEase(Ease.InOutCubic);
            content.DOAnchorPos(down, 0.3f).SetEase(Ease.InCubic);
        } else {
            content.localScale = Vector3.zero;
            background.color = background.color.WithAlpha(0f);
            content.anchoredPosition = down;
        }
    }

    public void ToggleVisibility() {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);

        if (IsVisible == true) {
            Hide(true);
        } else {
            Show(true);
        }
    }

    void OnButtonClick() {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        Hide(true);
    }

    public void Logout() {
        OnButtonClick();
        LoginManager.Instance.AskForLogout();
    }

    public void ChangePicture() {
        OnButtonClick();

        NativeGallery.GetImageFromGallery(OnImagePick);
    }

    void OnImagePick(string path) {

        // An empty or null path means no image was chosen, so nothing is loaded or uploaded.
        if (string.IsNullOrEmpty(path))
            return;

        StartCoroutine(LoadAndUploadImage(path));
    }

    IEnumerator LoadAndUploadImage(string path) {

        AlertManager.Instance.ShowLoading(LanguageManager.GetText("app_login_uploading_image"));

        // Load the image from local storage as a Texture2D
        WWW www = new WWW("file://" + path);
        yield return www;

        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D image = new Texture2D(2, 2);
        // Short-circuit evaluation means LoadImage runs only when the file read reported no error.
        bool loaded = string.IsNullOrEmpty(www.error) && image.LoadImage(www.bytes);
        www.Dispose();

        if (!loaded) {
            AlertManager.Instance.HideLoading();
            AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_request_picture_error_title"), LanguageManager.GetText("app_request_picture_error_message"));
            yield break;
        }

        // Yielding on the nested coroutine keeps the loading alert up until the upload coroutine
        // finishes; the user info refresh after it runs whether or not the upload succeeded.
        yield return StartCoroutine(API.UpdatePicture(image, OnUpdatePictureResult));
        AlertManager.Instance.HideLoading();
        
        // Update Profile Picture
        SettingsLoginInfo.Instance.UpdateUserInfo();
    }
     
    void OnUpdatePictureResult(bool success) {
        if (success) {
            picture.Reload();
        } else {
            AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_update_picture_error_title"), LanguageManager.GetText("app_update_picture_error_message"));
        }
    }

    void OnImagePickFailed(string error) {
        Debug.Log("COULD NOT PICK A PICTURE: " + error);
    }

    public void Cancel() {
        OnButtonClick();
    }
}
