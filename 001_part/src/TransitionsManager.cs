using UnityEngine;

/// <summary>
/// Persistent singleton that changes scene behind a transition overlay.
/// </summary>
public class TransitionsManager : MonoBehaviour
{
    public static TransitionsManager Instance;

    [SerializeField] private GameObject tilesTransitionPrefab = null;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The overlay keeps itself across the load and destroys itself once its tiles have left; the
    /// scene stack follows, and the new scene's initial canvas is presented.
    /// </summary>
    public void TilesTransition(string scene)
    {
        SceneNavigation.TransitionTo(scene);
        TransitionController transition = Instantiate(tilesTransitionPrefab).GetComponent<TransitionController>();
        transition.LoadScene(scene);
    }
}
