using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Signing in, creating an account, resetting a password, Facebook, logging out and the profile picture, through the screens.</summary>
public class AccountsTests : GameTest, IClassFixture<ServerFixture>
{
    const string Email = "test.user@example.com", Password = "YOUR_PASSWORD";
    readonly ServerFixture server;
    /// <summary>
    /// The server adds to this list from its Log callback while tests read or clear it, so every
    /// access takes a lock on it.
    /// </summary>
    readonly List<string> requests = new List<string>();

    public AccountsTests(ServerFixture server)
    {
        this.server = server;
        // xUnit builds a new instance for each test, so each test points the shared server's log
        // at its own list.
        server.Server.Log = line => { lock (requests) requests.Add(line); };
    }

    public override void Dispose()
    {
        server.Server.Log = null;
        Environment.SetEnvironmentVariable("FB_STANDIN_TOKEN", null);
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", null);
        base.Dispose();
    }

    /// <summary>
    /// The most recently opened alert, or null when none is open, since LastOrDefault gives the
    /// default on an empty list.
    /// </summary>
    internal static Alert TopAlert => AlertManager.Instance.OpenedAlerts.LastOrDefault();

    internal static string TopTitle => TopAlert?.Data.title;

    /// <summary>
    /// A substring match, so a fragment such as "-&gt; 200" matches any logged request with that
    /// status.
    /// </summary>
    bool Requested(string part) { lock (requests) return requests.Any(r => r.Contains(part)); }

    void ClearRequests() { lock (requests) requests.Clear(); }

    /// <summary>
    /// Signs in through the visible form rather than the API, and fails the calling test unless
    /// both the login and the form's dismissal happen within the limit.
    /// </summary>
    internal static void SignIn(string email, string password)
    {
        LoginCanvas.Instance.Present();
        var form = LoginController.Instance;
        form.emailInput.text = email;
        form.passwordInput.text = password;
        form.loginButton.Click();
        Assert.True(Player.RunUntil(() => LoginManager.Instance.IsLoggedIn && !LoginCanvas.Instance.IsPresented, 10), "the sign-in did not finish");
    }

    [Fact]
    public void SignInWithEmailChecksTheFormRetriesAWrongPasswordThenLoadsTheAccountAndItsBackup()
    {
        // A backup of this account on the server, as another device would have saved it.
        string token = null;
        // Signs in straight through the API, outside the screens, to store a backup with 777 coins
        // and 5 gems for the game to find later.
        ServerFixture.Run(API.LoginWithEmail(Email, Password, r => token = r.id));
        APIBase.UserToken = token;
        ServerFixture.Run(API.PostClientData(new ClientData { coins = 777, gems = 5, activePowerUps = new ClientDataPowerUpActive[0] }, () => { }));
        // The token is cleared again so StartReady launches the game signed out.
        APIBase.UserToken = null;
        StartReady();

        LoginCanvas.Instance.Present();
        var form = LoginController.Instance;
        Assert.True(LoginCanvas.Instance.IsPresented);
        // Three empty submits only shake the field; the fourth tells the player.
        for (int i = 0; i < 3; i++) form.loginButton.Click();
        Assert.Null(TopAlert);
        form.loginButton.Click();
        Assert.Equal("app_login_invalid_form_title".Text(), TopTitle);
        TopAlert.OnButtonClose();
        Player.Run(1);

        // The spaces stay on the email through the later successful sign-in, so the test depends
        // on them being trimmed before the request.
        form.emailInput.text = " " + Email + " ";
        form.passwordInput.text = "wrong";
        form.loginButton.Click();
        // The button stays disabled while the request is in flight.
        Assert.False(form.loginButton.Interactable);
        Assert.True(Player.RunUntil(() => TopTitle == "app_settings_alert_login_title".Text(), 10), "no retry prompt");
        TopAlert.OnButtonClose(); // "no"
        Assert.True(form.loginButton.Interactable && form.emailInput.interactable);
        Assert.False(LoginManager.Instance.IsLoggedIn);
        Player.Run(1);

        // Only the requests made by the successful sign-in remain, so the fetch checks below
        // cannot match the failed attempt.
        ClearRequests();
        form.passwordInput.text = Password;
        form.loginButton.Click();
        Assert.True(Player.RunUntil(() => !LoginCanvas.Instance.IsPresented, 10), "the form stayed");
        // 777 can only come from the backup stored at the start of the test.
        Assert.True(Player.RunUntil(() => WalletManager.Instance.Coins == 777, 10), "the backup was not restored");
        Assert.Equal(5, WalletManager.Instance.Gems);
        Assert.Equal(LoginManager.State.ConnectedWithEmail, LoginManager.Instance.LoginState);
        Assert.Equal("ConnectedWithEmail", UserPreferences.GetString("login_method"));
        Assert.Equal("Test User", LoginManager.Instance.UserData.name);
        Assert.Equal(Email, Persistor.Restore<UserData>("user_data").email);
        Assert.True(Requested("/api/v3/fetch?") && Requested("timestamp=0"), "the kits were not fetched again in full");
        NoNewExceptions();
    }

