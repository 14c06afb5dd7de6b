/// <summary>
/// Whether the player has finished an audio delay calibration on this device.
/// </summary>
public static class CalibrationController
{
    public static bool HasCalibratedBefore
    {
        get { return UserPreferences.GetBool("has_calibrated"); }
        set { UserPreferences.SetBool("has_calibrated", value); }
    }
}
