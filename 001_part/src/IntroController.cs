/*
 * Runs the intro scene. At the end of the first frame it spawns the listed prefabs, waits on the
 * first load for MainManager to be ready, and then loads Main with a loading screen.
 */
using System.Collections;
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public GameObject[] instantiatePrefabs;
    /// <summary>
    /// Because this flag is static, the wait for readiness plus the extra 1.5 s happens once per
    /// app session, and later intro loads go straight to Main.
    /// </summary>
    private static bool isInitialized = false;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        foreach (var prefab in instantiatePrefabs)
        {
            Instantiate(prefab);
        }

        if (!isInitialized)
            yield return Initialize();

        SceneNavigation.ShowWithLoading("Main");
    }

    public bool IsReady
    {
        get { return MainManager.Instance.IsReady; }
    }

    private IEnumerator Initialize()
    {
        while (!IsReady)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        isInitialized = true;
    }

    private IEnumerator FixBottomBarBug()
    {
        yield return new WaitForEndOfFrame();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return new WaitForEndOfFrame();
        Screen.orientation = ScreenOrientation.Portrait;
        yield return new WaitForEndOfFrame();
    }
}
