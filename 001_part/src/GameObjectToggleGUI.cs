/*
 * Draws one tall immediate-mode button per configured item on every GUI pass. Each label shows the
 * item's text and whether its GameObject is active, and a click flips that active state.
 */
using System;
using UnityEngine;

public class GameObjectToggleGUI : MonoBehaviour
{
    public GameObjectItem[] gameObjects;

    void OnGUI()
    {
        GUIStyle style = new GUIStyle(GUI.skin.button);
        style.fontSize = 18;
        style.fontStyle = FontStyle.Bold;
        style.fixedHeight = 100f;

        foreach (GameObjectItem item in gameObjects)
        {
            if (GUILayout.Button(item.Description, style))
            {
                item.Toggle();
            }
        }
    }

    [Serializable]
    public class GameObjectItem
    {
        public string text;
        public GameObject gameObject;

        public string Description
        {
            get
            {
                // activeSelf is the object's own flag, so an item can read active while an
                // inactive parent still hides it.
                return text + " (" + (gameObject.activeSelf ? "active" : "inactive") + ")";
            }
        }

        public void Toggle()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }

    }
}
