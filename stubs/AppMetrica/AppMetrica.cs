// Stand-in for the AppMetrica Unity plugin (takes reported events and drops them).
using System.Collections.Generic;

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();

    public void ReportEvent(string message) => ReportEvent(message, null);
    public void ReportEvent(string message, IDictionary<string, object> parameters) { }
}