    [Fact]
    public void AnAccountIsCreatedWithAPictureAndAForgottenPasswordIsSentOrTheEmailIsUnknown()
    {
        var picture = new Texture2D(64, 64);
        string path = Path.Combine(DataRoot, "me.png");
        File.WriteAllBytes(path, picture.EncodeToPNG());
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", path);
        StartReady();

        LoginCanvas.Instance.Present();
        LoginController.Instance.registerButton.Click();
        var register = RegisterCanvas.Instance;
        // A picked file that is no picture is refused and not shown.
        string notes = Path.Combine(DataRoot, "notes.png");
        // The name ends in .png but the content is text, so the refusal must come from reading the
        // content, not the extension.
        File.WriteAllText(notes, "not a picture");
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", notes);
        register.pictureButton.Click();
        Assert.True(Player.RunUntil(() => TopTitle == "app_request_picture_error_title".Text(), 5), "the file was not refused");
        Assert.Null(register.pictureImage.sprite);
        TopAlert.OnButtonClose();
        // The valid picture is restored before the second pick.
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", path);
        register.pictureButton.Click();
        Assert.True(Player.RunUntil(() => register.pictureImage.sprite != null, 5), "the picture was not shown");
        register.nameInput.text = "New Player";
        register.emailInput.text = "new.player@example.com";
        register.registerButton.Click();
        // The empty password is caught first: nothing is sent.
        Player.Run(1);
        Assert.True(register.registerButton.Interactable);
        Assert.False(Requested("/accounts/register"));
        register.passwordInput.text = "secret";
        register.registerButton.Click();
        // Disabled while the registration request runs.
        Assert.False(register.registerButton.Interactable);
        Assert.True(Player.RunUntil(() => LoginManager.Instance.UserData?.email == "new.player@example.com", 15), "not signed in");
        Assert.True(Player.RunUntil(() => !register.IsPresented && !LoginCanvas.Instance.IsPresented, 5), "the forms stayed");
        Assert.StartsWith("https://storage.example/profile-pictures/", LoginManager.Instance.UserData.imageUrl);
        Assert.Equal("New Player", LoginManager.Instance.UserData.name);

        var reset = ResetPasswordCanvas.Instance;
        reset.Present();
        // An address with no account gives the not-found alert and leaves the button usable for
        // another try.
        reset.emailInput.text = "nobody@example.com";
        reset.sendButton.Click();
        Assert.True(Player.RunUntil(() => TopTitle == "app_reset_pass_email_not_found_title".Text(), 10), "unknown e-mail not told");
        Assert.True(reset.sendButton.Interactable);
        TopAlert.OnButtonClose();
        // The seeded address succeeds, and closing that alert also dismisses the form.
        reset.emailInput.text = Email;
        reset.sendButton.Click();
        Assert.True(Player.RunUntil(() => TopTitle == "app_reset_pass_email_sent".Text(), 10), "not sent");
        TopAlert.OnButtonClose();
        Assert.False(reset.IsPresented);
        NoNewExceptions();
    }

