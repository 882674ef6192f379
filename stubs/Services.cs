// Plain stand-ins for the service plug-ins that are not rebuilt: analytics (FlurryBinding,
// FlurryAndroid), alerts and web view (EtceteraAndroid), sharing (FacebookAndroid,
// TwitterAndroid), leaderboards (GameCenterBinding) and achievements (OpenFeintFacade).
// Each records its calls in ServiceLog; no user is logged in until the host or a test says so.
using System.Collections.Generic;
using System.Linq;

public static class ServiceLog
{
	public static readonly List<string> Calls = new List<string>();
	internal static void Record(string call) { Calls.Add(call); UnityEngine.Host.Print("[service] " + call); }
	internal static string Args(Dictionary<string, string> args) => args == null ? "{}" : "{" + string.Join(", ", args.Select(p => p.Key + "=" + p.Value)) + "}";
	internal static void Reset()
	{
		Calls.Clear();
		TwitterAndroid.loggedIn = FacebookAndroid.sessionValid = GameCenterBinding.authenticated = false;
		OpenFeintFacade.GetInstance().loggedIn = false;
	}
}

public static class FlurryBinding
{
	/// <summary>
	/// Records the call and ignores the key; the Flurry plug-in starts an analytics session with
	/// it.
	/// </summary>
	public static void startSession(string key) => ServiceLog.Record("Flurry.startSession");
	public static void logEvent(string name, bool timed) => ServiceLog.Record("Flurry.logEvent " + name);
	public static void logEventWithParameters(string name, Dictionary<string, string> args, bool timed) => ServiceLog.Record("Flurry.logEventWithParameters " + name + " " + ServiceLog.Args(args));
	public static void endTimedEvent(string name, Dictionary<string, string> args) => ServiceLog.Record("Flurry.endTimedEvent " + name + " " + ServiceLog.Args(args));
}

public static class FlurryAndroid
{
	public static void onEndSession() => ServiceLog.Record("Flurry.onEndSession");
}

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string button) => ServiceLog.Record("Etcetera.showAlert " + title + ": " + message + " [" + button + "]");
	public static void showAlert(string title, string message, string yes, string no) => ServiceLog.Record("Etcetera.showAlert " + title + ": " + message + " [" + yes + "/" + no + "]");
	/// <summary>
	/// Only records the call, where the Etcetera plug-in opens a web view on the URL.
	/// </summary>
	public static void showWebView(string title, string url) => ServiceLog.Record("Etcetera.showWebView " + title + " " + url);
}

public static class FacebookAndroid
{
	internal static bool sessionValid;
	public static bool isSessionValid() => sessionValid;
	public static void showDialog(string dialog, Dictionary<string, string> args) => ServiceLog.Record("Facebook.showDialog " + dialog + " " + ServiceLog.Args(args));
	public static void showLoginDialog() => ServiceLog.Record("Facebook.showLoginDialog");
}

public static class TwitterAndroid
{
	internal static bool loggedIn;
	/// <summary>
	/// Reads a flag that stays false until set inside the program, where the Twitter plug-in asks
	/// its service whether a user is logged in.
	/// </summary>
	public static bool isLoggedIn() => loggedIn;
	public static void postUpdate(string status) => ServiceLog.Record("Twitter.postUpdate " + status);
	public static void showLoginDialog() => ServiceLog.Record("Twitter.showLoginDialog");
}

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	internal static bool authenticated;
	public static bool isPlayerAuthenticated() => authenticated;
	public static string playerAlias() => authenticated ? "Player" : "";
	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, string category) => ServiceLog.Record("GameCenter.showLeaderboard " + scope + " " + category);
}

public class OpenFeintFacade
{
	static readonly OpenFeintFacade instance = new OpenFeintFacade();
	internal bool loggedIn;
	public static OpenFeintFacade GetInstance() => instance;
	public void Init(string name, string key, string secret, string id, int flags) => ServiceLog.Record("OpenFeint.Init " + name);
	public bool isUserLoggedIn() => loggedIn;
	public void SubmitAchievement(int id) => ServiceLog.Record("OpenFeint.SubmitAchievement " + id);
	public void SubmitScore(string leaderboard, int score) => ServiceLog.Record("OpenFeint.SubmitScore " + leaderboard + " " + score);
	public void OpenDashboard() => ServiceLog.Record("OpenFeint.OpenDashboard");
	public void LaunchDashboardWithLeaderboardID(string leaderboard) => ServiceLog.Record("OpenFeint.LaunchDashboardWithLeaderboardID " + leaderboard);
	public void LaunchLeaderboards() => ServiceLog.Record("OpenFeint.LaunchLeaderboards");
	public void LaunchAchievements() => ServiceLog.Record("OpenFeint.LaunchAchievements");
}
