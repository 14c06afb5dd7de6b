/// <summary>
/// A null action only closes the alert.
/// </summary>
public class AlertButtonData
{
    public string title;
    public System.Action action;
}
