/*
 * Exactly one of two separator objects is active: the player separator when SeparatesPlayer is
 * true, otherwise the default one.
 */
using UnityEngine;

public class RankRowEndSeparator : MonoBehaviour
{
    [SerializeField] GameObject defaultSeparator;
    [SerializeField] GameObject playerSeparator;
    [SerializeField] bool separatesPlayer = true;

    public bool SeparatesPlayer {
        get {
            return separatesPlayer;
        }

        set {
            separatesPlayer = value;
            // Setting the property refreshes the objects immediately, while Awake applies the
            // serialized value.
            UpdateContent();
        }
    }

    void Awake() {
        UpdateContent();
    }

    void UpdateContent() {
        defaultSeparator.SetActive(!separatesPlayer);
        playerSeparator.SetActive(separatesPlayer);
    }
}
