/*
 * Keeps a UI rectangle stretched to fill its parent while insetting its edges for a notch, a home
 * indicator and a bottom banner ad. Fixed point heights are converted to a 1334-unit reference
 * height by dividing by a 667-point screen height, so the banner's 50 points become 100 units.
 * Insets are reapplied every frame and whenever the ads manager shows or hides the banner, and the
 * component also runs in edit mode. moveUpOffset shifts the whole area upward by lowering the top
 * inset and raising the bottom one.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasContainer : MonoBehaviour
{
    private const float notchHeight = 44;
    private const float bannerHeight = 50;
    private const float homeIndicatorHeight = 34;

	[Header("Configuration")]
	public bool ignoresHomeIndicator = true;
    public bool ignoresBanner;

    [Header("Simulation (Editor only)")]
    public bool simulatesNotch = false;
    public bool simulatesHomeIndicator = false;
    public bool simulatesBanner;

    [Header("Banner ad")]
    public GameObject bannerBackground;

	[HideInInspector]
	public float moveUpOffset;

	private float bottomOffset;

    private static Texture2D blackTexture;

    public static float NotchHeight
    {
        get
        {
            float relativeHeight = notchHeight / ScreenSizeInPoints().y;
            // For example, 44 / 667 * 1334 gives a notch inset of 88 units.
            return relativeHeight * 1334f;
        }
    }

    public float BannerHeight
    {
        get
        {
            float relativeHeight = bannerHeight / ScreenSizeInPoints().y;
            return relativeHeight * 1334f;
        }
    }

    public static float HomeIndicatorHeight
    {
        get
        {
            float relativeHeight = homeIndicatorHeight / ScreenSizeInPoints().y;
            return relativeHeight * 1334f;
        }
    }

    public bool IsIPhoneXOrAbove
    {
        get { return IsIPhoneX() || IsIPhoneXS() || IsIPhoneXSMax() || IsIPhoneXR(); }
    }

    public bool HasNotch
    {
        get
        {
            return IsIPhoneXOrAbove;
        }
    }

    public bool HasBannerBottom
    {
        get
		{
			// The ads manager may be absent, and without it no banner space is reserved.
			return AdsManager.Instance != null && AdsManager.Instance.WantsBanner && !ignoresBanner;
		}
    }

    public bool HasHomeIndicator
    {
        get
        {
			return IsIPhoneXOrAbove && !ignoresHomeIndicator;
        }
    }

	private void Awake()
	{
        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.onBannerShow += OnBannerShow;
            AdsManager.Instance.onBannerHide += OnBannerHide;
        }

		UpdateTopOffset();
		UpdateBottomOffset();

		var rectTransform = (RectTransform)transform;

		// Stretch anchors make offsetMin and offsetMax act as insets from the parent's edges.
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
	}

    static bool IsIPhoneX()
    {
        return false;
    }

    static bool IsIPhoneXS()
    {
        return false;
    }

    static bool IsIPhoneXR()
    {
        return false;
    }

    static bool IsIPhoneXSMax()
    {
        return false;
    }

    static Vector2 ScreenSizeInPoints()
    {
        return new Vector2(750, 1334) * 0.5f;
    }

    private float CalculateScaleY()
    {
        var canvasScaler = GetComponentInParent<CanvasScaler>();

        return Screen.height / canvasScaler.referenceResolution.y;
    }

    private void UpdateTopOffset()
    {
        float offset = HasNotch ? NotchHeight : 0;

        SetOffsetTop(offset);
    }

    private void UpdateBottomOffset()
    {
        float height = 0;

        if (HasHomeIndicator) height = HomeIndicatorHeight;
        // With both present the insets add up, giving 68 + 100 = 168 units.
        if (HasBannerBottom) height += BannerHeight;

        SetOffsetBottom(height);
	}

	private void Update()
	{
		UpdateTopOffset();
		UpdateBottomOffset();

		UpdateBannerBackground();
	}

	void UpdateBannerBackground()
	{
		if (bannerBackground != null && AdsManager.Instance != null)
		{
			bannerBackground.SetActive(HasBannerBottom);
		}
	}

    void OnBannerShow()
    {
		UpdateBottomOffset();
    }

    void OnBannerHide()
    {
		UpdateBottomOffset();
    }

	void SetOffsetTop(float offset)
	{
		var rect = (RectTransform)transform;

		var offsetMax = rect.offsetMax;

		// moveUpOffset reduces the top inset, and a negative offsetMax.y below pulls the top edge
		// down by trueOffset.
		var trueOffset = offset - moveUpOffset;

		if (!Mathf.Approximately(trueOffset, offsetMax.y))
		{
			rect.offsetMax = -Vector3.up * trueOffset;
		}
	}

	void SetOffsetBottom(float offset)
	{
		var rect = (RectTransform)transform;

		// A bottom inset of 100 with moveUpOffset 20 raises the bottom edge by 120 units.
		var trueOffset = offset + moveUpOffset;

		rect.offsetMin = Vector3.up * trueOffset;
		bottomOffset = offset;
	}

	void OnDestroy()
    {
        // In edit mode no subscription was meant to last, so handlers are removed only while
        // playing.
        if (AdsManager.Instance != null && Application.isPlaying)
        {
			AdsManager.Instance.onBannerShow -= OnBannerShow;
			AdsManager.Instance.onBannerHide -= OnBannerHide;
		}
	}
}
