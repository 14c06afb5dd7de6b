using System;
using UnityEngine;

/// <summary>
/// Singleton that keeps the player's login method, user id and cached user data across scenes, and
/// runs the e-mail and Facebook sign-in flows.
/// </summary>
public class LoginManager : MonoBehaviour {

    public enum State {
        LoggedOut,
        ConnectedWithEmail,
        ConnectedWithFacebook
    }

    public static LoginManager Instance;

    public Action onLogin;
    public Action onLogout;
    public Action<State> onStateChange;

    private State _state;
    /// <summary>
    /// Every assignment persists the state and fires onStateChange, even when the value is
    /// unchanged.
    /// </summary>
    public State LoginState {
        get {
            return _state;
        }
        set {
            _state = value;
            SaveState();
        }
    }

    string _email, _password;
    bool _retryEnabled;
    Action<bool> _emailLoginCallback, _facebookLoginCallback;

    [Header("User Backup")]
    public bool restoreBackupOnLogin = true;
    public bool saveBackupOnLogout = true;

    #region Boolean states
    public bool IsLoggedIn {
        get {
            return (LoginState != State.LoggedOut);
        }
    }

    public bool IsLoggedInWithFacebook {
        get {
            return (LoginState == State.ConnectedWithFacebook);
        }
    }

    public bool IsLoggedInWithEmail {
        get {
            return (LoginState == State.ConnectedWithEmail);
        }
    }
    #endregion

    public UserData UserData { get; private set; }

    // These are the default values for the 2 forms of Login
    public string UserId {
        get {
            return UserPreferences.GetString("user_id");
        }
        set {
            UserPreferences.SetString("user_id", value);
        }
    }

    void Awake() {

        // A second copy destroys itself before subscribing to Facebook events, so handlers are
        // registered only once.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        // Runs before Instance is set, so the saved state and cached user data are in place before
        // any other object can read them.
        RestoreState();

        Instance = this;
        
        FacebookManager.Instance.OnFinishLogin += OnFinishFacebookLogin;
        FacebookManager.Instance.OnFinishLogout += DidLogout;

        DontDestroyOnLoad(gameObject);
    }

    void Start() {

        // If user is already logged in at start, updates data
        if (IsLoggedIn && UserData == null) {
            UpdateUserData();
        }
    }

    #region Facebook

    public void RequestFacebookLogin(Action<bool> completion = null) {
        _facebookLoginCallback = completion;
        FacebookManager.Instance.Login();
    }

    #endregion

    #region EmailAccount

    /// <summary>
    /// Credentials and callback are kept so the retry prompt can resend the same request.
    /// </summary>
    public void RequestEmailLogin(string email, string password, Action<bool> callback = null, bool retry = true) {
        _email = email;
        _password = password;
        _emailLoginCallback = callback;
        _retryEnabled = retry;

        StartCoroutine(API.LoginWithEmail(email, password, OnEmailLogin, OnEmailLoginFailed));
    }

    void OnEmailLogin(EmailLoginResult result) {
        // Saves the User's returned Id
        UserId = result.userId;
        // Saves the token
        APIBase.UserToken = result.id;

        DidLoginWithMail();

        if (_emailLoginCallback != null) {
            _emailLoginCallback(true);
        }
    }

    void OnEmailLoginFailed(APIError error) {
        Debug.Log("ERROR IS NULL = " + (error == null));
        // Reads messages[0] without a length check, so an error with an empty message list throws
        // here.
        Debug.Log("ERROR MESSAGE = " + (error == null ? "NULLO" : error.messages[0]));

        // The account has not been verified through the e-mail sent to the user
        if (error != null && error.messages[0] == "login failed as the email has not been verified") {
            AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_login_email_not_verified"), LanguageManager.GetText("app_login_email_not_verified_message"), LanguageManager.GetText("app_generic_close"));

            if (_emailLoginCallback != null) {
                _emailLoginCallback(false);
            }

            return;
        }

        if (!_retryEnabled) {
            if (_emailLoginCallback != null) {
                _emailLoginCallback(false);
            }

            return;
        }

        AlertManager.Instance.ShowCancelable(LanguageManager.GetText("app_settings_alert_login_title"), LanguageManager.GetText("app_settings_alert_login_body"), LanguageManager.GetText("app_generic_yes"), LanguageManager.GetText("app_generic_no"),

        () => {
            // A retry always re-enables retry, so the prompt can repeat until the player declines
            // or succeeds.
            RequestEmailLogin(_email, _password, _emailLoginCallback, true);
        },

        () => {
            if (_emailLoginCallback != null) {
                _emailLoginCallback(false);
            }
        });
    }
    #endregion

    void OnFinishFacebookLogin(string userId) {

        // A null or empty id means the Facebook login failed or was cancelled.
        if (!string.IsNullOrEmpty(userId)) {
            UserId = userId;
            DidLoginWithFacebook();
            return;
        }

        // Ask user if they want to try new login
        AlertManager.Instance.ShowCancelable(LanguageManager.GetText("app_settings_alert_login_title"), LanguageManager.GetText("app_settings_alert_login_body"), LanguageManager.GetText("app_generic_yes"), LanguageManager.GetText("app_generic_no"),

        () => {
            RequestFacebookLogin(_facebookLoginCallback);
        },

        () => {
            if (_facebookLoginCallback != null) {
                _facebookLoginCallback(false);
                _facebookLoginCallback = null;
            }
        });
    }

