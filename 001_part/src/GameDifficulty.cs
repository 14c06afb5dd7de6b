/// <summary>
/// None is 0 so an unset "difficulty" preference reads as None; the int goes to the server as
/// "difficult".
/// </summary>
public enum GameDifficulty
{
    None = 0,
    Easy,
    Normal,
    Hard,
    Undefined
}
