/// <summary>
/// The lower-cased names build localisation keys (app_store_active_..., app_store_passive_...).
/// </summary>
public enum PowerUpType {
    Active,
    Passive
}
