/// <summary>
/// Canvas holding the settings screen (SettingsController); built on first use.
/// </summary>
public class SettingsCanvas : CanvasToggler
{
    static SettingsCanvas _instance;

    public static SettingsCanvas Instance
    {
        get
        {
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("settings");
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