    [Fact]
    public void FacebookSignInExchangesTheTokenAndResumesAtTheNextStart()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_TOKEN", "fb-player-token");
        StartReady();
        LoginCanvas.Instance.Present();
        LoginController.Instance.facebookButton.Click();
        Assert.True(Player.RunUntil(() => LoginManager.Instance.IsLoggedInWithFacebook && !LoginCanvas.Instance.IsPresented, 10), "not signed in with Facebook");
        // The login asked for exactly these permissions.
        Assert.Contains("login:public_profile,user_friends,email", FB.StandInCalls);
        Assert.True(Requested("/auth/facebook-token/callback?access_token=fb-player-token -> 200"));
        Assert.True(Player.RunUntil(() => LoginManager.Instance.UserData != null, 5));
        // Kept so the relaunch below can show that the same account was resumed.
        string name = LoginManager.Instance.UserData.name, id = LoginManager.Instance.UserId;
        Assert.StartsWith("Facebook Player", name);
        NoNewExceptions();

        // The next start: the SDK finds its token, and the game's session goes on without a new exchange.
        UserPreferences.Save();
        NewLaunch();
        // Only the second start's requests remain, so the exchange check below covers just the
        // resumed session.
        ClearRequests();
        StartReady();
        Assert.True(LoginManager.Instance.IsLoggedInWithFacebook);
        Assert.True(Player.RunUntil(() => FB.StandInCalls.Contains("refresh") && Requested("/api/accounts/me?access_token") && Requested("/api/v3/fetch"), 10), "the session was not resumed");
        Assert.False(Requested("/auth/facebook-token"));
        Assert.Equal(id, LoginManager.Instance.UserId);
        Assert.Equal(name, LoginManager.Instance.UserData.name);
        NoNewExceptions();
    }

    [Fact]
    public void LogoutSavesTheBackupFirstThenClearsTheAccount()
    {
        StartReady();
        SignIn(Email, Password);
        // Waiting for the backup request means the sign-in has finished loading its data, so the
        // coins set next are not overwritten by the restored backup.
        Assert.True(Player.RunUntil(() => Requested("/api/accounts/me/client-data"), 10));
        Player.Run(1);
        WalletManager.Instance.Coins = 321;
        ClearRequests();

        // AskForLogout only opens a confirmation; OnButtonSuccess confirms it.
        LoginManager.Instance.AskForLogout();
        Assert.Equal("app_settings_alert_logout_title".Text(), TopTitle);
        TopAlert.OnButtonSuccess();
        // All local account state is already gone right after confirming, while the backup upload
        // finishes afterwards.
        Assert.False(LoginManager.Instance.IsLoggedIn);
        Assert.True(string.IsNullOrEmpty(LoginManager.Instance.UserId));
        Assert.Null(APIBase.UserToken);
        Assert.Null(LoginManager.Instance.UserData);
        Assert.Null(Persistor.Restore<UserData>("user_data"));
        Assert.False(UserPreferences.ContainsString("login_method"));
        Assert.True(Player.RunUntil(() => Requested("POST api.tiles.example/api/accounts/me/client-data?") && Requested("-> 200"), 10), "the backup was not sent");

        // A fresh API login reads the backup back to prove the 321 coins reached the server.
        string token = null;
        ClientData saved = null;
        ServerFixture.Run(API.LoginWithEmail(Email, Password, r => token = r.id));
        APIBase.UserToken = token;
        ServerFixture.Run(API.GetClientData(d => saved = d));
        Assert.Equal(321, saved.coins);
        NoNewExceptions();
    }

    [Fact]
    public void SettingsShowsTheAccountPanelWithItsButtonsSignedOutAndSignedIn()
    {
        StartReady();
        Tap("Settings");
        var panel = SettingsCanvas.Instance.GetComponentInChildren<SettingsLoginController>();
        // After one second, checks that the panel sits at y 0 to one decimal place and each given
        // button is back at full scale.
        void Shown(GameObject container, params AnimatedButton[] buttons)
        {
            Player.Run(1);
            Assert.Equal(0, ((RectTransform)panel.transform).anchoredPosition.y, 1);
            Assert.True(container.activeInHierarchy && buttons.All(b => b.transform.localScale == Vector3.one));
        }
        Shown(panel.loggedOutContainer, panel.authenticationButtons);
        SignIn(Email, Password); // the sign-in form hides the settings and shows them again when done
        Shown(SettingsLoginInfo.Instance.successContainer, SettingsLoginInfo.Instance.successContainer.GetComponentInChildren<AnimatedButton>());
        Assert.True(panel.loggedInContainer.activeSelf);
        NoNewExceptions();
    }

    [Fact]
    public void TheSettingsAccountPanelShowsTheAccountAndChangesItsPicture()
    {
        // 300x200 is larger than the displayed picture, which is later expected to be 100 pixels
        // wide.
        string path = Path.Combine(DataRoot, "pick.png");
        File.WriteAllBytes(path, new Texture2D(300, 200).EncodeToPNG());
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", path);
        StartReady();
        SettingsCanvas.Instance.Present();
        var panel = SettingsCanvas.Instance.GetComponentInChildren<SettingsLoginController>();
        var info = SettingsLoginInfo.Instance;
        // One frame lets the panel refresh for the signed-out state.
        Player.Tick();
        Assert.True(panel.loggedOutContainer.activeSelf && !panel.loggedInContainer.activeSelf);
        // The placeholder name shown while signed out.
        Assert.Equal("...", info.userNameLabel.text);

        // The panel's e-mail button opens the sign-in form over the settings.
        panel.authenticationButtons[0].Click();
        Assert.True(LoginCanvas.Instance.IsPresented);
        // Dismissed so SignIn can present the form itself.
        LoginCanvas.Instance.Dismiss();
        SignIn(Email, Password);
        // The name is expected upper-cased.
        Assert.True(Player.RunUntil(() => info.userNameLabel.text == "TEST USER", 10), "the name was not shown");
        Assert.True(panel.loggedInContainer.activeSelf && !panel.loggedOutContainer.activeSelf && info.successContainer.activeSelf);
        Assert.True(info.popup.changePictureOption.Interactable);
        // The seeded test account has no picture.
        Assert.Null(info.picture.Url);

        // A picked file that is no picture is refused, and nothing is uploaded.
        string notes = Path.Combine(DataRoot, "notes.png");
        File.WriteAllText(notes, "not a picture");
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", notes);
        info.popup.Show(false);
        ClearRequests();
        info.popup.changePictureOption.Click();
        Assert.True(Player.RunUntil(() => TopTitle == "app_request_picture_error_title".Text(), 5), "the file was not refused");
        TopAlert.OnButtonClose();
        Assert.False(Requested("PUT storage.example"));
        Environment.SetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH", path);

        info.popup.Show(false);
        info.popup.changePictureOption.Click();
        Assert.False(info.popup.IsVisible);
        Assert.True(Player.RunUntil(() => info.picture.Url != null && info.picture.GetComponent<UnityEngine.UI.Image>().sprite != null, 15), "the new picture was not shown");
        Assert.StartsWith("https://storage.example/profile-pictures/", info.picture.Url);
        Assert.True(Requested("PUT storage.example/profile-pictures/") && Requested("PUT api.tiles.example/api/accounts/me/edit"));
        // The shown picture's texture is 100 wide, not the 300 of the picked file.
        Assert.Equal(100, info.picture.GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
        Assert.Null(TopAlert);

        // Logout skips the confirmation that AskForLogout shows, and the panel returns to its
        // signed-out look.
        LoginManager.Instance.Logout();
        Assert.True(panel.loggedOutContainer.activeSelf);
        Assert.Equal("...", info.userNameLabel.text);
        NoNewExceptions();
    }
}

/// <summary>
/// Lets tests compare alert titles with key.Text(), the text of the current language, instead of
/// fixed strings.
/// </summary>
static class TextKeys
{
    public static string Text(this string key) => LanguageManager.GetText(key);
}
