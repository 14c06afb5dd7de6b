/*
 * Counts frames and shows the count from the last full second as a bold label, removing itself in
 * Awake unless SuperTiles.IsDebug is set.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    int fps = 0;
    int frames = 0;
    float time = 0;

    void Awake()
    {
        if (!SuperTiles.IsDebug)
            Destroy(this);
    }

    void Update()
    {
        frames++;
        time += Time.deltaTime;
        if (time >= 1)
        {
            fps = frames;
            frames = 0;
            // Resetting time to zero drops any overshoot past one second, so each reading covers
            // slightly more than a second.
            time = 0;
        }
    }
    void OnGUI()
    {
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.fontSize = 18;
        style.fontStyle = FontStyle.Bold;
        GUILayout.Label("FPS: " + fps, style);
    }
}
