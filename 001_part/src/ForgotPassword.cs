/*
 * Sends a password-reset request for the typed email address and reports the result in an alert.
 * PopScene leaves the scene through SceneNavigation.
 */
using SoomlaContentEditor.AssetBundles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ForgotPassword : MonoBehaviour
{
    public InputField emailInput;
    public Button sendButton;

    public void PopScene()
    {
        SceneNavigation.Pop();
    }

    public void Send()
    {
        // The click sound plays as soon as the request coroutine starts, without waiting for the
        // response.
        StartCoroutine(API.PostForgotPassword(emailInput.text, _ => OnEmailSent(), OnSendEmailFailed));
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK_POSITIVE, false);
    }

    private void OnEmailSent()
    {
        AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_reset_pass_email_sent"),
            LanguageManager.GetText("app_reset_pass_email_sent_message"),
            null);
    }

    private void OnSendEmailFailed(APIError error)
    {
        // A 404 status gets the email-not-found message. A null error or any other status gets the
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
}
