/*
 * Sends the trimmed e-mail to API.PostForgotPassword and locks the field and button until the
 * answer arrives. On success a confirmation is shown, and its OK dismisses the form. On failure
 * the controls unlock and one of two messages appears, depending on whether the server answered
 * 404. Instance builds the canvas from the "reset_password" prefab when none exists, and Awake
 * sets _instance during that call.
 */
using UnityEngine.UI;

/// <summary>
/// Asks the server to send a password reset link to the e-mail typed in; an unknown e-mail gets its
/// own message.
/// </summary>
public class ResetPasswordCanvas : CanvasToggler
{
    static ResetPasswordCanvas _instance;

    public static ResetPasswordCanvas Instance
    {
        get
        {
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("reset_password");
            }
            return _instance;
        }
    }

    public InputField emailInput;
    public AnimatedButton sendButton;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    protected override void WillShow()
    {
        base.WillShow();
        // Each showing starts with an empty field and unlocked controls.
        emailInput.text = string.Empty;
        SetInteractable(true);
    }

    void SetInteractable(bool interactable)
    {
        emailInput.interactable = interactable;
        sendButton.Interactable = interactable;
    }

    public void Send()
    {
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE);
        SetInteractable(false);
        // The address is not checked here; an empty one is sent as it is.
        StartCoroutine(API.PostForgotPassword(emailInput.text.Trim(), _ => OnEmailSent(), OnSendEmailFailed));
    }

    /// <summary>
    /// The controls stay locked on success, because the form closes after the confirmation.
    /// </summary>
    void OnEmailSent()
    {
        // The form closes once the player has read the confirmation.
        AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_reset_pass_email_sent"),
            LanguageManager.GetText("app_reset_pass_email_sent_message"), Dismiss);
    }

    void OnSendEmailFailed(APIError error)
    {
        SetInteractable(true);

        // A 404 is taken to mean the e-mail is unknown; a null error or any other status gets the
        // generic not-sent message.
        if (error != null && error.statusCode == 404)
        {
            AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_reset_pass_email_not_found_title"),
                LanguageManager.GetText("app_reset_pass_email_not_found_message"));
            return;
        }

        AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_reset_pass_email_not_sent_title"),
            LanguageManager.GetText("app_reset_pass_email_not_sent_message"));
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
