// Stand-in for the Firebase Unity SDK (Analytics, legacy static RemoteConfig, Messaging): takes what it is given; remote config answers from its defaults; Messaging records its calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Player = UnityEngine.StandIn.Player;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Events are dropped here, unlike the SDK, which logs them for sending to Google Analytics
        /// for Firebase.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters) { }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public struct ConfigValue
    {
        internal ConfigValue(string s) { StringValue = s ?? ""; }
        public string StringValue { get; }
        public bool BooleanValue => StringValue.Trim().ToLowerInvariant() is "true" or "1" or "yes" or "on" or "y" or "t";
        public long LongValue => long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : (long)DoubleValue;
        public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    }

    public static class FirebaseRemoteConfig
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static bool fetched; // a fetch brings no values: only whether one is waiting to be activated

        static FirebaseRemoteConfig()
        {
            Player.Resetting += () => { lock (gate) { defaults.Clear(); fetched = false; Settings = default; } };
        }

        public static ConfigSettings Settings { get; set; }

        static string Text(object v) => v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (gate) foreach (var kv in values) defaults[kv.Key] = Text(kv.Value);
        }

        /// <summary>
        /// cacheExpiration is ignored and no server is contacted; the returned task is already
        /// complete.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (gate) fetched = true;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            lock (gate)
            {
                bool was = fetched;
                fetched = false;
                return was;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (gate) return new ConfigValue(defaults.TryGetValue(key, out var v) ? v : "");
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public byte[] RawData { get; internal set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage msg) { Message = msg; }
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        public static readonly List<string> StandInCalls = new List<string>();
        static FirebaseMessaging() { Player.Resetting += () => { StandInCalls.Clear(); TokenReceived = null; MessageReceived = null; }; }

        /// <summary>
        /// Nothing here raises TokenReceived or MessageReceived, unlike the SDK, which raises them
        /// when a registration token or a message arrives.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static Task SubscribeAsync(string topic) { StandInCalls.Add("subscribe:" + topic); return Task.CompletedTask; }
        public static Task UnsubscribeAsync(string topic) { StandInCalls.Add("unsubscribe:" + topic); return Task.CompletedTask; }
        public static Task RequestPermissionAsync() { StandInCalls.Add("permission"); return Task.CompletedTask; }
    }
}
