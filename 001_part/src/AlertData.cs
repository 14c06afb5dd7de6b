/// <summary>
/// Texts and buttons an alert shows; buttons starts empty so alerts without buttons can read it.
/// </summary>
public class AlertData
{
    public string title;
    public string message;
    public AlertButtonData[] buttons = new AlertButtonData[0];
}
