using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle bound to a bool in UserPreferences. The key is set in the inspector.
/// </summary>
[RequireComponent(typeof(Toggle))]
public abstract class SettingsToggle : MonoBehaviour
{
    public string key;

    protected Toggle toggle;
    /// <summary>
    /// False while the stored value is loaded into the toggle, so the hooks can tell that from a
    /// player's change.
    /// </summary>
    protected bool isInitialized;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnToggleValueChanged);
        toggle.isOn = UserPreferences.GetBool(key);
        isInitialized = true;
    }

    private void OnToggleValueChanged(bool value)
    {
        OnValueWillUpdate(value);
        UserPreferences.SetBool(key, value);
        OnValueDidUpdate(value);
    }

    /// <summary>
    /// Runs before the preference is written.
    /// </summary>
    protected virtual void OnValueWillUpdate(bool enabled) { }

    protected virtual void OnValueDidUpdate(bool enabled) { }
}
