/// <summary>
/// Currency a store price is in; the server sends it as an int.
/// </summary>
public enum StorePriceType
{
    Coins,
    Gems,
    RealMoney
}
