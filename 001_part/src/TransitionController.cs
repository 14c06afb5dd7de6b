/*
 * Survives scene loads. LoadScene plays the subclass's Show, and on its completion resets
 * CanvasNavigation, loads the scene and then calls Hide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class TransitionController : MonoBehaviour
{
    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    protected abstract void Show(TweenCallback completion);

    protected abstract void Hide();

    public void LoadScene(string sceneName)
    {
        Show(delegate()
        {
            CanvasNavigation.Reset();
            SceneManager.LoadScene(sceneName);
            Hide();
        });
    }
}
