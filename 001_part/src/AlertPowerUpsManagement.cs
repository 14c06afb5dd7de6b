/*
 * Alert subtype that adds no behavior beyond the base alert.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AlertPowerUpsManagement : Alert {

}
