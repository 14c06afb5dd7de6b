using UnityEngine;

/// <summary>
/// Canvas holding the e-mail and Facebook sign-in form; built on first use and reset on every show.
/// </summary>
public class LoginCanvas : CanvasToggler
{
    static LoginCanvas _instance;

    public static LoginCanvas Instance
    {
        get
        {
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("login");
            }
            return _instance;
        }
    }

    public LoginController loginController;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    protected override void WillShow()
    {
        base.WillShow();
        // A form left locked or filled by the last visit starts over.
        loginController.PrepareForShow();
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
