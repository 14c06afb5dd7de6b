/*
 * Shows the multiplayer quit button and the position badges on request, and switches itself off in
 * single-player levels.
 */
using UnityEngine;

public class MPHeader : MonoBehaviour
{
    public static MPHeader Instance;
    public AnimatedButton quitButton;

    void Awake()
    {
        Instance = this;
        // The quit button stays hidden until Show is called.
        quitButton.Hide(false);
    }

    void Start()
    {
        if (!LevelController.Instance.IsMultiplayer)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        quitButton.Show();
        MPPositionsController.Instance.Show();
    }
}
