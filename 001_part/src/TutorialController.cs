/// <summary>
/// Set by the calibration intro so the next level starts as the guided calibration; cleared when
/// that calibration ends.
/// </summary>
public static class TutorialController
{
    public static bool WantsTutorial { get; set; }
}
