/*
 * Test screen: UpdateState writes the SuperTiles mute state to a label, and StartGame loads the
 * Intro scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestMuted : MonoBehaviour
{
    public TextMeshProUGUI label;

    public void UpdateState()
    {
        label.text = SuperTiles.IsMuted() ? "MUTED" : "NOT MUTED";
    }

    public void StartGame()
    {
        SceneManager.LoadScene("Intro");
    }
}
