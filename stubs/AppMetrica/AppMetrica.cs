// Stand-in for the AppMetrica Unity plugin (records reported events).
using System.Collections.Generic;

public class AppMetrica
{
    public static readonly List<(string Name, IDictionary<string, object> Parameters)> StandInEvents = new List<(string, IDictionary<string, object>)>();
    static AppMetrica() { UnityEngine.StandIn.Player.Resetting += () => { lock (StandInEvents) StandInEvents.Clear(); }; }

    public static AppMetrica Instance { get; } = new AppMetrica();

    public void ReportEvent(string message) => ReportEvent(message, null);
    public void ReportEvent(string message, IDictionary<string, object> parameters) { lock (StandInEvents) StandInEvents.Add((message, parameters)); }
}
