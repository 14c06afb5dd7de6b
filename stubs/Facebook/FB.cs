// Stand-in for the Facebook Unity SDK sign-in (token from the FB_STANDIN_TOKEN environment variable; none = cancelled).
// Like the SDK, it keeps the signed-in token on the device (a file in the data folder) and finds it again at Init.
using System;
using System.Collections.Generic;
using System.Linq;
using Player = UnityEngine.StandIn.Player;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only Error is declared here, unlike the SDK's IResult, which also carries Cancelled,
    /// RawResult and ResultDictionary; a cancelled sign-in shows here only as a null AccessToken.
    /// </summary>
    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }

    class Result : ILoginResult, IAccessTokenRefreshResult
    {
        public AccessToken AccessToken { get; set; }
        public string Error { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(string token) { TokenString = token; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
    }

    public static class FB
    {
        public static readonly List<string> StandInCalls = new List<string>();
        static FB() { Player.Resetting += () => { StandInCalls.Clear(); IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        static string TokenFile => System.IO.Path.Combine(Player.DataRoot, "facebook-standin-token");
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            StandInCalls.Add("init");
            if (System.IO.File.Exists(TokenFile)) AccessToken.CurrentAccessToken = new AccessToken(System.IO.File.ReadAllText(TokenFile));
            Player.RunOnMainThread(() => { IsInitialized = true; onInitComplete?.Invoke(); });
        }

        public static void ActivateApp() => StandInCalls.Add("activate");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var perms = (permissions ?? Enumerable.Empty<string>()).ToArray();
            StandInCalls.Add("login:" + string.Join(",", perms));
            string token = Environment.GetEnvironmentVariable("FB_STANDIN_TOKEN");
            Player.RunOnMainThread(() =>
            {
                if (!string.IsNullOrEmpty(token)) { AccessToken.CurrentAccessToken = new AccessToken(token); System.IO.Directory.CreateDirectory(Player.DataRoot); System.IO.File.WriteAllText(TokenFile, token); }
                callback?.Invoke(new Result { AccessToken = string.IsNullOrEmpty(token) ? null : AccessToken.CurrentAccessToken });
            });
        }

        public static void LogOut()
        {
            StandInCalls.Add("logout");
            AccessToken.CurrentAccessToken = null;
            System.IO.File.Delete(TokenFile);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                StandInCalls.Add("refresh");
                // The current token is handed back unchanged without contacting Facebook, where
                // the SDK requests a refreshed token.
                Player.RunOnMainThread(() => callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken, Error = IsLoggedIn ? null : "not logged in" }));
            }
        }
    }
}
