using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of star images for a kit's 0..5 stars: the first StarCount show the filled sprite.
/// </summary>
public class StarsProgress : MonoBehaviour
{
    public Image[] stars = new Image[0];
    public Sprite filledSprite;
    public Sprite emptySprite;

    private int starCount;

    public int StarCount
    {
        get { return starCount; }
        set
        {
            starCount = value;
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].sprite = i < starCount ? filledSprite : emptySprite;
            }
        }
    }
}
