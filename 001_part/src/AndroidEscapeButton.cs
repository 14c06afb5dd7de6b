/*
 * Turns the Escape key into a back action while the component is enabled. With no alert open it
 * clicks the attached button and disables itself; otherwise it asks the last entry of the open
 * alerts to cancel. It starts disabled, so Enable must be called first.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(AnimatedButton))]
public class AndroidEscapeButton : MonoBehaviour
{
    AnimatedButton button;

    void Awake( ) {
        button = GetComponent<AnimatedButton>( );
        enabled = false;
    }

    public void Enable() {
        enabled = true;
    }

    public void Disable() {
        enabled = false;
    }

    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            var openedAlerts = AlertManager.Instance.OpenedAlerts;

            if(openedAlerts.Count == 0) {
                button.Click();
                Disable();
            } else {
                var last = openedAlerts.Last();
                last.TryToCancel();
            }
        }
    }



}
