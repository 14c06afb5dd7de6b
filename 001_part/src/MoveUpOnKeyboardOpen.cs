/*
 * Raises a container while one of the given input fields has focus, so the field sits above the
 * on-screen keyboard, and lowers it again when focus leaves. Update polls focus every frame, and
 * the isKeyboardOpen flag makes each open or close start a single tween. The offset goes to a
 * CanvasContainer if the container has one, and otherwise to its RectTransform edges.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MoveUpOnKeyboardOpen : MonoBehaviour
{
    public Transform container;
    public InputField[] inputs;

    float _offset;

    private bool isKeyboardOpen;

    private CanvasContainer canvasContainer;

    public bool animatesOnEditor;

    private void Awake()
    {
        canvasContainer = container.GetComponent<CanvasContainer>();
    }

    void Update ()
    {
        // The first focused input decides the move. Moving focus between inputs while the form is
        // raised does not recompute the offset.
        var item = inputs.FirstOrDefault(x => x.isFocused);
        if (item != null)
        {
            OnKeyboardOpen(item.transform as RectTransform);
        }
        else
        {
            OnKeyboardClose();
        }
    }

    void OnKeyboardOpen(RectTransform item)
    {
        if (isKeyboardOpen)
        {
            return;
        }

        isKeyboardOpen = true;

        float height = TouchScreenKeyboard.area.height;
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform, item);

        float inputMinimumY = bounds.min.y;
        // Bottom of the input in this transform's space, measured from the keyboard's top.
        float newInputMinimumY = inputMinimumY - height;

        CanvasScaler scaler = GetComponentInParent<CanvasScaler>();
        // Leaves a gap of a quarter of the reference height, e.g. 480 for a 1920-high reference
        // resolution.
        float marginToKeyboard = scaler.referenceResolution.y * 0.25f;
            
        // A negative result is clamped to 0 in AnimateOffset, so an input that is already above
        // the keyboard is not moved down.
        AnimateOffset(-newInputMinimumY + _offset + marginToKeyboard);
    }

    void OnKeyboardClose()
    {
        if (!isKeyboardOpen)
        {
            return;
        }

        isKeyboardOpen = false;
        
        AnimateOffset(0);
    }

    void AnimateOffset (float offset)
    {
        float targetOffset = Mathf.Max(offset, 0);
        
        float from = _offset;
        // The tween starts from the offset captured here and writes every step back through
        // SetOffset.
        DOTween.To(() => from, SetOffset, targetOffset, 0.4f).SetEase(Ease.InOutCubic);
    }
    
    void SetOffset (float offset)
    {
        _offset = offset;

        if (canvasContainer != null)
        {
            canvasContainer.moveUpOffset = offset;
        }
        else
        {
            RectTransform ui = container as RectTransform;
            // Giving offsetMax and offsetMin the same upward vector shifts the rect up without
            // resizing it.
            ui.offsetMax = Vector2.up * offset;
            ui.offsetMin = Vector2.up * offset;
        }
    }
}
