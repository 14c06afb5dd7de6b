/*
 * Sends gameplay, multiplayer, account and ad events to Firebase Analytics and, for some of them,
 * to AppMetrica, using separate event names for each service. Every public method builds its
 * parameters and routes them through LogEvent or AppMetricaLogEvent, and both drop the event in
 * debug builds. Firebase events are also dropped until the main manager reports Firebase Analytics
 * as ready. Difficulty is sent as the integer value of the main manager's current difficulty, and
 * flags are sent as 1 or 0.
 */
using Firebase.Analytics;
using System.Collections.Generic;

public static class Analytics
{
    public static void KitStart(Kit kit) {
        // Difficulty is read once, so both services receive the same value.
        int difficulty = (int)MainManager.Instance.Difficulty;
        
        // Firebase gets "kit_start" while AppMetrica gets "kitPlayed", with the same two keys.
        LogEvent("kit_start", new Parameter("kitName", kit.Name), new Parameter("difficult", difficulty));
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("kitName", kit.Name);
        appMetricaArgs.Add("difficult", difficulty);
        AppMetricaLogEvent("kitPlayed",appMetricaArgs);
    }


    public static void FindMultiplayerFailTimeout(Kit kit) {
        LogEvent("multiplayer_fail_timeout", new Parameter("kitName", kit.Name));
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("kitName", kit.Name);
        AppMetricaLogEvent("multiplayer_fail_timeout", appMetricaArgs);
    }

    public static void MultiplayerMatchFound(Kit kit) {
        LogEvent("multiplayer_match_found", new Parameter("kitName", kit.Name));
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("kitName", kit.Name);
        AppMetricaLogEvent("multiplayer_match_found", appMetricaArgs);
    }

    public static void FindMultiplayerFailNoPlayers(Kit kit) {
        LogEvent("multiplayer_fail_no_players", new Parameter("kitName", kit.Name));
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("kitName", kit.Name);
        AppMetricaLogEvent("multiplayer_fail_no_players", appMetricaArgs);
    }

    public static void KitEnd(Kit kit, bool success, int stars, int coins, int hits, bool continuing, int specials) {
        int difficulty = (int)MainManager.Instance.Difficulty;
       

        LogEvent("kit_end",
        new Parameter("kitName", kit.Name),
        new Parameter("difficult", difficulty),
        new Parameter("success", success ? 1 : 0),
        new Parameter("stars", stars),
        new Parameter("hits", hits),
        new Parameter("continue", continuing ? 1 : 0),
        new Parameter("specials", specials));
    
    
        // The AppMetrica dictionary repeats the Firebase parameters under the same keys, so a
        // field added to one should be added to the other.
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("kitName", kit.Name);
        appMetricaArgs.Add("difficult", difficulty);
        appMetricaArgs.Add("success",success ? 1 : 0);
        appMetricaArgs.Add("stars", stars);
        appMetricaArgs.Add("hits", hits);
        appMetricaArgs.Add("continue",continuing ? 1 : 0);
        appMetricaArgs.Add("specials", specials);
        AppMetricaLogEvent("kitEnd",appMetricaArgs);
    }

    public static void PlayKitWithAd() {
        LogEvent("play_now_with_rewarded");
        AppMetricaLogEvent("playNowWithRewarded");

    }
    /// <summary>
    /// Position is passed through unchanged, alongside the kit name and difficulty.
    /// </summary>
    public static void KitEndMultiplayer(Kit kit, int position) {
        var difficult = (int)MainManager.Instance.Difficulty;
        LogEvent("kit_end_multiplayer",
        new Parameter("difficult", difficult),
        new Parameter("kitName", kit.Name),
        new Parameter("position", position)
        );
        var appMetricaArgs = new Dictionary<string, object>();
        appMetricaArgs.Add("difficult", difficult);
        appMetricaArgs.Add("kitName", kit.Name);
        appMetricaArgs.Add("position", position);
        AppMetricaLogEvent("kitEndMultiplayer",appMetricaArgs);
    }

    /// <summary>
    /// From here to Logout, only the two ad events also reach AppMetrica; the rest go to Firebase
    /// only.
    /// </summary>
    public static void KitCancel(Kit kit) {
        LogEvent("kit_cancel",
                  new Parameter("difficult",(int)MainManager.Instance.Difficulty),
                  new Parameter("kitName", kit.Name));
    }

    public static void KitBuyed(Kit kit) {
        LogEvent("kit_buyed",
            new Parameter("kitName", kit.Name));
    }

    public static void DoubleCoins(Kit kit, int coins) {
        LogEvent("double_coins",
                  new Parameter("kitName", kit.Name),
                  new Parameter("coins", coins));
    }

    public static void GameCalibrate() {
        LogEvent("game_calibrate");
    }

    public static void LoginWithFacebook() {
        LogEvent("login_with_facebook");
    }

    public static void LoginWithEmail() {
        LogEvent("login_with_mail");
    }

    public static void AccountCreated() {
        LogEvent("account_created");
    }

    public static void ShowInterstitial()
    {
        // AppMetrica is reported first, so in a non-debug build it still receives the event while
        // Firebase is not yet ready.
        AppMetricaLogEvent("showedInterstitial");
        LogEvent("showed_interstitial");
    }

    public static void ShowRewarded()
    {
        AppMetricaLogEvent("showedRewarded");
        LogEvent("showed_rewarded");
    }

    public static void Logout() {
        LogEvent("logout");
    }

    /// <summary>
    /// With null args the event is reported by name alone; otherwise the dictionary is passed as
    /// its parameters. Unlike LogEvent, this path does not wait for Firebase readiness.
    /// </summary>
    static void AppMetricaLogEvent(string name, Dictionary<string,object> args = null) {

    	if ( SuperTiles.IsDebug )
    		return;
		if ( args == null ) {
			AppMetrica.Instance.ReportEvent( name ) ;
		} else {
			AppMetrica.Instance.ReportEvent( name, args ) ;
		}
    }

    /// <summary>
    /// Parameters may be empty, as in the calls that pass only a name.
    /// </summary>
    static void LogEvent(string name, params Parameter[] parameters) {
        if (SuperTiles.IsDebug || !MainManager.Instance.IsFirebaseAnalyticsReady)
            return;

        FirebaseAnalytics.LogEvent(name, parameters);
    }
}
