/*
 * Subclass of PowerUpsInventoryItemActive with no members of its own.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlertPowerUpsManagementItem : PowerUpsInventoryItemActive {

}
