/// <summary>
/// Canvas holding the kit list (KitCardsController, categories and search); built on first use.
/// The cards come in when it shows and leave when it hides.
/// </summary>
public class KitCardsCanvas : CanvasToggler
{
    static KitCardsCanvas _instance;

    public static KitCardsCanvas Instance
    {
        get
        {
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("kit_cards");
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    protected override void WillShow()
    {
        base.WillShow();
        KitCardsController.Instance.ShowList();
    }

    protected override void WillHide()
    {
        base.WillHide();
        KitCardsController.Instance.HideList();
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
