using UnityEngine;

public class StoreCanvas : CanvasToggler
{
    public enum FocusContainer { None, Coins, Gems }

    static StoreCanvas _instance;

    // Built on first use by the navigation manager, like the subscription screen.
    public static StoreCanvas Instance
    {
        get
        {
            if(_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("store");
            }
            return _instance;
        }
    }

    public StoreController storeController;

    protected override void Awake()
    {
        base.Awake();

        _instance = this;
    }

    // Opening it again while presented (e.g. from a not-enough-gems alert over the store) only
    // scrolls. The focus is applied after Show, which resets the scroll to the top.
    public void Present(FocusContainer focus)
    {
        if(!IsPresented)
        {
            Present();
        }

        if(StoreManager.Instance.PricingData == null)
        {
            StoreManager.Instance.UpdatePricing();
        }

        storeController.PrepareForShow();
        storeController.ScrollToFocus(focus);
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
