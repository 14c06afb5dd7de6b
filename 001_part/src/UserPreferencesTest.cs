/*
 * Logs five stored values, then overwrites them. On a first run the logs show defaults (False, an
 * empty name, 0, 0, 0), and the set values appear only on a later run after they were saved.
 */
using UnityEngine;

public class UserPreferencesTest : MonoBehaviour
{
    void Awake()
    {
        Debug.Log("IS ALIVE = " + UserPreferences.GetBool("is_alive"));
        Debug.Log("PLAYER NAME = " + UserPreferences.GetString("player_name"));
        Debug.Log("KILL COUNT = " + UserPreferences.GetInt("kill_count"));
        Debug.Log("TIMESTAMP = " + UserPreferences.GetLong("timestamp"));
        Debug.Log("PROGRESS = " + UserPreferences.GetFloat("progress"));

        UserPreferences.SetBool("is_alive", true);
        UserPreferences.SetString("player_name", "Sample Player");
        UserPreferences.SetInt("kill_count", 5);
        UserPreferences.SetLong("timestamp", 123456789);
        UserPreferences.SetFloat("progress", 0.23f);
    }
}
