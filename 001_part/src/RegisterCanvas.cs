/*
 * Collects a name, e-mail, password and an optional gallery picture, sends them to API.Register,
 * then signs the new account in through LoginManager's e-mail login and closes this form and the
 * login form under it. Instance builds the canvas from the "register" prefab through
 * SceneNavigationManager when none exists, and Awake sets _instance during that instantiation, so
 * the getter returns the new canvas. While a request is in flight, SetInteractable(false) locks
 * every field and button, and both failure callbacks unlock them. The picture field holds the
 * chosen texture, and WillShow clears it along with the fields each time the form is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Account creation form: name, e-mail, password and an optional picture from the gallery. A new
/// account is signed in at once.
/// </summary>
public class RegisterCanvas : CanvasToggler
{
    /// <summary>
    /// Set by Awake and cleared by OnDestroy; it is null while no register canvas exists in the
    /// current scene.
    /// </summary>
    static RegisterCanvas _instance;

    public static RegisterCanvas Instance
    {
        get
        {
            // CreateCanvas instantiates at once, so Awake below has already assigned _instance
            // when the call returns.
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("register");
            }
            return _instance;
        }
    }

    public InputField nameInput;
    public InputField emailInput;
    public InputField passwordInput;
    public Image pictureImage;

    public AnimatedButton registerButton;
    public AnimatedButton pictureButton;

    /// <summary>
    /// Texture sent with the registration; it is null when no picture was chosen, and then
    /// OnRegister skips the upload check.
    /// </summary>
    Texture2D picture;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    protected override void WillShow()
    {
        base.WillShow();

        nameInput.text = string.Empty;
        emailInput.text = string.Empty;
        passwordInput.text = string.Empty;
        picture = null;
        pictureImage.sprite = null;

        // The controls are unlocked each time the form is shown, whatever state an earlier attempt
        // left them in.
        SetInteractable(true);
    }

    /// <summary>
    /// Locked while the register and login requests run, so the button cannot start a second
    /// request.
    /// </summary>
    void SetInteractable(bool interactable)
    {
        nameInput.interactable = interactable;
        emailInput.interactable = interactable;
        passwordInput.interactable = interactable;
        registerButton.Interactable = interactable;
        pictureButton.Interactable = interactable;
    }

    public void PickPicture()
    {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        NativeGallery.GetImageFromGallery(OnImagePick);
    }

    void OnImagePick(string path)
    {
        // A null or empty path means no image came back; the current picture is kept.
        if (string.IsNullOrEmpty(path))
            return;

        StartCoroutine(LoadPicture(path));
    }

    IEnumerator LoadPicture(string path)
    {
        // The local file is read through a file URL, so the coroutine can yield until it is
        // loaded.
        WWW www = new WWW("file://" + path);
        yield return www;

        // LoadImage resizes the texture to the decoded image, so the initial 2x2 size does not
        // matter.
        Texture2D image = new Texture2D(2, 2);
        if (!string.IsNullOrEmpty(www.error) || !image.LoadImage(www.bytes))
        {
            AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_request_picture_error_title"), LanguageManager.GetText("app_request_picture_error_message"));
            yield break;
        }

        picture = image;
        pictureImage.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.one * 0.5f);
    }

    public void Register()
    {
        // Name and e-mail are trimmed; the password is kept exactly as typed.
        string name = nameInput.text.Trim();
        string email = emailInput.text.Trim();
        string password = passwordInput.text;

        // Only the first empty field in form order shakes, for example a name of only spaces with
        // an empty e-mail shakes just the name field.
        InputField invalidField = name.Length == 0 ? nameInput : email.Length == 0 ? emailInput : password.Length == 0 ? passwordInput : null;
        if (invalidField != null)
        {
            invalidField.transform.DOShakePosition(1.0f, Vector3.right * 20.0f, 10, 0.0f);
            return;
        }

        SetInteractable(false);
        AlertManager.Instance.ShowLoading(LanguageManager.GetText("app_generic_loading"));

        // E-mail and password are captured in the lambda so OnRegister can log in with them.
        StartCoroutine(API.Register(name, email, password, picture, result => OnRegister(email, password, result), OnRegisterFailed));
    }

    void OnRegister(string email, string password, RegistrationResult result)
    {
        AlertManager.Instance.HideLoading();

        // A failed picture upload does not stop the flow: the player is told, and login still goes
        // ahead.
        if (picture != null && !result.imageUploaded)
        {
            AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_update_picture_error_title"), LanguageManager.GetText("app_update_picture_error_message"));
        }

        // Register only creates the account; the session is opened through the usual e-mail login.
        LoginManager.Instance.RequestEmailLogin(email, password, OnLoginResponse, true);
    }

    void OnLoginResponse(bool success)
    {
        if (!success)
        {
            // Only the login failed; the account already exists, and the form is unlocked again.
            SetInteractable(true);
            return;
        }

        // Closes this form and the login form under it.
        Dismiss();
        if (LoginCanvas.Instance.IsPresented)
        {
            LoginCanvas.Instance.Dismiss();
        }
    }

    void OnRegisterFailed(APIError error)
    {
        AlertManager.Instance.HideLoading();
        SetInteractable(true);

        // The server's own message says what is wrong (e-mail taken, invalid field).
        string message = error != null && error.messages != null && error.messages.Length > 0 ? error.messages[0] : LanguageManager.GetText("app_register_failed_message");
        AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_register_failed_title"), message);
    }

    void OnDestroy()
    {
        // Cleared so the next Instance access builds a new canvas.
        _instance = null;
    }
}
