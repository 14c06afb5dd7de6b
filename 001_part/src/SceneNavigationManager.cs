using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Persistent singleton holding the prefabs of the canvases built on demand and of the loading
/// canvas.
/// </summary>
public class SceneNavigationManager : MonoBehaviour
{
    [Serializable]
    public class CanvasPrefab
    {
        public string id;
        public GameObject prefab;
    }

    public static SceneNavigationManager Instance;

    [SerializeField] private GameObject loadSceneCanvasPrefab = null;
    [SerializeField] private CanvasPrefab[] canvasPrefabs = new CanvasPrefab[0];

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
    /// Instantiates at once, so the canvas's Awake has set its static instance when this returns.
    /// The canvas belongs to the current scene. Throws if no prefab is registered under the id.
    /// </summary>
    public void CreateCanvas(string id)
    {
        GameObject prefab = canvasPrefabs.First(x => x.id == id).prefab;
        CanvasToggler canvas = Instantiate(prefab).GetComponent<CanvasToggler>();
        canvas.id = id;
    }

    /// <summary>
    /// The scene name is set before the canvas's Start, which begins the load.
    /// </summary>
    public void CreateLoadSceneCanvas(string sceneName)
    {
        LoadSceneCanvas canvas = Instantiate(loadSceneCanvasPrefab).GetComponent<LoadSceneCanvas>();
        canvas.sceneName = sceneName;
    }
}
