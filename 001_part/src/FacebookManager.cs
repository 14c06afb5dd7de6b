/*
 * Keeps one persistent Facebook handler that initializes the SDK, signs the user in with the
 * listed read permissions and exchanges the Facebook access token for the app's own user token.
 * Callers subscribe to the four public delegates. OnFinishLogin receives the app user id on
 * success and null on failure. A successful sign-in, a Login while already logged in, and the
 * token refresh after initialization all end in LoadInfo, the only place the exchange starts. The
 * resulting token is stored in APIBase.UserToken, and UnloadInfo clears it on logout.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour 
{
    public static FacebookManager Instance;

    public System.Action OnStartedLogin;
    public System.Action<string> OnFinishLogin;
    public System.Action OnStartedLogout;
    public System.Action OnFinishLogout;

    private string[] permissions = new string[] { "public_profile", "user_friends", "email" };

    public void Awake()
    {
        // Only the first instance talks to the SDK and survives scene loads; a later copy is
        // destroyed before any SDK call.
        if (Instance == null){ //If i don't have a instance yet
            // If the SDK is not ready yet, the rest of the setup happens in OnInitCallback.
            // Otherwise the same activation and token refresh run here directly.
            if (!Facebook.Unity.FB.IsInitialized) {
                // Initialize the Facebook SDK
                Facebook.Unity.FB.Init(OnInitCallback, null);
            } else {
                // Already initialized, signal an app activation App Event
                Facebook.Unity.FB.ActivateApp();
                if (Facebook.Unity.FB.IsLoggedIn) {
                    Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
                }
            }

            Instance = this; //This is the instance
            DontDestroyOnLoad(gameObject); //Don't destroy when load a new level
        }else{ //If there is already a instance of this object
            Destroy(gameObject); //Destroy this clone
        }
    }

    public void OnInitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized) {
            Facebook.Unity.FB.ActivateApp();
            if (Facebook.Unity.FB.IsLoggedIn) {
                Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
            }
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void RefreshCallback(Facebook.Unity.IAccessTokenRefreshResult result)
    {
        // The refresh result itself is not inspected; only the SDK's logged-in state decides
        // whether the exchange runs.
        if (Facebook.Unity.FB.IsLoggedIn) {   
            LoadInfo();
        }
    }

    public void Login()
    {
        // Every path ends in OnFinishLogin, so the caller's form never stays locked.
        if (!Facebook.Unity.FB.IsInitialized)
        {
            if (OnFinishLogin != null)
            {
                OnFinishLogin(null);
            }
            return;
        }

        // Already signed in to the network (a failed token exchange): only the exchange is redone.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            LoadInfo();
            return;
        }

        if (OnStartedLogin != null)
        {
            OnStartedLogin();
        }

        // The outcome arrives in AuthCallback.
        Facebook.Unity.FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    public void Logout()
    {
        // Unlike Login, an uninitialized SDK here ends with no callback at all, so neither logout
        // delegate fires.
        if (!Facebook.Unity.FB.IsInitialized)
        {
            return;
        }

        if (OnStartedLogout != null)
        {
            OnStartedLogout();
        }

        Facebook.Unity.FB.LogOut();
        // The token is cleared and OnFinishLogout fires right after the SDK call, without waiting
        // for any SDK callback.
        UnloadInfo();
    }

    private void AuthCallback(Facebook.Unity.ILoginResult result)
    {
        var aToken = result.AccessToken;
        // A sign-in that returns no access token, or leaves the SDK logged out, ends with
        // OnFinishLogin(null).
        if (aToken == null || !Facebook.Unity.FB.IsLoggedIn) {
            if (OnFinishLogin != null)
            {
                OnFinishLogin(null);
            }
            return;
        }

        LoadInfo();
    }

    public void LoadInfo()
    {
        // When LoginManager already reports a Facebook connection, the exchange is skipped and
        // LoginManager's stored user id is reported.
        if (LoginManager.Instance.LoginState == LoginManager.State.ConnectedWithFacebook)
        {
            Debug.Log("ALREADY CONNECTED WITH FACEBOOK");
            if (OnFinishLogin != null)
            {
                OnFinishLogin(LoginManager.Instance.UserId);
            }
            return;
        }

        Debug.Log("ASKING FOR APP TOKEN");

        // The current Facebook token string is sent to the app API in a coroutine on this object.
        // Both a null user token and the error callback report null.
        StartCoroutine(API.FacebookLoginWithToken(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, (userToken) => 
        {
            Debug.Log("GOT TOKEN = " + userToken);
            if (userToken == null) 
            {
                if (OnFinishLogin != null)
                {
                    OnFinishLogin(null);
                }
                return;
            }

            APIBase.UserToken = userToken.access_token;

            if (OnFinishLogin != null)
            {
                OnFinishLogin(userToken.userId);
            }
            
        }, (error) => 
        {
            Debug.Log("GET TOKEN FAILED...");
            if (OnFinishLogin != null)
            {
                OnFinishLogin(null);
            }
            
        }));
    }

    public void UnloadInfo()
    {
        APIBase.UserToken = null;

        if (OnFinishLogout != null)
        {
            OnFinishLogout();
        }
    }
}
