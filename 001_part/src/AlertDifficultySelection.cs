/// <summary>
/// Alert subtype with no members; all its behavior comes from Alert.
/// </summary>
public class AlertDifficultySelection : Alert
{
}