    public void DidLoginWithFacebook() {
        Analytics.LoginWithFacebook();
        DidLogin(State.ConnectedWithFacebook);
    }

    public void DidLoginWithMail() {
        Analytics.LoginWithEmail();
        DidLogin(State.ConnectedWithEmail);
    }

    /// <summary>
    /// The state switches only after the user data request finishes, and it switches even when that
    /// request fails.
    /// </summary>
    void DidLogin(State state) {

        UpdateUserData(

        success => {
            DidLoginUpdateData(state, success);
        });
    }

    /// <summary>
    /// Only the Facebook callback is fired here; the e-mail callback was already called right after
    /// the token was saved.
    /// </summary>
    void DidLoginUpdateData(State state, bool success) {

        LoginState = state;
        KitsManager.Instance.ResetTimestamp();

        if ((state == State.ConnectedWithFacebook) && (_facebookLoginCallback != null)) {
            _facebookLoginCallback(true);
            _facebookLoginCallback = null;
        }

        if (onLogin != null) 
            onLogin();

        // Forces a full kit list refresh for the new account; the backup is restored only after
        // the kits have updated.
        KitsManager.ForceKitsListUpdate = true;
        KitsManager.Instance.UpdateKits(_ => {
            if (restoreBackupOnLogin) {
                BackupManager.Instance.RestoreClientData();
            }
        });
    }

    // Coping from token, this function load from memory to RAM
    // all saved information about our user
    void RestoreState() {
        RestoreUserData();

        string savedLoginState = UserPreferences.GetString("login_method");

        // If user has never logged before, break this function 
        // right off the bat
        if (string.IsNullOrEmpty(savedLoginState)) {
            _state = State.LoggedOut;
            return;
        }

        // If he has, we restore his login state so we can check if he is using
        // Facebook or Email
        object parsedLoginState = Enum.Parse(typeof(State), savedLoginState, true);
        _state = (State)parsedLoginState;
    }

    // Coping form the token, this function saves all the information
    // that we might give to him when he comes back to the app
    void SaveState() {
        // LoggedOut removes the key rather than storing it, so an empty value always reads back as
        // LoggedOut.
        if (LoginState == State.LoggedOut) {
            UserPreferences.DeleteString("login_method");
        } else {
            UserPreferences.SetString("login_method", LoginState.ToString());
        }

        if (onStateChange != null) 
            onStateChange(LoginState);
    }

    // Aks user if they really want to logout
    public void AskForLogout() {
        AlertManager.Instance.ShowCancelable(LanguageManager.GetText("app_settings_alert_logout_title"), LanguageManager.GetText("app_settings_alert_logout_body"), LanguageManager.GetText("app_generic_confirm"), LanguageManager.GetText("app_generic_cancel"), Logout);
    }

    [ContextMenu("Request Logout")]
    public void Logout() {

        Debug.Log("LOGOUT REQUEST");
        
        // Save client data
        if (saveBackupOnLogout) {
            BackupManager.Instance.SaveClientData();
        }

        // If user is not logged, he can't Logout!
        if (LoginState == State.LoggedOut) {
            return;
        }

        // Checks how user logged, if its Facebook, we perform a Logout on the network
        // and remove his id from local memory
        if (LoginState == State.ConnectedWithFacebook) {
            // Facebook logout finishes through OnFinishLogout, which is wired to DidLogout in
            // Awake.
            FacebookManager.Instance.Logout();
        } else {
            DidLogout();
        }
    }

    #region User preferencesD
    // Persists all user data in memory
    void PersistUserData() {
        Persistor.Persist("user_data", UserData);
    }

    // Retrieve all the user data from memory and converts it to our UserData object
    void RestoreUserData() {
        UserData = Persistor.Restore<UserData>("user_data");
    }
    #endregion

    #region Network
    /// <summary>
    /// On failure the cached UserData stays as it was; only a successful response replaces and
    /// persists it.
    /// </summary>
    public void UpdateUserData(Action<bool> completion = null) {

        StartCoroutine(API.GetUserData(

        (UserData data) => {
            UserData = data;
            PersistUserData();

            if (completion != null) 
                completion(true);
        },

        (APIError _) => {
            if (completion != null) 
                completion(false);
        }));
    }

    #endregion

    // Update our information about the user with memory version
    public void DidLogout() {
        // The token is cleared first, so handlers run by the state change already see a signed-out
        // session.
        APIBase.UserToken = null;
        LoginState = State.LoggedOut;
        UserId = null;
        UserData = null;
        Persistor.Delete("user_data");
        
        KitsManager.Instance.ClearData();

        if (onLogout != null) 
            onLogout();
    }

    void OnDestroy() {

        if (Instance == this) {
            Instance = null;
        }

        if (FacebookManager.Instance != null) {
            FacebookManager.Instance.OnFinishLogin -= OnFinishFacebookLogin;
            FacebookManager.Instance.OnFinishLogout -= DidLogout;
        }
    }
}
