/*
 * Runs the email and Facebook login screen: it checks both fields, sends the request through
 * LoginManager and closes the login canvas on success. While a request is pending, every input and
 * button is disabled. A failed response re-enables them, and so does PrepareForShow, which should
 * run before the screen is shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoginController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no controller is alive.
    /// </summary>
    public static LoginController Instance;

    public InputField emailInput;
    public InputField passwordInput;

    public AnimatedButton backButton;
    public AnimatedButton loginButton;
    public AnimatedButton facebookButton;
    public AnimatedButton forgotButton;
    public AnimatedButton registerButton;

    /// <summary>
    /// Counts invalid submits in a row. PrepareForShow resets it, and so does every submit that
    /// passes both field checks.
    /// </summary>
    int invalidFormSubmitCount;

    void Awake ()
    {
        Instance = this;
    }
    
    public void PrepareForShow ()
    {
        emailInput.text = string.Empty;
        passwordInput.text = string.Empty;
        invalidFormSubmitCount = 0;

        UnlockInterface();
    }

    private bool IsLoginFormValid ()
    {
        bool emailIsValid = emailInput.text.Trim().Length > 0;
        bool passwordIsValid = passwordInput.text.Length > 0;
        return emailIsValid && passwordIsValid;
    }

    /// <summary>
    /// The first three invalid submits only shake the empty field. The fourth and later ones show a
    /// localized alert without a shake, so a count of 4 goes straight to the message.
    /// </summary>
    private void LoginWithInvalidField (InputField field)
    {
        invalidFormSubmitCount++;
        if (invalidFormSubmitCount <= 3)
        {
            field.transform.DOShakePosition(1.0f, Vector3.right * 20.0f, 10, 0.0f);
        }
        else
        {
            AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_login_invalid_form_title"),
                LanguageManager.GetText("app_login_invalid_form_message"));
        }
    }

    public void ResetPassword ()
    {
        ResetPasswordCanvas.Instance.Present();
    }
    
    public void Register ()
    {
        RegisterCanvas.Instance.Present();
    }

    public void LoginWithEmail ()
    {
        // Only the email is trimmed, so a password made of spaces passes the check and is sent as
        // typed.
        string email = emailInput.text.Trim();
        string password = passwordInput.text;

        if (string.IsNullOrEmpty(email))
        {
            LoginWithInvalidField(emailInput);
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            LoginWithInvalidField(passwordInput);
            return;
        }

        invalidFormSubmitCount = 0;
        
        // Locking before the request stops a second login from being sent while one is pending.
        // After a failure, only OnLoginResponse unlocks the form.
        LockInterface();

        LoginManager.Instance.RequestEmailLogin(email, password, OnLoginResponse, true);
    }

    public void LoginWithFacebook ()
    {
        LockInterface();

        LoginManager.Instance.RequestFacebookLogin(OnLoginResponse);
    }

    void LockInterface ()
    {
        emailInput.interactable = false;
        passwordInput.interactable = false;
        facebookButton.Interactable = false;
        backButton.Interactable = false;
        loginButton.Interactable = false;
        forgotButton.Interactable = false;
        registerButton.Interactable = false;
    }

    void UnlockInterface ()
    {
        emailInput.interactable = true;
        passwordInput.interactable = true;
        facebookButton.Interactable = true;
        backButton.Interactable = true;
        loginButton.Interactable = true;
        forgotButton.Interactable = true;
        registerButton.Interactable = true;
    }

    /// <summary>
    /// On success the inputs stay locked; PrepareForShow unlocks them the next time the screen is
    /// prepared.
    /// </summary>
    void OnLoginResponse (bool success)
    {
        if (success)
        {
            LoginCanvas.Instance.Dismiss();
        }
        else
        {
            UnlockInterface();
        }
    }

    void OnDestroy ()
    {
        Instance = null;
    }
}
